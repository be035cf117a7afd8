using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Maps prefab names to Resources paths for traps, enemies, misc objects and exits.
/// </summary>
public class MazeObjResMgr : MonoBehaviour {
	
	public static MazeObjResMgr instance;
	
	// Use this for initialization
	void Start () {
	
	}
	
	public Dictionary<string, string> MazeObstaclelist;
	
	/// <summary>
	/// Sets the static instance before filling the map, so LoadMazeObstacle can run once init has
	/// finished.
	/// </summary>
	public void init()
	{
		instance= this;
		
		MazeObstaclelist = new Dictionary<string, string>();
		GameObject[] g = Resources.LoadAll<GameObject>("prefabs/trap/");
		for(int i=0;i<g.Length;++i)
		{
			// Dictionary.Add throws on a duplicate name, including the same name in two different
			// folders.
			MazeObstaclelist.Add(g[i].name,"prefabs/trap/"+g[i].name);
		}
		g = Resources.LoadAll<GameObject>("prefabs/Enemy/");
		for(int i=0;i<g.Length;++i)
		{
			MazeObstaclelist.Add(g[i].name,"prefabs/Enemy/"+g[i].name);
		}
		
		g = Resources.LoadAll<GameObject>("prefabs/misObj/");
		for(int i=0;i<g.Length;++i)
		{
			MazeObstaclelist.Add(g[i].name,"prefabs/misObj/"+g[i].name);
		}
		
		g = Resources.LoadAll<GameObject>("prefabs/Exit/");
		for(int i=0;i<g.Length;++i)
		{
			MazeObstaclelist.Add(g[i].name,"prefabs/Exit/"+g[i].name);
		}
		
		
		// Only the name-to-path map is kept. Prefabs are reloaded by path when requested.
		Resources.UnloadUnusedAssets();
	}
	
	void Awake()
	{
		if(MazeObstaclelist==null)
			init();
	}
	
	/// <summary>
	/// Returns the MazeObstacle on the loaded prefab, not on a spawned copy, and writes objid onto
	/// it. An unknown name returns null.
	/// </summary>
	public static MazeObstacle LoadMazeObstacle(string name)
	{
		#region load trap
		if(instance.MazeObstaclelist.ContainsKey(name))
		{
			GameObject go = (GameObject)Resources.Load(instance.MazeObstaclelist[name]);
			MazeObstacle m = go.GetComponent<MazeObstacle>();
			m.objid=name;
			return m;
		}
		#endregion
		
		return null;
	}
}
