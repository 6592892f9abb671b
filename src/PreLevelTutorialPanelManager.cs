using UnityEngine;

/// <summary>
/// The pre-level tutorial panel: its boxes and circles report clicks here.
/// </summary>
public class PreLevelTutorialPanelManager : MonoBehaviour {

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
