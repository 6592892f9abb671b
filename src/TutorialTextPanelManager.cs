/*
 * A tutorial text box. Start scales the background size, label positions and label line widths by
 * the dialog multiplier. SetTitle and SetDescription set each label's text and resize it to fit.
 */
using UnityEngine;

public class TutorialTextPanelManager : MonoBehaviour {
	
	public UILabel title;
	public UILabel description;
	
	public UISprite background;
	
	private bool needMouse;
	private bool currentStatus;
	private float mouseLastTimeSwitch;
	private float mouseDeltaTimeSwitch = 0.7f;
	
	
	
	
	// Use this for initialization
	void Start () {
		// scale
		background.transform.localScale = new Vector3(280f,120f,1f) * AppConfig.Instance.dialogsMulty;
		title.transform.localPosition = new Vector3(0f,30f,-1f) * AppConfig.Instance.dialogsMulty;
		description.transform.localPosition = new Vector3(0f,-10f,-1f) * AppConfig.Instance.dialogsMulty;
		
		// Line widths are scaled then rounded to whole units: a width of 200 at 1.5 becomes 300.
		title.lineWidth = Mathf.RoundToInt(title.lineWidth * AppConfig.Instance.dialogsMulty);
		description.lineWidth = Mathf.RoundToInt(description.lineWidth * AppConfig.Instance.dialogsMulty);
		
		
	}
	
	
	public void SetTitle(string text){
		title.text = text;
		title.MakePixelPerfect();
	}
	
	public void SetDescription(string text){
		description.text = text;
		description.MakePixelPerfect();
	}
}
