using UnityEngine;

public class CashIcon : MonoBehaviour {

	public UILabel label;
	
	// Use this for initialization
	void Start () {
		UpdateCash();
	
	}

	// Subscribes on each enable, before the first refresh, so no update is missed; OnDisable unsubscribes.
	void OnEnable()
	{
		PlayerModel.Instance.DataUpdate += UpdateCash;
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
