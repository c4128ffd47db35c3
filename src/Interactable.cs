/*
 * Base for things the player can interact with: it finds an AudioPlayer, plays a random sound on
 * interaction, and fades an outline highlight. InitHighlight, which subclasses call, looks for a
 * child named Highlight, zeroes its outline alpha, and hooks UpdateHighlight into the delegate
 * that LateUpdate calls each frame. Without that child, an empty method is hooked instead.
 * StartHighlight and StopHighlight only set a target alpha and a flag; UpdateHighlight does the
 * fade.
 */
using UnityEngine;


public class Interactable : MBehaviour
{
    internal delegate void HighlightUpdater();

    Material highlightMaterial;
    float defaultAlpha;
    float targetAlpha;
    bool isHighlighted;
    bool setValue;
    internal HighlightUpdater HighlightUpdate;

    public bool isValid = true;
    public int priority;

    public AudioPlayer audioPlayer;

    void Awake()
    {
        if (audioPlayer == null)
        {
            audioPlayer = GetComponent<AudioPlayer>();
        }
    }

    internal void InitHighlight()
    {
        Transform h = transform.FindChild("Highlight");
        if (h != null)
        {
            MeshRenderer m = h.GetComponent<MeshRenderer>();
            // Reading material gives this renderer its own material instance, so fading one
            // object's outline leaves others sharing the material unchanged.
            highlightMaterial = m.material;

            Color c = highlightMaterial.GetColor("_OutlineColor");
            // The material's own alpha is kept as the full highlight strength before the outline
            // is hidden.
            defaultAlpha = c.a;
            highlightMaterial.SetColor("_OutlineColor", ColorPalette.SetAlpha(c, 0f));
            
            // Each call to InitHighlight adds one more handler to the delegate.
            HighlightUpdate += UpdateHighlight;
        }
        else
        {
            HighlightUpdate += Empty;
        }
    }

    public virtual void Interact(Player player)
    {
        if (audioPlayer != null)
            audioPlayer.PlayRandomSound(1f);
    }

    public virtual void StartHighlight()
    {
        isHighlighted = true;
        targetAlpha = defaultAlpha;
        setValue = true;
    }

    public virtual void StopHighlight()
    {
        isHighlighted = false;
        targetAlpha = 0f;
        setValue = true;
    }

    internal virtual void MakeInvalid()
    {
        isValid = false;
        // Also fades out any highlight, since an invalid object should not stay outlined.
        StopHighlight();
    }

    internal virtual void HideSelf()
    {
        MeshRenderer render = GEN.GetComponentInParentOrChild<MeshRenderer>(transform);
        render.enabled = false;
    }

    void Empty()
    {
    }

    void LateUpdate()
    {
        if (HighlightUpdate != null)
            HighlightUpdate();
    }

    internal bool isPlayer(Collider other)
    {
        // A collider counts as the player purely by being on the Player layer.
        return other.gameObject.layer == LayerMask.NameToLayer("Player");
    }

    void UpdateHighlight()
    {
        if (setValue)
        {
            Color c = highlightMaterial.GetColor("_OutlineColor");

            float alpha = c.a;
            // Moves at most 2 alpha units per second: fading from 0 to a default of 0.8 takes 0.4
            // s.
            alpha = Mathf.MoveTowards(alpha, targetAlpha, 2f * Time.deltaTime);
            highlightMaterial.SetColor("_OutlineColor",
                                       ColorPalette.SetAlpha(c, alpha));
            // MoveTowards lands exactly on the target, so the flag clears and the fade stops.
            setValue = !(alpha == targetAlpha);
        }
    }
}
