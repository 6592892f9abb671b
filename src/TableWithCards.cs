using UnityEngine;

/// <summary>
/// A table that cards lie on. A card that has landed comes back here to take its resting state.
/// </summary>
public class TableWithCards : MonoBehaviour {

	public PopUpsControllerBase _pop_ups_controller;

	/// <summary>
	/// Resting state of a landed card: its layers from its depth, its face as face_visible, and
	/// activated if Activate's own check lets it.
	/// </summary>
	public void ReinitCard(GameObject card){
		Card card_cs = card.GetComponent<Card>();
		card_cs.SetDepth(card_cs.depth);
		card_cs.ShowFace(card_cs.face_visible, true);
		card_cs.Activate();
	}
}
