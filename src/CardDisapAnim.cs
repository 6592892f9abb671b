using UnityEngine;

/// <summary>
/// The animation played where a card disappeared (prefab part).
/// </summary>
public class CardDisapAnim : MonoBehaviour {

	public Card card;
}
