using UnityEngine;

/// <summary>
/// Singleton holder for the twin-trap drag button and the obstacle being twinned.
/// </summary>
public class TwinUIControl : MonoBehaviour {
	public static TwinUIControl instance;
	public Editor_TwinsObjBn dragbn;
	public MazeObstacle mazeobj;
	// Use this for initialization
	void Awake () {
		instance = this;
	}

	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
