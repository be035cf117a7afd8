/// <summary>
/// Drag source of the maze entrance in wall editing.
/// </summary>
public class EnterPointDragBn : PointDragBn {
	public static EnterPointDragBn instance;

	void Awake () {
		instance = this;
	}

	public void SetEnterDoor () {
		SetDoor(trap => trap.startgrid, "prefabs/Exit/Enter");
	}
}
