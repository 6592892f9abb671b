using UnityEngine;

/// <summary>
/// Viewfinder over a card (prefab part).
/// </summary>
public class ViewFinderManager : MonoBehaviour {

	public bool Animated;
}
