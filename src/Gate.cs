/*
 * A map gate that Lock hides and Unlock shows. ShowTutorial waits a second, then adds a
 * TutorialView arrow above the gate with the touch hint, pointing at the gate itself, and nudges
 * it once a frame has passed.
 */
using UnityEngine;
using System.Collections;

public class Gate : MonoBehaviour {
	
	public GameObject gate;
	public GameObject arrow_go;
	
	private int _move;
	private GameObject createdArrow;
	
	public void ShowTutorial() {
		StartCoroutine(ShowTutorialDo());
		
	}
	
	private IEnumerator ShowTutorialDo() {
		
		yield return new WaitForSeconds(1f);
		
		// Once the arrow exists, later calls add no second one.
		if (createdArrow == null) {
			yield return new WaitForEndOfFrame();
			createdArrow = NGUITools.AddChild(gameObject,arrow_go);
			createdArrow.transform.localPosition = new Vector3(0f,100.0f*AppConfig.Instance.dialogsMulty,0f);
			TutorialView tutManager = createdArrow.GetComponent<TutorialView>();
			tutManager.DressMe(TextUtil.Instance.GetText("Tutorial.Text.Touch"), -1, gameObject, gameObject);
			NGUITools.SetActive(createdArrow,true);
			
			yield return new WaitForEndOfFrame();
			// The nudge scales with dialogsMulty: at 1.5 the arrow moves from (0, 150) to (15,
			// 180).
			createdArrow.transform.localPosition +=  new Vector3(10f,20f,0f)*AppConfig.Instance.dialogsMulty;
		}
		
		
		
		
	}
	
	public void Lock() {
		NGUITools.SetActive(gameObject, false);
	}
	
	public void Unlock() {
		NGUITools.SetActive(gameObject, true);
	}
	
}
