/*
 * Each frame, while MazeGenerator.hotkeyactive is true, sends functionName with sendobj (its own
 * GameObject if unset) to target when key1 is pressed, or, if key2 is set, when key2 goes down
 * while key1 is held.
 */
using UnityEngine;

public class Hotkey : MonoBehaviour {
	public GameObject target;
	public string functionName;
	public KeyCode key1;
	public KeyCode key2;
	public GameObject sendobj;

	void Start () {
		if(sendobj == null) sendobj = this.gameObject;
	}

	// Update is called once per frame
	void Update () {
		if(MazeGenerator.hotkeyactive == false) return;
		if(key2 != KeyCode.None){
			if(Input.GetKey(key1) && Input.GetKeyDown(key2)){
				target.SendMessage(functionName, sendobj, SendMessageOptions.DontRequireReceiver);
			}
		}else if(Input.GetKeyDown(key1)){
			target.SendMessage(functionName, sendobj, SendMessageOptions.DontRequireReceiver);
		}

	}
}
