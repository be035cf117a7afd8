using UnityEngine;

/// <summary>
/// Drag source of the maze exit in wall editing: dragging moves the exit from cell to cell, and
/// release checks the maze rules again.
/// </summary>
public class ExitPointDragBn : MonoBehaviour {
	public static ExitPointDragBn instance;

	MazeObstacle door;

	void Awake () {
		instance = this;
	}

	/// <summary>
	/// Takes the maze's exit as the door to move; without one, a new door waits off the maze
	/// until the first drag places it.
	/// </summary>
	public void SetExitDoor () {
		for (int i = 0; i < MazeGenerator.instance.traplist.Count; i++) {
			if (MazeGenerator.instance.traplist[i].exitgrid) {
				door = MazeGenerator.instance.traplist[i];
				return;
			}
		}
		if (door == null) {
			door = ((GameObject)Instantiate(Resources.Load("prefabs/Exit/Exit"))).GetComponent<MazeObstacle>();
			door.gameObject.SetActive(false);
		}
	}

	void OnDrag (Vector2 delta) {
		if (EditorSelection.instance.CheckPreSelectionEnterExit(door.gameObject)) {
			door.gameObject.SetActive(true);
		}
	}

	void OnPress (bool pressed) {
		if (!pressed) {
			MazeEditorFlowControl.instance.CheckEditZoneRule();
		}
	}
}
