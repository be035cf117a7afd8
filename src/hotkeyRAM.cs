/*
 * Sends functionName to target, passing sendobj (this object by default), when its hotkey is
 * pressed, unless hotkeys are off or the backpack page is in its tutorial.
 */
using UnityEngine;
using BackpackModule;
public class hotkeyRAM : MonoBehaviour {
	
	
	

	public GameObject target;
	public string functionName;
	
	public 	KeyCode key1;
	public  KeyCode key2;
	
	public BackpackPage bp;

	public GameObject sendobj; 
	
	
	// Use this for initialization
	void Start () {
		if(sendobj==null)
		{
			sendobj = gameObject;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(MazeGenerator.hotkeyactive==false)return;
		
		// When key2 is set, key1 must be held while key2 is pressed.
		if(bp.isTutorial==false)
		if(key2!=KeyCode.None)
		{
			if(Input.GetKey(key1) && Input.GetKeyDown(key2))
			{
				target.SendMessage(functionName, sendobj, SendMessageOptions.DontRequireReceiver);
			}
		}
		else
		{	
			if(Input.GetKeyDown(key1))
			{
				target.SendMessage(functionName, sendobj, SendMessageOptions.DontRequireReceiver);
			}
		}
		
	}
}
