using UnityEngine;

/// <summary>
/// Drag source of the twin step: it moves the partner of TwinUIControl.mazeobj onto the maze and,
/// once the partner is placed, returns the editor to trap editing.
/// </summary>
public class Editor_TwinsObjBn : MonoBehaviour {

	void OnPress (bool pressed) {
		if (pressed) {
			return;
		}
		MazeObstacle twin = TwinUIControl.instance.mazeobj.twinstrap;
		if (EditorSelection.instance.CheckPreSelectionObject(twin.gameObject, true) == 0) {
			twin.gameObject.SetActive(true);
			twin.NotAllowIcon.SetActive(false);
			TwinUIControl.instance.mazeobj = null;
			MazeEditorFlowControl.instance.gotoState(MazeEditorFlowControl.EDITORSTATE.EDITRAP);
			MazeEditorFlowControl.instance.CheckEditZoneRule();
		} else {
			// The partner waits off the maze for the next try.
			twin.gameObject.SetActive(false);
		}
	}

	void OnDrag (Vector2 delta) {
		MazeObstacle twin = TwinUIControl.instance.mazeobj.twinstrap;
		int result = EditorSelection.instance.CheckPreSelectionObject(twin.gameObject, false);
		twin.gameObject.SetActive(result != 2);
		twin.NotAllowIcon.SetActive(result == 1);
	}
}
