/*
 * Reward entries for a maze: MazeRewardGroup lists entries inline, and MazeInfo.Awake turns them
 * into MazeRewardSetting components; the inline form has no monsterchance.
 */
using UnityEngine;

[System.Serializable]
public class MazeRawardGroup_e
{
	public GameObject chestobject;
	
	public int dropweight = 100;
	public Constant.ITEMID itemid;
	public int max = 1;
	public int min = 1;
}

public class MazeRewardGroup : MonoBehaviour {
	public MazeRawardGroup_e[] MRS;
}

public class MazeRewardSetting : MonoBehaviour {
	
	public GameObject chestobject;
	public int monsterchance=0;
	public int dropweight = 100;
	
	public Constant.ITEMID itemid;
	
	public int max = 1;
	public int min = 1;
	
}
