using UnityEngine;

/// <summary>
/// Drag source of a maze door in wall editing: dragging moves the door from cell to cell, and
/// release checks the maze rules again. EnterPointDragBn and ExitPointDragBn pick the door.
/// </summary>
public abstract class PointDragBn : MonoBehaviour {
	MazeObstacle door;

	/// <summary>
	/// Takes the maze's door that isDoor picks as the one to move; without one, a new door from
	/// prefab waits off the maze until the first drag places it.
	/// </summary>
	protected void SetDoor (System.Predicate<MazeObstacle> isDoor, string prefab) {
		door = MazeGenerator.instance.traplist.Find(isDoor) ?? door;
		if (door == null) {
			door = ((GameObject)Instantiate(Resources.Load(prefab))).GetComponent<MazeObstacle>();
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
