using UnityEngine;

/// <summary>
/// One obstacle in the editor's trap list; dragging it is handled by DragObjBn on the same object.
/// </summary>
public class ObstacleScollItem : MonoBehaviour {
	public UILabel title;
	public UISprite iconsprite;
}
