using UnityEngine;

/// <summary>
/// Drag source of the editor's trap list. While the finger is over the maze a copy of dragobj
/// shows where it would go, with the not-allowed icon when a rule rejects the spot; elsewhere
/// dragicon follows the finger. Release places the copy or drops it. With no dragobj the button
/// drags a wall.
/// </summary>
public class DragObjBn : MonoBehaviour {
	public GameObject dragicon;
	public GameObject dragobj;

	MazeObstacle curobj;

	void OnPress (bool pressed) {
		if (pressed) {
			dragicon.transform.position = transform.position;
			dragicon.SetActive(true);
			if (dragobj != null) {
				curobj = ((GameObject)Instantiate(dragobj)).GetComponent<MazeObstacle>();
				curobj.genNotAllowIcon();
				curobj.gameObject.SetActive(false);
				// Layer 2 (Ignore Raycast), as for the doors, so the copy does not hide the cell under it.
				foreach (Collider c in curobj.GetComponentsInChildren<Collider>(true)) c.gameObject.layer = 2;
			}
			return;
		}

		dragicon.SetActive(false);
		if (dragobj == null) {
			EditorSelection.instance.CheckPreSelectionWall(true);
			EditorSelection.instance.ShowPreSelectionWall(false);
			MazeEditorFlowControl.instance.CheckEditZoneRule();
			return;
		}

		if (EditorSelection.instance.CheckPreSelectionObject(curobj.gameObject, true) == 0) {
			curobj.gameObject.SetActive(true);
			curobj.NotAllowIcon.SetActive(false);
			// A twin trap needs its partner placed before anything else is edited.
			if (curobj.Twintrap) {
				MazeObstacle twin = curobj.GetTwinsObj();
				twin.twinstrap = curobj;
				curobj.twinstrap = twin;
				twin.genNotAllowIcon();
				twin.gameObject.SetActive(false);
				TwinUIControl.instance.mazeobj = curobj;
				MazeEditorFlowControl.instance.gotoState(MazeEditorFlowControl.EDITORSTATE.TWINSTRAP);
			}
			MazeEditorFlowControl.instance.CheckEditZoneRule();
		} else {
			curobj.Delete();
		}
		curobj = null;
	}

	void OnDrag (Vector2 delta) {
		if (dragobj == null) {
			EditorSelection.instance.CheckPreSelectionWall(false);
			return;
		}
		int result = EditorSelection.instance.CheckPreSelectionObject(curobj.gameObject, false);
		// 2 means the finger is off the maze.
		curobj.gameObject.SetActive(result != 2);
		curobj.NotAllowIcon.SetActive(result == 1);
		dragicon.SetActive(result == 2);
	}
}
