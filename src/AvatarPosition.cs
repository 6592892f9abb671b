/// <summary>
/// Where a level marker shows its photo: left of, right of or below the marker.
/// </summary>
public enum AvatarPosition {
	Left,
	Right,
	Bottom
}
