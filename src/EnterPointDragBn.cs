using UnityEngine;

/// <summary>
/// Drag source of the maze entrance in wall editing: dragging moves the entrance from cell to
/// cell, and release checks the maze rules again.
/// </summary>
public class EnterPointDragBn : MonoBehaviour {
	public static EnterPointDragBn instance;

	MazeObstacle door;

	void Awake () {
		instance = this;
	}

	/// <summary>
	/// Takes the maze's entrance as the door to move; without one, a new door waits off the maze
	/// until the first drag places it.
	/// </summary>
	public void SetEnterDoor () {
		for (int i = 0; i < MazeGenerator.instance.traplist.Count; i++) {
			if (MazeGenerator.instance.traplist[i].startgrid) {
				door = MazeGenerator.instance.traplist[i];
				return;
			}
		}
		if (door == null) {
			door = ((GameObject)Instantiate(Resources.Load("prefabs/Exit/Enter"))).GetComponent<MazeObstacle>();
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
