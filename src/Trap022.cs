using UnityEngine;

public class Trap022 : MazeObstacle {
	bool open = false;
	MazeWall mfrist;
	// Use this for initialization
	void Start () {
		anim.wrapMode = WrapMode.Once;
		anim.Stop ();
		// Picks one of the cell's existing walls at random to open.
		int randir = trapgrid.RandomAExsitWall ();
		mfrist = trapgrid.GetWall ((WALLDIRECTION)randir);
	}
	public override void OnHit(Collider c){
		// Opens only once; later hits do nothing.
		if (!open) {
				anim.Play ("OB022_Action");
				open = true;
				mfrist.open();
			}
	}
	// Update is called once per frame
	void Update () {
		
	}
}
