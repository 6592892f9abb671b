// Stand-in for the in-game log console kit: a Behaviour that the console switch turns on and off.
// It shows nothing; Debug output already goes to standard output.
using UnityEngine;

public class Console : MonoBehaviour
{
}
