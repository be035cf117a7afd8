using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Level prefab data. Component Awake collects trap and reward settings from child objects under
/// this prefab.
/// </summary>
public class MazeInfo : MonoBehaviour
{
	public UIAtlas icon;
	public string mazename=string.Empty;
	public bool locked=true;
	public MAZEZONE zone;
	public List<MazeRewardSetting> rewardlist = new List<MazeRewardSetting>();
	public bool LoadformString;
	
	public float maze_w=2;
	public float maze_h=2;
	public float maze_point=30;
	public float timelimit=300;
	public string mazedata;
	
	public MAZEMODE mode;
	
	public int ChestMosterRate;
	
	public MazeTrapSetting[] trapsetting;
	
	
	public float cloudnumbermin;
	public float cloudnumbermax;
	
	public int totalchest;
	
	static bool debug=false;
	/// <summary>
	/// Copies only the listed fields. The new trap array holds the same MazeTrapSetting references
	/// as the source.
	/// </summary>
	public void Clone(MazeInfo m)
	{
		icon=m.icon;
		locked=m.locked;
		mazename=m.mazename;
		zone = m.zone;
		
		LoadformString=m.LoadformString;
		
		maze_w=m.maze_w;
		maze_h = m.maze_h;
		maze_point=m.maze_point;
		mode = m.mode;
		mazedata = m.mazedata;
		
		if(m.trapsetting != null)
		{
			trapsetting = new MazeTrapSetting[m.trapsetting.Length];
			for(int i=0;i<m.trapsetting.Length;++i)
				trapsetting[i] = m.trapsetting[i];
		}
	}
	
	/// <summary>
	/// Prefab index is zone*25 + lv + 1, so zone 1, lv 0 loads "Level26". A missing prefab falls
	/// back to "Level1".
	/// </summary>
	public static MazeInfo LoadLevel(int zone,int lv)
	{
		GameObject level;
		if(!debug)
		{
			Object go =Resources.Load("prefabs/Level/"+("Level"+(zone*25+lv+1).ToString()));
			if(go!=null)
				level = (GameObject)Object.Instantiate(go);
			else
				level = (GameObject)Object.Instantiate(Resources.Load("prefabs/Level/Level1"));
		}
		else
		{
			level = (GameObject)Object.Instantiate(Resources.Load("prefabs/Level/Level1"));
		}
		
		// Returns the MazeInfo on a new instance. The caller owns the spawned object.
		return level.GetComponent<MazeInfo>();
	}
	
	// Use this for initialization
	void Awake()
	{
		// Trap settings come only from child components and replace any array set before Awake.
		trapsetting = GetComponentsInChildren<MazeTrapSetting>();
		MazeRewardSetting[] m = GetComponentsInChildren<MazeRewardSetting>();
		MazeRewardGroup g = GetComponentInChildren<MazeRewardGroup>();
		
		for(int i=0;i<m.Length;i++)
		{
			rewardlist.Add(m[i]);
		}
		
		// Group entries are appended after the per-child reward settings, so child settings come
		// first in rewardlist.
		if(g)
		{
			for (int i=0;i<g.MRS.Length;i++)
			{
				MazeRewardSetting m1 = g.gameObject.AddComponent<MazeRewardSetting>();
				m1.chestobject = g.MRS[i].chestobject;
				m1.dropweight = g.MRS[i].dropweight;
				m1.itemid = g.MRS[i].itemid;
				m1.max = g.MRS[i].max;
				m1.min = g.MRS[i].min;
				rewardlist.Add(m1);
			}
		}

	}
	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
	}
}
