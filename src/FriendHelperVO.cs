/// <summary>
/// A plain data holder with no parsing. Whoever creates it sets the fields.
/// </summary>
public class FriendHelperVO
{

	public int card_threshold; //Threshold 
	public int chance; //Chance
	public int cards_add; //Cards

	public FriendHelperVO()
	{
	}
}
