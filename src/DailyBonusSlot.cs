using UnityEngine;

/// <summary>
/// One day of the daily bonus: its coins label, grey when the day is past the streak.
/// </summary>
public class DailyBonusSlot : MonoBehaviour {

	public GameObject label_3_txt_go;

	/// <summary>
	/// True tints every widget of the slot grey; false restores white.
	/// </summary>
	public void GrayMe(bool b) {
		Color c = b ? Color.gray : Color.white;

		foreach (UIWidget widget in GetComponentsInChildren<UIWidget>()) {
			widget.color = c;
		}
	}
}
