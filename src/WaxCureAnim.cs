using UnityEngine;

/// <summary>
/// The animation played where the wax was cured (prefab part).
/// </summary>
public class WaxCureAnim : MonoBehaviour {

}
