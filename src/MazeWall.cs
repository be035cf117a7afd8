/*
 * A wall piece attached to one side of a MazeGrid. It can be placed on a side, raised or lowered,
 * made see-through, retextured per zone and, in the editor, removed by double click.
 */
using UnityEngine;

public class MazeWall : MonoBehaviour {
	
	public MazeGrid parent=null;
	
	public WALLDIRECTION direction = WALLDIRECTION.LEFT;
	
	public bool istrap=false;
	
	public static int totalwall=0;
	
	public void ChangeZone(MAZEZONE zone)
	{
		int zoneNumber = (int)zone;
		// The enum value is 0-based and the texture folders are 1-based, so a zone value of 0
		// loads zone1/wall_zone1; sharedMaterial changes every wall that uses that material.
		++zoneNumber;
		renderer.sharedMaterial.SetTexture("_MainTex",(Texture)Resources.Load("prefabs/wall/zone"+zoneNumber+"/wall_zone"+zoneNumber) );
	}
	
	public void OnDoubleClick()
	{
		// Removal needs editor mode, the edit-zone state and a neighbour grid on the wall's side,
		// so outer border walls stay.
		if(MazeGenerator.instance.mode==MAZEMODE.EDITOR)
		if(MazeEditorFlowControl.instance.state == MazeEditorFlowControl.EDITORSTATE.EDITZONE)
		if(parent.GetNeighbourGrid(direction)!=null)
		{
			parent.RemoveWall(direction);
			Object.DestroyObject(gameObject);
			MazeEditorFlowControl.instance.CheckEditZoneRule();
		}
	}
	
	public void ChangeDirection(WALLDIRECTION dir){
		
		GameObject wall = gameObject;
		
		// Horizontal sides share one rotation and vertical sides another; each side is then offset
		// 0.75 from the grid centre, and NONE keeps the current position.
		if(dir == WALLDIRECTION.LEFT || dir == WALLDIRECTION.RIGHT)
		{
			wall.transform.localRotation = Quaternion.Euler(new Vector3(90, 180, 0));
		}
		else
		{
			wall.transform.localRotation = Quaternion.Euler(new Vector3(0, 270, 90));
		}
		
		direction = dir;
		
		if(dir==WALLDIRECTION.UPPER)
		{
			wall.transform.localPosition = new Vector3(0,0.75f,0);
		}
		
		if(dir==WALLDIRECTION.LOWER)
		{
			wall.transform.localPosition = new Vector3(0,-0.75f,0);
		}
		
		if(dir==WALLDIRECTION.LEFT)
		{
			wall.transform.localPosition = new Vector3(-0.75f,0,0);
		}
		
		if(dir==WALLDIRECTION.RIGHT)
		{
			wall.transform.localPosition = new Vector3(0.75f,0,0);
		}
		
	}
	
	
	
	public void open(){
		
		// Opening sinks the wall to world y -5, and closing returns it to y 0.
		gameObject.transform.position = new Vector3(gameObject.transform.position.x,-5,gameObject.transform.position.z);

	}
	
	public void close(){
		
		gameObject.transform.position = new Vector3(gameObject.transform.position.x,0,gameObject.transform.position.z);
	}
	
	public void setTrans(bool yesno)
	{
		// Uses this wall's own material instance rather than the shared one, so only this wall
		// turns half transparent.
		if(yesno)
			gameObject.renderer.material.SetColor("_Color",new Color(0.5f,0.5f,0.5f,0.5f));
		else
			gameObject.renderer.material.SetColor("_Color",new Color(0.5f,0.5f,0.5f,1f));
	}
	

	
	void Awake()
	{
		parent=null;
	}
	
	public static WALLDIRECTION GetOppositeDirection(WALLDIRECTION direction){
		
		if(direction == WALLDIRECTION.RIGHT)
			return WALLDIRECTION.LEFT;
		if(direction == WALLDIRECTION.LEFT)
			return WALLDIRECTION.RIGHT;
		if(direction == WALLDIRECTION.UPPER)
			return WALLDIRECTION.LOWER;
		if(direction == WALLDIRECTION.LOWER)
			return WALLDIRECTION.UPPER;
		
		return WALLDIRECTION.NONE;

	}
	
	public MazeGrid GetOppositeGrid(){
		
		if(parent==null) return null;
		
		// The neighbour sits one step along the wall's side; for example, a RIGHT wall on grid
		// (3,4) gives (4,4).
		float x = parent.grid_x;
		float y = parent.grid_y;
		if(direction==WALLDIRECTION.RIGHT)x++;
		if(direction==WALLDIRECTION.LEFT)x--;
		if(direction==WALLDIRECTION.UPPER)y++;
		if(direction==WALLDIRECTION.LOWER) y--;
		return MazeGenerator.instance.GetGrid(x,y);
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
