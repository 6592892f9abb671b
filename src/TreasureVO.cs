/// <summary>
/// Plain holder for a treasure's id, stars, coins and cash.
/// </summary>
public class TreasureVO
{
	public int id;
	public int stars;
	public int coins;
	public int cash;

	public TreasureVO()
	{
	}
}
