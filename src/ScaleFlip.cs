/*
 * After a random wait of flipWaitMin to flipWaitMax seconds, multiplies the local scale component
 * by component with flip, then draws a new wait. With the default (-1, 1, 1) the object mirrors
 * along x back and forth.
 */
using UnityEngine;

public class ScaleFlip : MonoBehaviour {
  private float flipWait;
  private float waitStart;
  public Vector3 flip = new Vector3(-1, 1, 1);
  public float flipWaitMin = .5f;
  public float flipWaitMax = 1;
	
  void Start () {
    SetFlipWait();
  }

  void SetFlipWait(){
    waitStart = Time.time;
    flipWait = Random.Range(flipWaitMin, flipWaitMax);
  }

  void Wait(){
    if(Time.time - waitStart >= flipWait){
      transform.localScale = MyMath.multiplyVectors(transform.localScale, flip);
      SetFlipWait();
    }
  }

  void Update () {
    Wait();
  }
}
