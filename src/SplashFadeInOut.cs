/*
 * Fades a splash panel in, holds it, fades it out and then loads nextLevel, chaining each step
 * with Invoke timers.
 */
using UnityEngine;


public class SplashFadeInOut : MonoBehaviour {

	public float timeDelayOnStart;
	public float timeFadeIn;
	public float timeFullAlpha;
	public float timeFadeOut;
	public string nextLevel;

	private TweenAlpha _tween;
	private UIPanel _panel;

	// Use this for initialization
	void Start () {
		_panel = gameObject.GetComponentInChildren<UIPanel>();

		_tween = gameObject.GetComponentInChildren<TweenAlpha>();
		_tween.delay = timeDelayOnStart;
		_tween.from  = 0.0f;
		_tween.to    = 1.0f;
		_tween.duration = timeFadeIn;

		// The panel starts at zero alpha, so it stays hidden through timeDelayOnStart.
		_panel.alpha = 0.0f;
		_tween.Play(true);

		// FadeOut is scheduled after the delay, fade-in and hold added together; for example, 1 +
		// 2 + 3 gives 6 seconds.
		Invoke("FadeOut", timeDelayOnStart + timeFadeIn + timeFullAlpha);
	}

	void FadeOut()
	{
		_tween.Reset();
		_tween.delay = 0;
		_tween.from  = 1.0f;
		_tween.to    = 0.01f;
		_tween.duration = timeFadeOut;
		_tween.Play(true);
		Invoke("LoadNextLevel", timeFadeOut);	
	}

	void LoadNextLevel()
	{
		Application.LoadLevel(nextLevel);
	}

}
