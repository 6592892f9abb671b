/*
 * Scales a set of sprite animations by a shared dialog multiplier at start, then stops one by
 * index or restores its position and hides it.
 */
using UnityEngine;
using System.Collections;

public class CardWood : MonoBehaviour {



	public UISpriteAnimation[] woods;

	public CardWood(){

	}

	// Use this for initialization
	void Start () {

		if(woods!=null){
			for(int i=0; i<woods.Length; i++){
				woods[i].gameObject.transform.localScale *=  AppConfig.Instance.dialogsMulty;
				woods[i].gameObject.transform.localPosition *= AppConfig.Instance.dialogsMulty;
			}
		}
	}	


	void AddFinished(int num){

		woods[num].Reset(0);
		woods[num].enabled = false;
	}

	void RemoveFinished(Hashtable sparams){
		
		// Needs an int under num and a Vector3 under pos; missing keys throw.
		int num = (int)sparams["num"];
		Vector3 pos  = (Vector3)sparams["pos"];
		woods[num].enabled = false;
		woods[num].gameObject.transform.localPosition = pos;
		NGUITools.SetActive(woods[num].gameObject,false);
	}
}
