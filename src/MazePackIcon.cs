using UnityEngine;

/// <summary>
/// One maze in the editor's maze list. A click builds an editable copy of its MazeInfo and moves
/// the editor on to wall editing.
/// </summary>
public class MazePackIcon : MonoBehaviour {
	public UILabel title;
	public UISprite locked;
	public MazeInfo mp;

	void OnClick () {
		// The listed MazeInfo sits on a loaded prefab, so the editor works on a copy.
		MazeInfo info = new GameObject(mp.mazename).AddComponent<MazeInfo>();
		info.Clone(mp);
		// The generator hands over to GenDone once the maze is built.
		MazeEditorFlowControl.instance.genEditormaze(info);
	}
}
