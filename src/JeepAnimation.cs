using UnityEngine;
using System.Collections;

/// <summary>
/// The jeep that drives from the previous level marker to a newly opened one and then reveals it.
/// </summary>
public class JeepAnimation : MonoBehaviour {

	private Transform _to;

	/// <summary>
	/// Both markers must share the jeep's parent. The new marker is activated when the jeep arrives.
	/// </summary>
	public void RunJeep(Transform to, Transform from) {
		_to = to;
		transform.localPosition = from.localPosition;

		Hashtable settings = new Hashtable();
		settings.Add("position", to.localPosition);
		settings.Add("islocal", true);
		settings.Add("time", 1.0f);
		settings.Add("easetype", iTween.EaseType.linear);
		settings.Add("oncomplete", "OnJeepArrived");
		settings.Add("oncompletetarget", gameObject);

		iTween.MoveTo(gameObject, settings);
	}

	private void OnJeepArrived() {
		NGUITools.SetActive(_to.gameObject, true);
		Destroy(gameObject);
	}
}
