/*
 * Holds one area's data, filled from an AMF object by fillData. levels_library starts empty and is
 * not filled here.
 */
using System.Collections.Generic;

/// <summary>
/// AreaVO
/// </summary>
public class AreaVO : BaseData
{
	public int number;
	public string name;
	public string description;
	public int coin_prize;
	public int cash_prize;
	public int the_value;
	public bool owned;
	public List<LevelVO> levels_library = new List<LevelVO>();

	protected override void fillData(Amf.Amf3Object data)
	{
		this.number = (int)data["number"];
		this.name = (string)data["name"];
		this.description = (string)data["description"];
		this.coin_prize = (int)data["coinPrize"];
		this.cash_prize = (int)data["cashPrize"];
		// A missing value entry becomes 0, so the int cast is never applied to null.
		this.the_value = (data["value"] == null) ? 0 : ((int)data["value"]);
		this.owned = (bool)data["owned"];
	}
}
