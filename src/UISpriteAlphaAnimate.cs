/*
 * Copies animateAlpha into the alpha of a sprite and a label so an animation can fade them. Start
 * looks for each on this object, then its children, when unset, and Update writes only after the
 * value has changed since the last write.
 */
using UnityEngine;

public class UISpriteAlphaAnimate : MonoBehaviour 
{
	public UISprite target;
	public UILabel targetLabel;
	public float animateAlpha = 1.0f;

	float lastAlpha = 1.0f;

	// Use this for initialization
	void Start () 
	{
		if (target == null)
		{
			target = gameObject.GetComponent<UISprite>();
			if (target == null) target = gameObject.GetComponentInChildren<UISprite>();
		}

		if (targetLabel == null)
		{
			targetLabel = gameObject.GetComponent<UILabel>();
			if (targetLabel == null)
				targetLabel = gameObject.GetComponentInChildren<UILabel>();

		}

		if (target != null)
		{
			// Starting from the sprite's current alpha means an unchanged animateAlpha writes
			// nothing.
			lastAlpha = target.alpha;
		}

	}
	
	// Update is called once per frame
	void Update () 
	{
		if ((target == null && targetLabel == null) || Mathf.Approximately(animateAlpha, lastAlpha))
			return;

		if (target != null)
		{
			Color col = target.color;
			col.a = animateAlpha;
			target.color = col;
		}

		if (targetLabel != null)
		{
			Color col = targetLabel.color;
			col.a = animateAlpha;
			targetLabel.color = col;
		}

		lastAlpha = animateAlpha;
	
	}
}
