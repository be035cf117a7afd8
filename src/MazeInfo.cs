/*
 * Holds per-level maze settings on a level prefab. LoadLevel instantiates the prefab for a zone
 * and level and returns its MazeInfo, whose Awake gathers trap and reward settings from its
 * children.
 */
using UnityEngine;
using System.Collections.Generic;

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
	/// Copies only the fields listed here; rewardlist, timelimit, cloud counts and totalchest keep
	/// their own values, and a null source trapsetting leaves this one unchanged.
	/// </summary>
	public void Clone(MazeInfo source)
	{
		icon=source.icon;
		locked=source.locked;
		mazename=source.mazename;
		zone = source.zone;
		
		LoadformString=source.LoadformString;
		
		maze_w=source.maze_w;
		maze_h = source.maze_h;
		maze_point=source.maze_point;
		mode = source.mode;
		mazedata = source.mazedata;
		
		if(source.trapsetting != null)
		{
			trapsetting = new MazeTrapSetting[source.trapsetting.Length];
			// The new array holds the same component references as the source array.
			for(int i=0;i<source.trapsetting.Length;++i)
				trapsetting[i] = source.trapsetting[i];
		}
	}
	
	public static MazeInfo LoadLevel(int zone,int lv)
	{
		GameObject level;
		if(!debug)
		{
			// Levels are numbered 25 per zone starting from 1, so zone 1, lv 3 loads Level29; a
			// missing prefab falls back to Level1.
			Object prefab =Resources.Load("prefabs/Level/"+("Level"+(zone*25+lv+1).ToString()));
			if(prefab!=null)
				level = (GameObject)Object.Instantiate(prefab);
			else
				level = (GameObject)Object.Instantiate(Resources.Load("prefabs/Level/Level1"));
		}
		else
		{
			level = (GameObject)Object.Instantiate(Resources.Load("prefabs/Level/Level1"));
		}
		
		return level.GetComponent<MazeInfo>();
	}
	
	// Use this for initialization
	void Awake()
	{
		trapsetting = GetComponentsInChildren<MazeTrapSetting>();
		MazeRewardSetting[] rewards = GetComponentsInChildren<MazeRewardSetting>();
		MazeRewardGroup group = GetComponentInChildren<MazeRewardGroup>();
		
		for(int i=0;i<rewards.Length;i++)
		{
			rewardlist.Add(rewards[i]);
		}
		
		if(group)
		{
			for (int i=0;i<group.MRS.Length;i++)
			{
				// Each group entry becomes a real MazeRewardSetting on the group object so it fits
				// rewardlist; its monsterchance stays at the default 0.
				MazeRewardSetting reward = group.gameObject.AddComponent<MazeRewardSetting>();
				reward.chestobject = group.MRS[i].chestobject;
				reward.dropweight = group.MRS[i].dropweight;
				reward.itemid = group.MRS[i].itemid;
				reward.max = group.MRS[i].max;
				reward.min = group.MRS[i].min;
				rewardlist.Add(reward);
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
