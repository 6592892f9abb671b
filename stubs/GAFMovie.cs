// Stand-in for the GAF animation player: a component whose movie is started by frame number. It
// plays nothing; it only keeps the frame it was asked to play from.
using UnityEngine;

public class GAFMovie : MonoBehaviour
{
	public int frame = -1;

	public void gotoAndPlay(int frame)
	{
		this.frame = frame;
	}
}
