using UnityEngine;

/// <summary>
/// A pack of ten level markers, one area's worth, that the map takes one by one.
/// </summary>
public class PlaceholdersPackManager : MonoBehaviour {

	public LevelPlaceholder[] levels = new LevelPlaceholder[10];
}
