/*
 * Base menu button that finds its outline and fill sprites among its children and shows whether it
 * is active. SetActive swaps the fill between the active color and the color the fill had at
 * Start, and plays a scale effect or a z-rotation effect.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


public class Button : MBehaviour
{

	public bool isStartButton;
    Color defaultColor;
	public Color activeColor = Color.yellow;
	SpriteRenderer outline, fill;

    // Use this for initialization
    void Start()
    {
		for (int i = 0; i < this.transform.childCount; i++)
		{
			Transform child = this.transform.GetChild(i);
			// A child whose name holds both words becomes the outline. A fill child must exist,
			// since its color is read below.
			if (child.name.Contains("outline"))
				outline = child.GetComponent<SpriteRenderer>();
			else if(child.name.Contains("color"))
				fill = child.GetComponent<SpriteRenderer>();
		}
        defaultColor = fill.color;
    }

    public virtual void Press()
    {   
    }

    public virtual void SetActive(bool isActive)
    {
	    if(isActive)
		{
		    fill.color = activeColor;
		    PlayActiveEffect();
	    }
	    else
	    {
		    fill.color = defaultColor;
		    PlayInactiveEffect();
	    }
    }

	Effect activeEffect, inactiveEffect;
	internal void PlayActiveEffect()
	{
		// Created once and not removed on completion, so later calls reset the same effect instead
		// of adding another.
		if (activeEffect == null)
		{
			activeEffect = EffectManager.AddEffect(this.transform, "MBehaviour", "scale");

			activeEffect.motion.DefineAsSinMotion_Timed(0.5f, 0.25f, 1);
			activeEffect.complete.DefineAsTimeLimit();
			activeEffect.removeOnComplete = false;
		}
		else
		{
			EffectManager.ResetEffects(activeEffect);
		}
	}
	internal void PlayInactiveEffect()
	{
		if (inactiveEffect == null)
		{
			inactiveEffect = EffectManager.AddEffect(this.transform, "MBehaviour", "localEulerZ");

			inactiveEffect.motion.DefineAsSinMotion_Timed(25, 0.25f, 4);
			inactiveEffect.complete.DefineAsTimeLimit();
			inactiveEffect.removeOnComplete = false;
		}
		else
		{
			EffectManager.ResetEffects(inactiveEffect);
		}
	}

    // Update is called once per frame
    void Update ()
    {
	
	}
}
