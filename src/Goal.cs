using UnityEngine;

/// <summary>
/// Goal marker of a card (prefab part); Card reads the sprite.
/// </summary>
public class Goal : MonoBehaviour {

	public GameObject goal_pf;
}
