/*
 * Moves itself by half the screen width and height, in pixelSize units, once the first frame ends.
 * A double click toggles the Console component on the UI root and remembers the choice in
 * PlayerPrefs under "console".
 */
using UnityEngine;
using System.Collections;

public class ConsoleSwitcher : MonoBehaviour {
	
	void Start () {
		StartCoroutine(Init());
	}
	
	
	IEnumerator Init() {
		yield return new WaitForEndOfFrame();
		
		transform.localPosition = new Vector3(Screen.width * 0.5f * AppConfig.Instance.pixelSize, - Screen.height * 0.5f * AppConfig.Instance.pixelSize, -10);
	}
	
	void OnDoubleClick() {
		
		GameObject go = GameObject.Find("UI Root (2D)");
		Console co = go.GetComponent<Console>();
		
		// A missing key counts as off, so the first double click turns the console on.
		if (PlayerPrefs.HasKey("console") && PlayerPrefs.GetInt("console") == 1) {
			co.enabled = false;
			PlayerPrefs.SetInt("console", 0);
		}else {
			co.enabled = true;
			PlayerPrefs.SetInt("console", 1);
			AppConfig.Instance.timeConsoleEnabled = true;
		}   
	}
	
}
