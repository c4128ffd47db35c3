/*
 * Animates a talking head: after a short pause the jaw drops fast toward a target while the head
 * tips 20 degrees on x. On reaching it, a random sound plays, a new drop between -0.5 and -1 is
 * picked and the pause restarts, during which jaw and head ease back.
 */
using UnityEngine;

public class Wiseman : MonoBehaviour {
    float wait = 1;
    float waitStart;
    Vector3 target = -Vector3.up;
    public AudioPlayer audioPlayer;
    Transform jaw;
    Transform head;
    Vector3 baseEuler;
	// Use this for initialization
	void Start () {
        head = transform.FindChild("Head");
        jaw = transform.FindChild("Head_btmfbx");
        target = -Vector3.up;
        wait = Random.Range(0.1f, 0.5f);
        baseEuler = head.localEulerAngles;
    }
	
	// Update is called once per frame
	void Update () {
        if (Time.time - waitStart >= wait) {
            jaw.transform.localPosition = Vector3.MoveTowards(jaw.transform.localPosition, target, Time.deltaTime * 20);
            head.transform.localEulerAngles = Vector3.RotateTowards(head.transform.localEulerAngles, baseEuler + Vector3.right * 20, Time.deltaTime * 20, Time.deltaTime * 20);
            // Exact equality works because MoveTowards lands on the target; the jaw moves out at
            // 20 units/s but back at only 1.25.
            if (jaw.transform.localPosition == target) {
                audioPlayer.PlayRandomSound(1f);
                target = Vector3.up * Random.Range(-0.5f, -1);
                waitStart = Time.time;
            }
        }
        else {
            jaw.transform.localPosition = Vector3.MoveTowards(jaw.transform.localPosition, Vector3.zero, Time.deltaTime * 1.25f);
            head.transform.localEulerAngles = Vector3.RotateTowards(head.transform.localEulerAngles, baseEuler, Time.deltaTime * 10, Time.deltaTime * 10);
        }
    }
}
