/*
 * Sprite ring that grows while moving down a given distance and then splats, widening and fading
 * out before hiding itself. StartDescent sets up position, scale and timing, and Update steps
 * whichever phase the state field holds.
 */
using UnityEngine;

public class HoverRing : MonoBehaviour
{
    public Vector3 minScale = Vector3.one * 0.5f;
    public Vector3 maxScale = Vector3.one * 1f;

    float speed = 25f;
    Vector3 splatScale = Vector3.one;
    float splatDuration = 0.5f;

    DescendState state = DescendState.none;

    SpriteRenderer sr;

    const float baseSpeed = 2f;
    Vector3 startPosition;
    float travelDistance;
    float distanceMoved;

    float splatStart;

    void Awake()
    {
        sr = GetComponent<SpriteRenderer>();
        sr.enabled = false;
    }

    public void StartDescent(Vector3 fromPosition, float distance, Vector3 normal)
    {
        sr.enabled = true;
        ColorPalette.SetMaterialAlpha(sr.material, 1f, "_Color");
        transform.localScale = minScale;
        transform.position = fromPosition;
        startPosition = fromPosition;

        distanceMoved = 0f;
        // A zero distance is treated as 1 so the divisions below stay finite.
        travelDistance = distance == 0 ? 1f : distance;

        // Shorter drops give a larger splat: a distance of 5 adds 2 to each scale axis by the end
        // of the splat, and a distance of 20 adds 0.5.
        splatScale = 10f / travelDistance * Vector3.one;

        state = DescendState.splatting;
        splatStart = Time.time;

        transform.position -= Vector3.up * travelDistance;
        transform.forward = normal;
    }

    void Descend()
    {
        distanceMoved += speed * Time.deltaTime;
        // Clamping to travelDistance lets the exact equality check below come true on the final
        // step.
        distanceMoved = Mathf.Clamp(distanceMoved, 0f, travelDistance);
        transform.position = startPosition - (Vector3.up * distanceMoved);
        transform.localScale = minScale + ((maxScale - minScale) * (distanceMoved / travelDistance));

        if(distanceMoved == travelDistance)
        {
            splatStart = Time.time;
            state = DescendState.splatting;
        }
    }

    void Splat()
    {
        // Over splatDuration the scale grows from maxScale to maxScale + splatScale while alpha
        // drops from 1 to 0; at 0.25 s of 0.5 both are halfway.
        float prog = Mathf.Clamp01((Time.time - splatStart) / splatDuration);

        transform.localScale = maxScale + (splatScale * prog);
        ColorPalette.SetMaterialAlpha(sr.material, 1f - prog, "_Color");

        if(Time.time - splatStart >= splatDuration)
        {
            sr.enabled = false;
            state = DescendState.none;
        }
    }

    void Update()
    {
        switch(state)
        {
            case DescendState.descending:
                Descend();
                break;
            case DescendState.splatting:
                Splat();
                break;
        }
    }

    enum DescendState
    {
        none, descending, splatting
    }
}
