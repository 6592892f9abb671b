/*
 * Sets its label to the current level's number on Start; the Init coroutine only waits for the end
 * of the frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelNumberIngame : MonoBehaviour {
	
	public UILabel number;
	public UISprite background;
	
	// Use this for initialization
	void Start () {
	
		number.text = LevelModel.Instance.level.number.ToString();
		
		StartCoroutine(Init());
	}
	
	IEnumerator Init() {
		yield return new WaitForEndOfFrame();

	}
}
