using UnityEngine;

public class RotateRigidbody : MonoBehaviour {
  public Rigidbody rig;
  public float spinRate;
  public float rotateRate;
  private delegate void Updater();
  private Updater RunUpdate;
  private bool started;

  void Awake () {
    if(rig == null){
      rig = GetComponent<Rigidbody>();
    }
    RunUpdate = RotateRig;
  }

  /// <summary>
  /// The delegate is set on Awake and again after each scene load.
  /// </summary>
  void OnEnable(){
		UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnLevelFinishedLoading;
  }

  void OnDisable(){
		UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnLevelFinishedLoading;
  }

  void OnLevelFinishedLoading(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode){
    RunUpdate = RotateRig;
  }

  void RotateRig(){
    //this is to ensure lazier props, like the boat, don't get changed during level loading
    rig.rotation = Quaternion.Euler(rig.rotation.eulerAngles + Vector3.up*rotateRate*Time.deltaTime);

    // Turning around the local up axis is applied through MoveRotation so physics interpolates it.
    Quaternion spin = rig.rotation * Quaternion.Euler(Vector3.up*spinRate*Time.deltaTime);
    rig.MoveRotation(spin);
  }

  void Update () {
    RunUpdate();
  }
}
