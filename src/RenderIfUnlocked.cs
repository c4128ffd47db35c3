/*
 * At start, shows the mesh when the current slot holds every flag in unlock; not inverts this.
 */
using UnityEngine;

public class RenderIfUnlocked : MonoBehaviour {

  public bool not = false;
  public PaintingProgress unlock;
  void Start(){
    MeshRenderer rend = GetComponent<MeshRenderer>();

    if( (Slot.current.paintingsCollected & unlock) == unlock){
      rend.enabled = !not;
    }else{
      rend.enabled = not;
    }
  }
}
