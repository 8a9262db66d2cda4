// Stand-in for the A* Pathfinding project's local-avoidance controller: the game only locks it in place.
using UnityEngine;

public class RVOController : MonoBehaviour
{
	public bool locked;
}
