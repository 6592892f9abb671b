using UnityEngine;

/// <summary>
/// The in-level tutorial panel: its tutorial circles report clicks here.
/// </summary>
public class TutorialPanelManager : MonoBehaviour {

	public TutorialBoxesManager boxesManager;

	[HideInInspector]
	public int                  stepsDone;

	/// <summary>
	/// Counts the clicked step done and turns the tutorial boxes off.
	/// </summary>
	public void BoxClicked(int field, string step, string type) {
		stepsDone++;
		boxesManager.DisableBoxRenderers();
	}
}
