/// <summary>
/// A store package: its id and its currency as a number.
/// </summary>
public class PackageVO
{
	public int id;
	public int currency;

	public PackageVO()
	{
	}
}
