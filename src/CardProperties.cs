/*
 * Serializable state of one table card: its position, rotation and depth, its goal, face and
 * activation flags, its childs_ids, and its obstacle flags with their cures.
 */
using System.Collections.Generic;

[System.Serializable]
public class CardProperties
{
	public bool goal;
	public int depth;
	public bool activated;
	public bool face_up;
	public float iks;
	public float igrek;
	public int rot;
	public List<int> childs_ids;

	//the card's one obstacle or special look
	public bool wax_mode;
	public bool wax_cure;
	public bool infected_mode;
	public bool infected_cure;
	public bool sand_mode;
	public bool sand_cure;
	public bool ice_mode;
	public bool ice_cure;
	public bool cobweb_mode;
	public bool wild_card;
	public bool wood_mode;
}
