using UnityEngine;
using System.Collections;

public class AnimateOnClick : MonoBehaviour {

	public GameObject target;
	public float delay;
	public string animation;
		
	/// <summary>
	/// Use only the conditional to test a condition (and/or offer additional effects
	/// if the mouse is pressed or released down or up.
	/// If you justw want to animate something that we do not test for mousepress, do not 
	/// check condition and add a responding object and method.
	/// </summary>
	public bool testConditional;
	public GameObject conditionalTarget;
		
	/// <summary>
	/// This is tested by the return of an animateOnClickConditional call on
	/// the conditional target with the animateOnClick sending itself.
	/// Default to false, it has to be set to true from within the method.
	/// </summary>
	public bool conditionalResponse;
	
	public string AndroidAnimation;
	public string iOSAnimation;

	// Use this for initialization
	void Start () {
		// Empty inspector strings become null, so a later check only has to test for null.
		if (AndroidAnimation != null && AndroidAnimation.Length == 0)
			AndroidAnimation = null;
		
		if (iOSAnimation != null && iOSAnimation.Length == 0)
			iOSAnimation = null;
	}
	
	/// <summary>
	/// Runs as a coroutine, so it can wait a frame and the delay before animating.
	/// </summary>
	IEnumerator OnClick () {
		//as animation cannot be set using JavaScript, here it's animation
		//uses an indirect setting, through an Animate on Click class which
		//can be added by JS. The instructions and target of the animation
		//are stored there, and it's started by an OnClick call by the NGUI.
		GameObject go = target;
		
		// With no target set, the animation plays on this object.
		if (go == null)
			go = gameObject;
		
		if (testConditional) {
			if (conditionalTarget == null)
				conditionalTarget = gameObject;
			
			// Reset first so the receiver must opt in each click. Its AnimateOnClickConditional
			// sets this to true.
			conditionalResponse = false;

			conditionalTarget.SendMessage("AnimateOnClickConditional", this);
			
			//make it async
			yield return null;
		} else {
			// Without the conditional test, every click animates.
			conditionalResponse = true;
		}
		
		if (conditionalResponse) {
			
			// The delay runs only after the condition has passed.
			if (delay > 0)
				yield return new WaitForSeconds(delay);
				
			// A target without an Animation is skipped without an error.
			if (go.GetComponent<Animation>() != null)
				go.GetComponent<Animation>().Play(animation);
		}
	}
}
