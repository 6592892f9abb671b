using UnityEngine;

/// <summary>
/// The HUD of a blitz table.
/// </summary>
public class HUDGameBlitz : MonoBehaviour {

}
