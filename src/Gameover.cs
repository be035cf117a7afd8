using UnityEngine;
using Popup;

public class Gameover : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	/// <summary>
	/// A click on this button loads the scene at build index 1.
	/// </summary>
	void OnGUI(){
		if(GUI.Button(new Rect(10,10,500,300),"GameOver")){
			Application.LoadLevel(1);
		}
	}
}
