/*
 * A scene marker that hides its own meshes at Awake. When Spawn is called, it creates the camera
 * and the player at its position and points the camera at the player. In the editor it previews
 * where the camera will sit.
 */
using UnityEngine;

public class PlayerSpawner : MonoBehaviour {
    public Player playerPrefab;
    public PlayerCamera cameraPrefab;
    public Vector3 cameraOffset;
    public Vector3 cameraEuler;

    public void Awake() {
        var renderers = gameObject.GetComponentsInChildren<MeshRenderer>();
        foreach (var item in renderers) {
            item.enabled = false;
        }
    }

    public void Spawn() {
        var c = Instantiate(cameraPrefab);
        c.offset = cameraOffset;
        c.transform.rotation = Quaternion.Euler(cameraEuler);
        var p = Instantiate(playerPrefab);
        p.transform.position = transform.position;
        c.target = p.transform;
    }

    void OnDrawGizmos() {
        if (!Application.isPlaying) {
            Gizmos.color = Color.yellow * 0.5f;
            Gizmos.DrawLine(transform.position + Vector3.up * 2, transform.position - Vector3.up);
            GIZ.DrawArrow(transform.position, transform.position + transform.forward, 0.5f, Color.yellow);
            var c = cameraPrefab.GetComponent<Camera>();
            if (c != null) {
                Matrix4x4 gizmosMatrix = Gizmos.matrix;
                // The frustum is drawn at the origin of a swapped gizmo matrix placed at the
                // offset and rotation; restoring the old matrix keeps later gizmos unaffected.
                Gizmos.matrix = Matrix4x4.TRS(transform.position + cameraOffset, Quaternion.Euler(cameraEuler), Vector3.one);
                Gizmos.DrawFrustum(Vector3.zero, c.fieldOfView, c.farClipPlane, c.nearClipPlane, c.aspect);
                Gizmos.matrix = gizmosMatrix;
            }
        }
    }
}
