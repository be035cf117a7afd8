using UnityEngine;

public class Trap022 : MazeObstacle {
	bool open = false;
	MazeWall openwall;
	// Use this for initialization
	void Start () {
		anim.wrapMode = WrapMode.Once;
		anim.Stop ();
		// Picks one of the cell's existing walls at random to open.
		int walldir = trapgrid.RandomAExsitWall ();
		openwall = trapgrid.GetWall ((WALLDIRECTION)walldir);
	}
	public override void OnHit(Collider c){
		// Opens only once; later hits do nothing.
		if (!open) {
				anim.Play ("OB022_Action");
				open = true;
				openwall.open();
			}
	}
	// Update is called once per frame
	void Update () {
		
	}
}
