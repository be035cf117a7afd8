/*
 * Collectible star: the first trigger contact by a Player-tagged collider adds one to the star
 * count, updates the minimap, plays a sound, hides the star and deletes it two seconds later.
 */
using UnityEngine;

public class Starobj : MazeObstacle {
	public GameObject star;
	/// <summary>
	/// Cleared on pickup, so repeated trigger entries during the two-second delay are ignored.
	/// </summary>
	bool alive = true;
	void OnTriggerEnter( Collider c) {
		if( alive && c.tag=="Player") {
			Ingame.MainGameManager.instance.star +=1;
			MinMapControl.instance.SetStar(Ingame.MainGameManager.instance.star);
			MajorAudio.Playsfx(gameObject,"SFX/MainGame/PickupStar");
			alive = false;
			star.gameObject.SetActive(false);
			StartCoroutine(DelayDelete(2f));
		}
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
