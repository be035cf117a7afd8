/*
 * Maps every obstacle prefab name under the trap, Enemy, misObj and Exit resource folders to its
 * load path, so LoadMazeObstacle can load a prefab by name.
 */
using UnityEngine;
using System.Collections.Generic;

public class MazeObjResMgr : MonoBehaviour {
	
	public static MazeObjResMgr instance;
	
	// Use this for initialization
	void Start () {
	
	}
	
	public Dictionary<string, string> MazeObstaclelist;
	
	public void init()
	{
		instance= this;
		
		MazeObstaclelist = new Dictionary<string, string>();
		GameObject[] prefabs = Resources.LoadAll<GameObject>("prefabs/trap/");
		for(int i=0;i<prefabs.Length;++i)
		{
			// Dictionary.Add throws on a repeated key, so prefab names must be unique across all
			// four folders.
			MazeObstaclelist.Add(prefabs[i].name,"prefabs/trap/"+prefabs[i].name);
		}
		prefabs = Resources.LoadAll<GameObject>("prefabs/Enemy/");
		for(int i=0;i<prefabs.Length;++i)
		{
			MazeObstaclelist.Add(prefabs[i].name,"prefabs/Enemy/"+prefabs[i].name);
		}
		
		prefabs = Resources.LoadAll<GameObject>("prefabs/misObj/");
		for(int i=0;i<prefabs.Length;++i)
		{
			MazeObstaclelist.Add(prefabs[i].name,"prefabs/misObj/"+prefabs[i].name);
		}
		
		prefabs = Resources.LoadAll<GameObject>("prefabs/Exit/");
		for(int i=0;i<prefabs.Length;++i)
		{
			MazeObstaclelist.Add(prefabs[i].name,"prefabs/Exit/"+prefabs[i].name);
		}
		
		
		Resources.UnloadUnusedAssets();
	}
	
	void Awake()
	{
		if(MazeObstaclelist==null)
			init();
	}
	
	/// <summary>
	/// Needs instance to be set by Awake or init first. Returns the component on the prefab asset,
	/// not a spawned copy, with objid set to the name, or null for an unknown name.
	/// </summary>
	public static MazeObstacle LoadMazeObstacle(string name)
	{
		#region load trap
		if(instance.MazeObstaclelist.ContainsKey(name))
		{
			GameObject prefab = (GameObject)Resources.Load(instance.MazeObstaclelist[name]);
			MazeObstacle obstacle = prefab.GetComponent<MazeObstacle>();
			obstacle.objid=name;
			return obstacle;
		}
		#endregion
		
		return null;
	}
}
