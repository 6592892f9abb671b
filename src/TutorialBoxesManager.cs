/*
 * A tutorial click target that reports its field and step to the pre-level tutorial panel with the
 * type "box". It shows or hides its two box renderers together.
 */
using UnityEngine;

public class TutorialBoxesManager : MonoBehaviour {

	

	public Renderer  box1;
	public Renderer box2;
	
	public PreLevelTutorialPanelManager panelManager;
	
	[HideInInspector]
	public int targetField;
	
	[HideInInspector]
	public string actionStep;
	
	void OnClick(){
		panelManager.BoxClicked(targetField,actionStep,"box");
	}
	
	public void EnableBoxRenderers(){
		box1.enabled = true;
		box2.enabled = true;
	}
	
	public void DisableBoxRenderers(){
		box1.enabled = false;
		box2.enabled = false;
	}
}
