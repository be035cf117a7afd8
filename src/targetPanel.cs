/*
 * On click, if not paused, sets tutorial off, shows desui and pauses the maze.
 */
using UnityEngine;

public class TargetPanel : MonoBehaviour {

	void OnClick () {
		if(!MazeGenerator.instance.isPause()){
			EventControl.instance.notutorial = true;
			MazeGenerator.instance.desui.SetActive(true);
			MazeGenerator.instance.Pause(true);
		}
	}
}
