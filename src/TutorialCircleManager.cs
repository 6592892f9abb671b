/*
 * Passes a click to the pre-level tutorial panel with the field, step and target type set on this
 * object.
 */
using UnityEngine;

public class TutorialCircleManager : MonoBehaviour {
	
	[HideInInspector]
	public int targetField;
	
	[HideInInspector]
	public string actionStep;		
	
	[HideInInspector]
	public string targetType;
	public PreLevelTutorialPanelManager panelManager;
	
	

	public void OnClick(){
		panelManager.BoxClicked(targetField,actionStep,targetType);
	}

	
	
	
}
