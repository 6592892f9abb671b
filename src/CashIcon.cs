using UnityEngine;

public class CashIcon : MonoBehaviour {

	public UILabel label;
	
	// Use this for initialization
	void Start () {
		// Subscribes before the first refresh so no update is missed; OnDisable unsubscribes, but
		// re-enabling does not subscribe again.
		PlayerModel.Instance.DataUpdate += UpdateCash;
		UpdateCash();
	
	}

	
	
	public void UpdateCash()
	{
		label.text = PlayerModel.Instance.player.cash.ToString();
	}
	
	void OnDisable()
	{
		PlayerModel.Instance.DataUpdate -= UpdateCash;
	}
}
