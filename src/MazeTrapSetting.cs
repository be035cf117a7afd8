/*
 * Pairs a trap prefab with a count for a maze.
 */
using UnityEngine;

public class MazeTrapSetting : MonoBehaviour {
	public GameObject trapobject;
	public int number;
}
