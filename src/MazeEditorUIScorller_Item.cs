using UnityEngine;
/// <summary>
/// Open hides the chest button and Close shows it again.
/// </summary>
public class MazeEditorUIScorller_Item : MonoBehaviour {

	public static MazeEditorUIScorller_Item instance;
	public GameObject itemScorllview;
	public GameObject scrollroot;
	public GameObject chestbn;

	public void Open(){
		chestbn.SetActive(false);
	}
	
	public void Close(){
		chestbn.SetActive(true);
	}
	// Use this for initialization
	void Awake () {
	
	}
	void Start () {
		// The instance is assigned in Start, so another script's Awake sees it as null.
		instance = this;
	}
	
	// Update is called once per frame
	void Update () {
	}

}
