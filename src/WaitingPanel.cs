using UnityEngine;

/// <summary>
/// The waiting overlay: a dark background and a waiting sign. A fade lowers their alpha by a step
/// each frame once its delay has passed, then deactivates the overlay.
/// </summary>
public class WaitingPanel : MonoBehaviour {

	public UIWidget background;
	public UIWidget loader;

	[HideInInspector]
	public bool     isActive;

	private bool    _fading;
	private float   _step;
	private float   _fade_start_time;
	private float   _alpha = 1.0f;

	public void FadeOut(float step, float delay) {
		_step = step;
		_fade_start_time = Time.time + delay;
		_fading = true;
	}

	/// <summary>
	/// Shows the overlay at once, without the dark background.
	/// </summary>
	public void FadeInNoBack() {
		_fading = false;
		_alpha = 1.0f;
		background.enabled = false;
		loader.alpha = _alpha;
		NGUITools.SetActive(gameObject, true);
		isActive = true;
	}

	public void FadeOutNoBack(float step, float delay) {
		background.enabled = false;
		FadeOut(step, delay);
	}

	void Update () {
		if (_fading && Time.time >= _fade_start_time) {
			_alpha -= _step;
			background.alpha = _alpha;
			loader.alpha = _alpha;

			if (_alpha <= 0) {
				// Restored, so the next plain activation shows the full overlay.
				_fading = false;
				_alpha = 1.0f;
				background.alpha = _alpha;
				background.enabled = true;
				loader.alpha = _alpha;
				isActive = false;
				NGUITools.SetActive(gameObject, false);
			}
		}
	}
}
