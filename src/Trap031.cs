using UnityEngine;

public class Trap031 : MazeObstacle {
	// Use this for initialization


	void Start () {
	
	}

	public override void OnHit(Collider c) {

	}

	/// <summary>
	/// Speed is set to half of base on every stay callback and restored to default on exit.
	/// </summary>
	public override void OnStay(Collider c) {
		
		Player p = (Player)c.gameObject.GetComponent ("Player");
		if (p != null) {
			p.currentspeed = p.speed * 0.5f;
		}
	}
	
	public override void OnExit(Collider c) {
		Player p = (Player)c.gameObject.GetComponent ("Player");
		if (p != null) {
			p.SetDefaultspeed();
		}
	}
	// Update is called once per frame
	void Update () {
	
	}
}
