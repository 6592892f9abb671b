using UnityEngine;

/// <summary>
/// The knife that cuts a cobweb (prefab part); Card plays its movie.
/// </summary>
public class KnifeAnim : MonoBehaviour {

	public GAFMovie GAFMovie;
}
