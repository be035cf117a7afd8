/// <summary>
/// Drag source of the maze exit in wall editing.
/// </summary>
public class ExitPointDragBn : PointDragBn {
	public static ExitPointDragBn instance;

	void Awake () {
		instance = this;
	}

	public void SetExitDoor () {
		SetDoor(trap => trap.exitgrid, "prefabs/Exit/Exit");
	}
}
