/*
 * Shrinks its object to 0.8 of its scale every 0.25 seconds. After the fourth bite (0.8^4 ≈ 0.41
 * of the starting size) it reports the rigidbody to the beast and destroys itself.
 */
using UnityEngine;

public class Devoured : MonoBehaviour {
  public Rigidbody rig;
  public FloralBeast beast;

  int biteCount = 0;
  int totalBites = 4;
  float biteSize = 0.8f;
  float biteWait = 0.25f;
  float lastBite;

	void Awake () {
    lastBite = Time.time;
	}

	void Update () {
    if(Time.time - lastBite >= biteWait){
      transform.localScale *= biteSize;
      biteCount++;

      if(biteCount >= totalBites){
        beast.DevourCompleted(rig);
        Destroy(gameObject);
      }

      lastBite = Time.time;
    }
	}
}
