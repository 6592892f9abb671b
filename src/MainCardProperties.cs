/// <summary>
/// A card's face, its colour number and its highlight flag, kept together.
/// </summary>
public class MainCardProperties
{
	public int color;
	public string face;
	public bool highlight_mode;
}
