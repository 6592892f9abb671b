/*
 * Shows how many pending gifts are not yet accepted, or a blank label when there are none. It
 * registers itself in AppConfig, counts once on Start, then recounts every three seconds while its
 * coroutine runs.
 */
using UnityEngine;
using System.Collections;


public class GiftsButtonManager : MonoBehaviour {
	
	public UILabel counter;
	
	public void SetCount()
	{
		// With no pending list, the label keeps its last text.
		if(PlayerModel.Instance.gifts_pending != null)
		{
			int cnt = 0;
			for(int i=0;i<PlayerModel.Instance.gifts_pending.Count;i++)
			{
				if(!PlayerModel.Instance.gifts_pending[i].accepted)
				{
					cnt++;
				}
			}
			
			if(cnt>0)
			{
				counter.text = cnt.ToString();
				counter.MakePixelPerfect();
			}
			else
			{
				counter.text = string.Empty;
			}
		}
	}

	
	// Use this for initialization
	void Start () {
		AppConfig.Instance.giftsButton = this;
		SetCount();
		StartCoroutine(UpdateGiftsCount());
	}

	IEnumerator UpdateGiftsCount()
	{
		while (true) {
			yield return new WaitForSeconds(3);
			SetCount();
		}
	}
}
