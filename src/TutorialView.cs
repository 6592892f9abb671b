using UnityEngine;

/// <summary>
/// A tutorial arrow with its text, placed over a target.
/// </summary>
public class TutorialView : MonoBehaviour {

	public UILabel text_txt;

	/// <summary>
	/// Puts the arrow under parent, above target (a child of parent, or parent itself), with
	/// text. n is the tutorial step, -1 outside a numbered tutorial.
	/// </summary>
	public void DressMe(string text, int n, GameObject target, GameObject parent) {
		transform.parent = parent.transform;

		Vector3 pos = Vector3.zero;
		if (target != parent) {
			pos = target.transform.localPosition;
		}

		transform.localPosition = pos + new Vector3(0f, 100.0f * AppConfig.Instance.dialogsMulty, 0f);

		text_txt.text = text;
	}
}
