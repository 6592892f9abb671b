// Stand-in for the GAF animation player: a component whose movie is started by frame number. It
// plays nothing.
using UnityEngine;

public class GAFMovie : MonoBehaviour
{
	public void gotoAndPlay(int frame)
	{
	}
}
