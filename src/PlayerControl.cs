using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public partial class PlayerControl : MonoBehaviour
{
	public SkillBtn playerSkillbn;
	public string charactername="Player1"; 
	public static PlayerControl instance;
	public Player mainplayer;
	public List<StateEffect> effectlist=new List<StateEffect>();
	public PlayerIconpack iconpack;
	public Camera mainplayercam;
	private Camera mainplayercam2;
	public float camsmoothrate=10;
	MazeWall lastwall;
	public MotionObject mobj;
	public Vector3 camoffset;
	private GameObject[] stateeffectlist;
	[SerializeField]private ParticleSystem prefabEffectUseItem;
	public TweenScale AlramIcon;
	public GameObject[] cooldownbar;

	private List<GameObject> keys=new List<GameObject>();
	List<Path_node> mainline;
	private int key001_;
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
	/// Rebuilds every key icon from scratch: old icons are destroyed first, then one icon per held
	/// key is laid out left to right, key001 first. Three key001 and one key002 give x offsets 0,
	/// 50, 100 for key001 and 150 for key002.
	/// </summary>
	public void UpdateKeyUI()
	{
		for(int i=0;i<keys.Count;i++)
		{
			DestroyObject(keys[i]);
		}
		keys.Clear();
// Running slot index shared by all four loops, so each key type continues where the previous type
// stopped.
int c=0;
			for(int i=0;i<key001_;i++)
			{
			GameObject go=NGUITools.AddChild(minmappanel, Resources.Load("prefabs/minmap/key001") as GameObject);
			go.transform.localPosition+=new Vector3(c*50,0,0);
			c++;
				keys.Add(go);
			}
		for(int i=0;i<key002_;i++)
		{
			GameObject go=NGUITools.AddChild(minmappanel, Resources.Load("prefabs/minmap/key002") as GameObject);
			go.transform.localPosition+=new Vector3(c*50,0,0);
			c++;
			keys.Add(go);
		}
		for(int i=0;i<key003_;i++)
		{
			GameObject go=NGUITools.AddChild(minmappanel, Resources.Load("prefabs/minmap/key003") as GameObject);
			go.transform.localPosition+=new Vector3(c*50,0,0);
			c++;
			keys.Add(go);
		}
		for(int i=0;i<key004_;i++)
		{
			GameObject go=NGUITools.AddChild(minmappanel, Resources.Load("prefabs/minmap/key004") as GameObject);
			go.transform.localPosition+=new Vector3(c*50,0,0);
			c++;
			keys.Add(go);
		}
	}
	/// <summary>
	/// Each key setter redraws the whole key row, so setting four counts in a row rebuilds the
	/// icons four times.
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
	/// Returns a new instance of the first loaded prefab whose StateEffect has the given type, or
	/// null when none matches. The caller owns the new object.
	/// </summary>
	public StateEffect GetStateEffect(StateEffect.EFFECTTYPE et_)
	{
		for(int i=0;i<stateeffectlist.Length;i++)
		{
			StateEffect se=stateeffectlist[i].GetComponent<StateEffect>() ;
			if(se!=null &&se.type==et_)
			{
				GameObject go=Instantiate(stateeffectlist[i]) as GameObject;
		       return go.GetComponent<StateEffect>() ;
			}

		}

		return null;
	}

	/// <summary>
	/// Returns false when the item's timed effect is already on the player, so the same boost
	/// cannot be stacked. Items not listed here are always allowed.
	/// </summary>
	public bool checkItem(Constant.ITEMID itemid_)
	{

		if (itemid_ == Constant.ITEMID.IT001) {
			if(mainplayer.HasEffect(StateEffect.EFFECTTYPE.SPEEDUP))
				return false;
		} 

		if (itemid_ == Constant.ITEMID.IT002) {
			if(mainplayer.HasEffect(StateEffect.EFFECTTYPE.SPEEDUP2))
				return false;
		} 

		if (itemid_ == Constant.ITEMID.IT003) {
			if(mainplayer.HasEffect(StateEffect.EFFECTTYPE.DEFENCE))
				return false;
		} 

		if (itemid_ == Constant.ITEMID.IT004) {
			if(mainplayer.HasEffect(StateEffect.EFFECTTYPE.HIDDEN))
				return false;
		} 
		return true;
	}

	/// <summary>
	/// Applies one item. The checks are separate ifs, not else-ifs, but each compares against a
	/// different id, so at most one branch runs. The mission report, animation and particle below
	/// run for every id, including ids that match no branch.
	/// </summary>
	public void useItem(Constant.ITEMID itemid_)
	{
		Debug.Log(itemid_);
		if (itemid_ == Constant.ITEMID.IT001) {
		
			mainplayer.AddStateEffect( GetStateEffect(StateEffect.EFFECTTYPE.SPEEDUP));
		} 

		if (itemid_ == Constant.ITEMID.IT002) {
			mainplayer.AddStateEffect( GetStateEffect(StateEffect.EFFECTTYPE.SPEEDUP2));
		} 

		if (itemid_ == Constant.ITEMID.IT003) {
			// Shield stacking is capped at three active DEFENCE effects; a fourth use still counts
			// toward missions and plays the animation.
			if(instance.mainplayer.CountEffect(StateEffect.EFFECTTYPE.DEFENCE)<3)
			{
				mainplayer.AddStateEffect( GetStateEffect(StateEffect.EFFECTTYPE.DEFENCE));
			}
		} 

		if (itemid_ == Constant.ITEMID.IT004) {
			mainplayer.AddStateEffect( GetStateEffect(StateEffect.EFFECTTYPE.HIDDEN));
		} 

		if (itemid_ == Constant.ITEMID.IT005) {
		

		
			// Marks the path to the exit by turning each floor tile to point at the next grid.
			// When no path is found, the method returns before the mission report and effects
			// below.
			List<Path_node> temp=PathFinding.FindPath(mainplayer.GetCurrentGrid(),MazeGenerator.instance.exitgrid,999,2);
			if(temp==null)
				return;
			for(int i=0;i<temp.Count;i++)
			{
				// The last grid has no successor, so it is given the same 270 degree rotation used
				// for an upward step.
				if(i==temp.Count-1)
				{
					MazeGrid mg=temp[i] as MazeGrid;
					if(mg.floor!=null)
					{
						mg. changeNodeColor(new Color(0,0,0)); 	

						mg.floor.transform.localEulerAngles=new Vector3(0,0,270);
						
					}
				}
				if(i<temp.Count-1)
				{
					int index=i+1;
					MazeGrid mg1=temp[i] as MazeGrid;
					MazeGrid mg2=temp[index] as MazeGrid;
					// Floors flagged freak keep their look and are skipped.
					if(mg1.floor!=null && mg1.floor.freak)
						continue;
						


					// Rotation per step direction: upper 270, lower 90, left 0, right 180 degrees
					// around z.
					if(mg1.GetNeighbourGrid(WALLDIRECTION.UPPER)==mg2) 

					{
						if(mg1.floor!=null)
						{
							mg1. changeNodeColor(new Color(0,0,0)); 
							mg1.floor.transform.localEulerAngles=new Vector3(0,0,270);
						}
					} else if(mg1.GetNeighbourGrid(WALLDIRECTION.LOWER)==mg2) 
					{
						if(mg1.floor!=null)
						{
							mg1. changeNodeColor(new Color(0,0,0)); 
							mg1.floor.transform.localEulerAngles=new Vector3(0,0,90);
						}
					} else if(mg1.GetNeighbourGrid(WALLDIRECTION.LEFT)==mg2) 
					{
						if(mg1.floor!=null)
						{
							mg1. changeNodeColor(new Color(0,0,0)); 

							mg1.floor.transform.localEulerAngles=new Vector3(0,0,0);
						}
					} else if(mg1.GetNeighbourGrid(WALLDIRECTION.RIGHT)==mg2) 
					{
						if(mg1.floor!=null)
						{
							mg1. changeNodeColor(new Color(0,0,0)); 

							mg1.floor.transform.localEulerAngles=new Vector3(0,0,180);
						}
					}

				}
			}

		
		} 

		if (itemid_ == Constant.ITEMID.IT007) {
			cloud1.stop=true;
		}
		
		if (itemid_ == Constant.ITEMID.IT008) {
			cloud2.stop=true;
		}
		
		if (itemid_ == Constant.ITEMID.IT006) {
			cloud3.stop=true;
			cloud4.stop=true;
		}
		if (itemid_ == Constant.ITEMID.IT100) {
		
			GameObject go=Instantiate(Resources .Load ("prefabs/misObj/OB100"))as GameObject;
				
			float length=0.5f;
			// Places the object half a unit ahead along the facing angle; sin goes into x and cos
			// into z of the offset. For angle 0 the offset is (0,0,0.5).
			float zz=Mathf.Sin(mainplayer.angle/180f*3.14f)*length;
			float xx=Mathf.Cos(mainplayer.angle/180f*3.14f)*length;
			
			
			
			RaycastHit hit;
			
			// A ray cast down from 10 units above the target spot checks what is there; if it is a
			// wall, the object is dropped at the player's own position instead.
			Ray ray = new Ray(mainplayer .transform.position+new Vector3(0,10,0)+ new Vector3(zz,0,xx), new Vector3(0,-1,0));
			Physics.Raycast(ray , out hit, 250.0f);
			
			Vector3 start=instance.mainplayer.gameObject.transform.position;
			
			
			
			// hit.transform is null when the ray hits nothing within 250 units; no wall is there.
			if(hit.transform==null || !hit.transform.CompareTag("Wall"))
			{
				go.transform.position=  mainplayer.transform.position+new Vector3(zz,0,xx);
			}else
			{
				go.transform.position=  mainplayer.transform.position;
			}
		
		}

		
		if (itemid_ == Constant.ITEMID.IT101) {
			
			GameObject go=Instantiate(Resources .Load ("prefabs/misObj/OB101"))as GameObject;
			
			float length=0.5f;
			float zz=Mathf.Sin(mainplayer.angle/180f*3.14f)*length;
			float xx=Mathf.Cos(mainplayer.angle/180f*3.14f)*length;
			
			
			
			RaycastHit hit;
			
			Ray ray = new Ray(mainplayer .transform.position+new Vector3(0,10,0)+ new Vector3(zz,0,xx), new Vector3(0,-1,0));
			Physics.Raycast(ray , out hit, 250.0f);
			
			Vector3 start=instance.mainplayer.gameObject.transform.position;
			
		

			if(hit.transform==null || !hit.transform.CompareTag("Wall"))
			{
				go.transform.position=  mainplayer.transform.position+new Vector3(zz,0,xx);
			}else
			{
				go.transform.position=  mainplayer.transform.position;
			}

		}

		if (itemid_ == Constant.ITEMID.IT103) {
			// Ends the round as a win only while play is running, so a second use after the end
			// does nothing.
			if(Ingame.MainGameManager.instance.statusCurr==Ingame.GameManager.Status.Playing)
			{
				Ingame.MainGameManager.instance.statusNext=Ingame.GameManager.Status.Win;
				Ingame.MainGameManager.instance.statusCurr=Ingame.GameManager.Status.End;
			}
		}
		
		if (itemid_ == Constant.ITEMID.IT102) {
			
			GameObject go=Instantiate(Resources .Load ("prefabs/misObj/OB102"))as GameObject;
			
			float length=0.5f;
			float zz=Mathf.Sin(mainplayer.angle/180f*3.14f)*length;
			float xx=Mathf.Cos(mainplayer.angle/180f*3.14f)*length;
			
			
			
			RaycastHit hit;
			
			Ray ray = new Ray(mainplayer .transform.position+new Vector3(0,10,0)+ new Vector3(zz,0,xx), new Vector3(0,-1,0));
			Physics.Raycast(ray , out hit, 250.0f);
			
			Vector3 start=instance.mainplayer.gameObject.transform.position;
			
			
			
			if(hit.transform==null || !hit.transform.CompareTag("Wall"))
			{
				go.transform.position=  mainplayer.transform.position+new Vector3(zz,0,xx);
			}else
			{
				go.transform.position=  mainplayer.transform.position;
			}
		}

		MissionControl.instance.SendMissionTargetAddItem(MISSION_TARGET.USEITEM,itemid_,MissionControl.GetPlayerSub(mainplayer.playerid),1);
	
		mainplayer.PlayAnimation("UseItem");

		ParticleSystem e1 = 
			(Instantiate(prefabEffectUseItem) as ParticleSystem);
		e1.transform.parent=mainplayer.transform;
		e1.transform.localPosition=new Vector3(0,0.7f,0);

	}

	/// <summary>
	/// Replaces the player with the prefab Player&lt;n&gt;, keeping the old position, or using the
	/// start grid when there is no player yet. Returns without changes if the prefab cannot be
	/// loaded.
	/// </summary>
	public void ChangeCharater(PLAYERID playerid_)
	{int n=(int)playerid_;
		GameObject goplayer= Instantiate(Resources.Load("prefabs/Player/Player"+n )) as GameObject;
		if(goplayer==null)
			return;
		Player p=goplayer.GetComponent<Player>();
		Vector3 pos=MazeGenerator.instance.startgrid.transform.position;
		if(mainplayer!=null)
		{pos=mainplayer.transform.position;
			DestroyObject(mainplayer.gameObject);
		}
		mainplayer=p;
		mainplayer.gameObject.transform.parent=this.gameObject.transform;
		// New characters face 180 degrees around y relative to this object.
		mainplayer.gameObject.transform.localRotation=Quaternion.Euler(new Vector3(0,180,0));
		mainplayer.gameObject.transform.position=pos;
		// Zone effects are applied again because the new player object starts without them.
		MazeZoneEnvironmentHandler.instance.ApplyEnviromentEffect(MazeGenerator.instance.mazeinfo);
	
		instance.playerSkillbn.gameObject.SetActive(false);

		// Cooldown bars are reset to zero width; the y scale of 2 is kept.
		for(int i=0;i<cooldownbar.Length;i++) cooldownbar[i].transform.localScale=new Vector3(0,2,1);
	

	}

	
	void Start ()
	{
		
	}

	public Vector3 getPlayerCamPos()
	{
		return mainplayer.gameObject.transform.position+camoffset;
	}
	
	/// <summary>
	/// The camera follows only while the maze is finished and not paused and the game state is
	/// Playing. The max delta time is twice the frame time.
	/// </summary>
	void Update()
	{
		if(MazeGenerator.instance.state!=GENSTATE.FINISH || MazeGenerator.instance.isPause())
			return ;

		if(Ingame.MainGameManager.instance.statusCurr!=Ingame.GameManager.Status.Playing)
			return ;

		if(mainplayer != null)
		{
			mainplayercam.transform.position= Vector3.SmoothDamp(mainplayercam.transform.position, getPlayerCamPos(), ref velocity,smoothTime,Mathf.Infinity,Time.deltaTime*2);
		}
	}

	private Vector3 velocity = Vector3.zero;

	public float smoothTime = 0.01f;

	public Vector3 tgrpos = Vector3.zero;

	/// <summary>
	/// Auto-walk along the exit path. On the first call the path is made into a loop by appending
	/// it in reverse, so the player walks to the exit and back.
	/// </summary>
	private void GoToExit()
	{ 
		if(fristpath)
		{
			mainline=PathFinding.FindPath(mainplayer.GetCurrentGrid() , MazeGenerator.instance.exitgrid,999,2);		
			// Needs at least two nodes; otherwise fristpath stays true and the search runs again
			// next frame.
			if(mainline ==null || mainline.Count<2)
				return;
			int ccc=mainline.Count;
			MazeGenerator.instance.exitgrid.GetTrap(WALLDIRECTION.UPPER).gameObject.SetActive(false);

			for(int i=ccc-1;i>=0;i--)
				mainline.Add(mainline[i]);
			MazeGrid grid1=mainline[0] as MazeGrid;
			
			ccc=mainline.Count;
			
			// If the first node is the grid the player stands on, it is rotated to the end so the
			// walk starts at the next grid.
			if(grid1==mainplayer.GetCurrentGrid())
			{
				Path_node s=mainline[0];
				mainline.RemoveAt(0);
				mainline.Add(s);	
			}
			
			tgrpos=mainline[0].transform.position;
			fristpath=false;

		}
		Vector3 me=mainplayer.transform.position;
		Vector3 newpos=tgrpos-me;
		
		float mag=newpos.magnitude ;
		// Moves one unit per second toward the target. The target is snapped to once it is less
		// than three frame steps away.
		float crange=1*Time.deltaTime;
		if(mag>=crange*3)
		{
			Debug.Log("GoToExit:"+crange);
			
			// Linear interpolation by crange/mag toward the target in x and z; y is kept.
			mainplayer.transform.position=new Vector3 ((me.x*(mag-crange)+tgrpos.x*crange)/mag,me.y,(me.z*(mag-crange)+tgrpos.z*crange)/mag);
		}else
		{
			Debug.Log("GoToExit change tgr:"+tgrpos);
			
			mainplayer.transform.position=tgrpos;
			
			tgrpos=mainplayer.transform.position;
			
			if(mainline==null || mainline.Count<=1)
				return;
			MazeGrid grid=mainline[0] as MazeGrid;
			
			if(grid==mainplayer.GetCurrentGrid())
			{
				Path_node s=mainline[0];
				mainline.RemoveAt(0);
				mainline.Add(s);	
			}
			tgrpos=mainline[0].transform.position;
		}
	}
	bool fristpath=true;

}
