using UnityEngine;

/// <summary>
/// The animation played over a matched card (prefab part).
/// </summary>
public class CardMatchAnim : MonoBehaviour {

	public Card card;
}
