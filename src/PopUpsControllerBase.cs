using UnityEngine;

/// <summary>
/// Holds the pop-up panels as children named by their ids, the waiting overlay and the sound
/// source the panels play through.
/// </summary>
public class PopUpsControllerBase : MonoBehaviour {

	public WaitingPanel waiting;
	public AudioSource  Audio_Source;

	/// <summary>
	/// Cards raise it around the sounds they play through Audio_Source.
	/// </summary>
	[HideInInspector]
	public bool         enableFakeAudio;

	protected void Awake () {
		AppConfig.Instance.popupsController = this;
	}

	/// <summary>
	/// Activates the child panel named id and sends it "Show"; panels without a Show of their own
	/// just appear.
	/// </summary>
	public void ShowPanel(string id) {
		GameObject panel = transform.Find(id).gameObject;
		NGUITools.SetActive(panel, true);
		panel.SendMessage("Show", null, SendMessageOptions.DontRequireReceiver);
	}

	public void ShowPanel(ClickSenderEvent cse) {
		ShowPanel(cse.panel_id);
	}
}
