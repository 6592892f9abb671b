/*
 * Passes a click to the in-level tutorial panel with the field, step and target type set on this
 * object.
 */
using UnityEngine;

public class TutorialCircleManagerInLevel : MonoBehaviour {
	
	[HideInInspector]
	public int targetField;
	
	[HideInInspector]
	public string actionStep;		
	
	[HideInInspector]
	public string targetType;
	
	
	
	
	public TutorialPanelManager panelManager;
	
	public void OnClick(){
		panelManager.BoxClicked(targetField,actionStep, targetType);
				
	}
}
