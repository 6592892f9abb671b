/*
 * Data a click carries; PopUpsControllerBase.ShowPanel reads its panel_id.
 */
using UnityEngine;

[System.Serializable]
public class ClickSenderEvent
{
	public string id;
	public int id_int;
	public string action;
	public bool bool_var;
	public GameObject clicked_game_object;
	public string panel_id;
}
