/*
 * Singleton player controller for the maze scene. It holds the active Player, builds its
 * StateEffect copies from prefabs, applies item effects, rebuilds the minimap key icons whenever a
 * key count changes, and moves the camera toward the player each frame. Awake must run before any
 * other member is used: it sets instance and loads the effect prefabs that GetStateEffect
 * searches. The camera only follows the player once maze generation has finished, the game is not
 * paused and the status is Playing. GoToExit walks the player along a round-trip path between its
 * grid and the exit grid.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public partial class PlayerControl : MonoBehaviour
{
	public SkillBtn playerSkillbn;
	public string charactername="Player1"; 
	/// <summary>
	/// Assigned in Awake. Each Awake overwrites it, so if several PlayerControl objects exist, the
	/// last one to wake is the one returned.
	/// </summary>
	public static PlayerControl instance;
	/// <summary>
	/// ChangeCharater destroys the old Player and replaces it here. Members that dereference it
	/// need a player to exist first.
	/// </summary>
	public Player mainplayer;
	/// <summary>
	/// PlayerIconpack.UpdateIcon reads this list to build one status icon per entry.
	/// </summary>
	public List<StateEffect> effectlist=new List<StateEffect>();
	public PlayerIconpack iconpack;
	public Camera mainplayercam;
	private Camera mainplayercam2;
	public float camsmoothrate=10;
	MazeWall lastwall;
	public MotionObject mobj;
	public Vector3 camoffset;
	/// <summary>
	/// Filled in Awake with every prefab under prefabs/StateEffect. GetStateEffect searches it in
	/// load order.
	/// </summary>
	private GameObject[] stateeffectlist;
	[SerializeField]private ParticleSystem prefabEffectUseItem;
	public TweenScale AlramIcon;
	public GameObject[] cooldownbar;

	/// <summary>
	/// Icons made by the last UpdateKeyUI call, kept so that the next call can destroy them.
	/// </summary>
	private List<GameObject> keys=new List<GameObject>();
	/// <summary>
	/// Waypoints for GoToExit. After setup it holds the path followed by its reverse, and it is
	/// rotated as each node is reached.
	/// </summary>
	List<Path_node> mainline;
	private int key001_;
	/// <summary>
	/// These counts are public fields, so assigning them directly skips the property setters and
	/// does not rebuild the icons.
	/// </summary>
	public int key002_;
	public int key003_;
	public int key004_;

	public GameObject minmappanel;

	void Awake ()
	{
		instance=this;
		stateeffectlist=Resources.LoadAll<GameObject>("prefabs/StateEffect");
	}

	/// <summary>
	/// Destroys every key icon and recreates one per counted key, in the order key001, key002,
	/// key003, then key004. With key001_=1 and key002_=2 the icons sit at x offsets 0, 50 and 100.
	/// </summary>
	public void UpdateKeyUI()
	{
		for(int i=0;i<keys.Count;i++)
		{
			DestroyObject(keys[i]);
		}
		keys.Clear();
// One slot counter is shared by all four loops, so icons of every kind form a single row.
int slot=0;
			for(int i=0;i<key001_;i++)
			{
			GameObject go=NGUITools.AddChild(minmappanel, Resources.Load("prefabs/minmap/key001") as GameObject);
			go.transform.localPosition+=new Vector3(slot*50,0,0);
			slot++;
				keys.Add(go);
			}
		for(int i=0;i<key002_;i++)
		{
			GameObject go=NGUITools.AddChild(minmappanel, Resources.Load("prefabs/minmap/key002") as GameObject);
			go.transform.localPosition+=new Vector3(slot*50,0,0);
			slot++;
			keys.Add(go);
		}
		for(int i=0;i<key003_;i++)
		{
			GameObject go=NGUITools.AddChild(minmappanel, Resources.Load("prefabs/minmap/key003") as GameObject);
			go.transform.localPosition+=new Vector3(slot*50,0,0);
			slot++;
			keys.Add(go);
		}
		for(int i=0;i<key004_;i++)
		{
			GameObject go=NGUITools.AddChild(minmappanel, Resources.Load("prefabs/minmap/key004") as GameObject);
			go.transform.localPosition+=new Vector3(slot*50,0,0);
			slot++;
			keys.Add(go);
		}
	}
	/// <summary>
	/// Each assignment rebuilds the whole icon row, even when the value is unchanged.
	/// </summary>
	public int key001
	{
		get {return key001_;}
		set 
		{

			key001_=value;
			UpdateKeyUI();

		}
	}

	public int key002
	{
		get {return key002_;}
		set 
		{
			key002_=value;
			UpdateKeyUI();
		}
	}

	public int key003
	{
		get {return key003_;}
		set 
		{
			key003_=value;
			UpdateKeyUI();
		}
	}

	public int key004
	{
		get {return key004_;}
		set 
		{
			key004_=value;
			UpdateKeyUI();
		}
	}


	/// <summary>
	/// Returns a new instance of the first loaded prefab whose StateEffect has the requested type.
	/// Prefabs without a StateEffect are skipped, and null is returned when nothing matches. Each
	/// call creates a fresh scene object.
	/// </summary>
	public StateEffect GetStateEffect(StateEffect.EFFECTTYPE effectType)
	{
		for(int i=0;i<stateeffectlist.Length;i++)
		{
			StateEffect effect=stateeffectlist[i].GetComponent<StateEffect>() ;
			if(effect!=null &&effect.type==effectType)
			{
				GameObject go=Instantiate(stateeffectlist[i]) as GameObject;
		       return go.GetComponent<StateEffect>() ;
			}

		}

		return null;
	}

	/// <summary>
	/// Returns false only for IT001 to IT004, when the matching effect is already on the player.
	/// Every other id returns true.
	/// </summary>
	public bool checkItem(Constant.ITEMID itemId)
	{

		if (itemId == Constant.ITEMID.IT001) {
			if(mainplayer.HasEffect(StateEffect.EFFECTTYPE.SPEEDUP))
				return false;
		} 

		if (itemId == Constant.ITEMID.IT002) {
			if(mainplayer.HasEffect(StateEffect.EFFECTTYPE.SPEEDUP2))
				return false;
		} 

		if (itemId == Constant.ITEMID.IT003) {
			if(mainplayer.HasEffect(StateEffect.EFFECTTYPE.DEFENCE))
				return false;
		} 

		if (itemId == Constant.ITEMID.IT004) {
			if(mainplayer.HasEffect(StateEffect.EFFECTTYPE.HIDDEN))
				return false;
		} 
		return true;
	}

	/// <summary>
	/// Each id branch runs first. The tail then runs for every id, including ids that match no
	/// branch: it reports the use to MissionControl, plays the UseItem animation and attaches a
	/// particle effect to the player.
	/// </summary>
	public void useItem(Constant.ITEMID itemId)
	{
		Debug.Log(itemId);
		if (itemId == Constant.ITEMID.IT001) {
		
			mainplayer.AddStateEffect( GetStateEffect(StateEffect.EFFECTTYPE.SPEEDUP));
		} 

		if (itemId == Constant.ITEMID.IT002) {
			mainplayer.AddStateEffect( GetStateEffect(StateEffect.EFFECTTYPE.SPEEDUP2));
		} 

		if (itemId == Constant.ITEMID.IT003) {
			// DEFENCE stacks up to three copies. At three the item adds nothing, but the tail
			// still runs.
			if(instance.mainplayer.CountEffect(StateEffect.EFFECTTYPE.DEFENCE)<3)
			{
				mainplayer.AddStateEffect( GetStateEffect(StateEffect.EFFECTTYPE.DEFENCE));
			}
		} 

		if (itemId == Constant.ITEMID.IT004) {
			mainplayer.AddStateEffect( GetStateEffect(StateEffect.EFFECTTYPE.HIDDEN));
		} 

		if (itemId == Constant.ITEMID.IT005) {
		

		
			// IT005 marks the route to the exit by blackening floors and turning each floor toward
			// the next grid. If no path is found it returns here, so the mission report, animation
			// and particle are skipped.
			List<Path_node> exitPath=PathFinding.FindPath(mainplayer.GetCurrentGrid(),MazeGenerator.instance.exitgrid,999,2);
			if(exitPath==null)
				return;
			for(int i=0;i<exitPath.Count;i++)
			{
				// The last node has no successor, so it gets the same 270 degree turn as a step
				// toward UPPER.
				if(i==exitPath.Count-1)
				{
					MazeGrid lastStep=exitPath[i] as MazeGrid;
					if(lastStep.floor!=null)
					{
						lastStep. changeNodeColor(new Color(0,0,0)); 	

						lastStep.floor.transform.localEulerAngles=new Vector3(0,0,270);
						
					}
				}
				if(i<exitPath.Count-1)
				{
					int index=i+1;
					MazeGrid step=exitPath[i] as MazeGrid;
					MazeGrid nextStep=exitPath[index] as MazeGrid;
					// Floors with freak set are left untouched.
					if(step.floor!=null && step.floor.freak)
						continue;
						


					// A step toward UPPER turns the floor to z 270, LOWER to 90, LEFT to 0 and
					// RIGHT to 180. If the next node is none of the four neighbours, the step is
					// not changed.
					if(step.GetNeighbourGrid(WALLDIRECTION.UPPER)==nextStep) 

					{
						if(step.floor!=null)
						{
							step. changeNodeColor(new Color(0,0,0)); 
							step.floor.transform.localEulerAngles=new Vector3(0,0,270);
						}
					} else if(step.GetNeighbourGrid(WALLDIRECTION.LOWER)==nextStep) 
					{
						if(step.floor!=null)
						{
							step. changeNodeColor(new Color(0,0,0)); 
							step.floor.transform.localEulerAngles=new Vector3(0,0,90);
						}
					} else if(step.GetNeighbourGrid(WALLDIRECTION.LEFT)==nextStep) 
					{
						if(step.floor!=null)
						{
							step. changeNodeColor(new Color(0,0,0)); 

							step.floor.transform.localEulerAngles=new Vector3(0,0,0);
						}
					} else if(step.GetNeighbourGrid(WALLDIRECTION.RIGHT)==nextStep) 
					{
						if(step.floor!=null)
						{
							step. changeNodeColor(new Color(0,0,0)); 

							step.floor.transform.localEulerAngles=new Vector3(0,0,180);
						}
					}

				}
			}

		
		} 

		if (itemId == Constant.ITEMID.IT007) {
			cloud1.stop=true;
		}
		
		if (itemId == Constant.ITEMID.IT008) {
			cloud2.stop=true;
		}
		
		// IT006 stops two clouds at once.
		if (itemId == Constant.ITEMID.IT006) {
			cloud3.stop=true;
			cloud4.stop=true;
		}
		// IT100, IT101 and IT102 share one placement rule. They spawn their prefab 0.5 units ahead
		// of the player's facing, or on the player if a Wall is below that point.
		if (itemId == Constant.ITEMID.IT100) {
		
			GameObject go=Instantiate(Resources .Load ("prefabs/misObj/OB100"))as GameObject;
				
			float length=0.5f;
			// The angle is converted from degrees to radians, with sin giving x and cos giving z.
			// Angle 0 gives an offset of (0,0,0.5), and angle 90 gives about (0.5,0,0).
			float offsetX=Mathf.Sin(mainplayer.angle/180f*3.14f)*length;
			float offsetZ=Mathf.Cos(mainplayer.angle/180f*3.14f)*length;
			
			
			
			RaycastHit hit;
			
			// Casts straight down from 10 units above the ahead point, reaching up to 250 units.
			Ray ray = new Ray(mainplayer .transform.position+new Vector3(0,10,0)+ new Vector3(offsetX,0,offsetZ), new Vector3(0,-1,0));
			Physics.Raycast(ray , out hit, 250.0f);
			
			Vector3 start=instance.mainplayer.gameObject.transform.position;
			
			
			
			// hit.transform is null when the ray hits nothing within 250 units; no wall is there.
			if(hit.transform==null || !hit.transform.CompareTag("Wall"))
			{
				go.transform.position=  mainplayer.transform.position+new Vector3(offsetX,0,offsetZ);
			}else
			{
				// A Wall lies under the ahead point, so the object is placed at the player's own
				// position.
				go.transform.position=  mainplayer.transform.position;
			}
		
		}

		
		if (itemId == Constant.ITEMID.IT101) {
			
			GameObject go=Instantiate(Resources .Load ("prefabs/misObj/OB101"))as GameObject;
			
			float length=0.5f;
			float offsetX=Mathf.Sin(mainplayer.angle/180f*3.14f)*length;
			float offsetZ=Mathf.Cos(mainplayer.angle/180f*3.14f)*length;
			
			
			
			RaycastHit hit;
			
			Ray ray = new Ray(mainplayer .transform.position+new Vector3(0,10,0)+ new Vector3(offsetX,0,offsetZ), new Vector3(0,-1,0));
			Physics.Raycast(ray , out hit, 250.0f);
			
			Vector3 start=instance.mainplayer.gameObject.transform.position;
			
		

			if(hit.transform==null || !hit.transform.CompareTag("Wall"))
			{
				go.transform.position=  mainplayer.transform.position+new Vector3(offsetX,0,offsetZ);
			}else
			{
				go.transform.position=  mainplayer.transform.position;
			}

		}

		if (itemId == Constant.ITEMID.IT103) {
			// The item only ends the game as a win while the status is Playing. Otherwise only the
			// tail runs.
			if(Ingame.MainGameManager.instance.statusCurr==Ingame.GameManager.Status.Playing)
			{
				Ingame.MainGameManager.instance.statusNext=Ingame.GameManager.Status.Win;
				Ingame.MainGameManager.instance.statusCurr=Ingame.GameManager.Status.End;
			}
		}
		
		if (itemId == Constant.ITEMID.IT102) {
			
			GameObject go=Instantiate(Resources .Load ("prefabs/misObj/OB102"))as GameObject;
			
			float length=0.5f;
			float offsetX=Mathf.Sin(mainplayer.angle/180f*3.14f)*length;
			float offsetZ=Mathf.Cos(mainplayer.angle/180f*3.14f)*length;
			
			
			
			RaycastHit hit;
			
			Ray ray = new Ray(mainplayer .transform.position+new Vector3(0,10,0)+ new Vector3(offsetX,0,offsetZ), new Vector3(0,-1,0));
			Physics.Raycast(ray , out hit, 250.0f);
			
			Vector3 start=instance.mainplayer.gameObject.transform.position;
			
			
			
			if(hit.transform==null || !hit.transform.CompareTag("Wall"))
			{
				go.transform.position=  mainplayer.transform.position+new Vector3(offsetX,0,offsetZ);
			}else
			{
				go.transform.position=  mainplayer.transform.position;
			}
		}

		MissionControl.instance.SendMissionTargetAddItem(MISSION_TARGET.USEITEM,itemId,MissionControl.GetPlayerSub(mainplayer.playerid),1);
	
		mainplayer.PlayAnimation("UseItem");

		// The particle is parented to the player so that it moves with them.
		ParticleSystem useEffect = 
			(Instantiate(prefabEffectUseItem) as ParticleSystem);
		useEffect.transform.parent=mainplayer.transform;
		useEffect.transform.localPosition=new Vector3(0,0.7f,0);

	}

	/// <summary>
	/// Replaces the player with the prefab Player&lt;number&gt;, keeping the old position, or using the
	/// start grid when there is no player yet. Returns without changes if the prefab cannot be
	/// loaded.
	/// </summary>
	public void ChangeCharater(PLAYERID playerId)
	{int number=(int)playerId;
		// The player id's enum value picks the prefab, for example Player2 for a value of 2.
		GameObject goplayer= Instantiate(Resources.Load("prefabs/Player/Player"+number )) as GameObject;
		if(goplayer==null)
			return;
		Player player=goplayer.GetComponent<Player>();
		Vector3 position=MazeGenerator.instance.startgrid.transform.position;
		if(mainplayer!=null)
		{position=mainplayer.transform.position;
			// The position is read before the old object is destroyed.
			DestroyObject(mainplayer.gameObject);
		}
		mainplayer=player;
		mainplayer.gameObject.transform.parent=this.gameObject.transform;
		// Faces the new player 180 degrees around y, relative to this object.
		mainplayer.gameObject.transform.localRotation=Quaternion.Euler(new Vector3(0,180,0));
		mainplayer.gameObject.transform.position=position;
		// Reapplied so that the new player object receives the maze environment effect.
		MazeZoneEnvironmentHandler.instance.ApplyEnviromentEffect(MazeGenerator.instance.mazeinfo);
	
		instance.playerSkillbn.gameObject.SetActive(false);

		// A zero x scale empties every cooldown bar for the new character.
		for(int i=0;i<cooldownbar.Length;i++) cooldownbar[i].transform.localScale=new Vector3(0,2,1);
	

	}

	
	void Start ()
	{
		
	}

	/// <summary>
	/// Target camera position: the player's position plus camoffset. It needs mainplayer to be set.
	/// </summary>
	public Vector3 getPlayerCamPos()
	{
		return mainplayer.gameObject.transform.position+camoffset;
	}
	
	void Update()
	{
		// Nothing moves while the maze is still generating or the game is paused.
		if(MazeGenerator.instance.state!=GENSTATE.FINISH || MazeGenerator.instance.isPause())
			return ;

		if(Ingame.MainGameManager.instance.statusCurr!=Ingame.GameManager.Status.Playing)
			return ;

		if(mainplayer != null)
		{
			// SmoothDamp carries its velocity field between frames. Passing twice deltaTime makes
			// the damping advance twice as fast as real time.
			mainplayercam.transform.position= Vector3.SmoothDamp(mainplayercam.transform.position, getPlayerCamPos(), ref velocity,smoothTime,Mathf.Infinity,Time.deltaTime*2);
		}
	}

	private Vector3 velocity = Vector3.zero;

	public float smoothTime = 0.01f;

	public Vector3 tgrpos = Vector3.zero;

	/// <summary>
	/// On the first successful call it builds the waypoint list. Every call then moves the player
	/// toward tgrpos at one unit per second. Within three steps of tgrpos it snaps onto the target
	/// and advances to the next waypoint.
	/// </summary>
	private void GoToExit()
	{ 
		if(firstPath)
		{
			mainline=PathFinding.FindPath(mainplayer.GetCurrentGrid() , MazeGenerator.instance.exitgrid,999,2);		
			// Needs at least two nodes; otherwise firstPath stays true and the search runs again
			// next frame.
			if(mainline ==null || mainline.Count<2)
				return;
			int count=mainline.Count;
			// Hides the exit grid's UPPER trap before the walk starts.
			MazeGenerator.instance.exitgrid.GetTrap(WALLDIRECTION.UPPER).gameObject.SetActive(false);

			// count was taken before the loop, so the list only doubles once. For example, A,B,C
			// becomes A,B,C,C,B,A.
			for(int i=count-1;i>=0;i--)
				mainline.Add(mainline[i]);
			MazeGrid firstGrid=mainline[0] as MazeGrid;
			
			count=mainline.Count;
			
			// If the walk would begin on the grid already occupied, that node moves to the end.
			// For example, A,B,C,C,B,A becomes B,C,C,B,A,A.
			if(firstGrid==mainplayer.GetCurrentGrid())
			{
				Path_node first=mainline[0];
				mainline.RemoveAt(0);
				mainline.Add(first);	
			}
			
			tgrpos=mainline[0].transform.position;
			firstPath=false;

		}
		Vector3 position=mainplayer.transform.position;
		Vector3 toTarget=tgrpos-position;
		
		float distance=toTarget.magnitude ;
		float step=1*Time.deltaTime;
		// At 60 frames per second, step is about 0.0167, so the snap happens within about 0.05
		// units. Each interpolated move covers exactly step units toward the target.
		if(distance>=step*3)
		{
			Debug.Log("GoToExit:"+step);
			
			// Linear interpolation by step/distance toward the target in x and z; y is kept.
			mainplayer.transform.position=new Vector3 ((position.x*(distance-step)+tgrpos.x*step)/distance,position.y,(position.z*(distance-step)+tgrpos.z*step)/distance);
		}else
		{
			Debug.Log("GoToExit change tgr:"+tgrpos);
			
			mainplayer.transform.position=tgrpos;
			
			tgrpos=mainplayer.transform.position;
			
			// With one node or fewer there is nothing to rotate, so the player stays on the
			// target.
			if(mainline==null || mainline.Count<=1)
				return;
			MazeGrid grid=mainline[0] as MazeGrid;
			
			// The head node is only moved to the back once the player stands on its grid.
			// Repeating this cycles the player along the round trip over and over.
			if(grid==mainplayer.GetCurrentGrid())
			{
				Path_node first=mainline[0];
				mainline.RemoveAt(0);
				mainline.Add(first);	
			}
			tgrpos=mainline[0].transform.position;
		}
	}
	/// <summary>
	/// Stays true until a path of at least two nodes has been built.
	/// </summary>
	bool firstPath=true;

}
