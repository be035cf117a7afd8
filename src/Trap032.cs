/*
 * While a player stays inside, their speed is set to 1.5 times base and a sweat effect is attached
 * above them. On exit, default speed is restored and the effect is detached.
 */
using UnityEngine;

public class Trap032 : MazeObstacle {
	
	[SerializeField] private GameObject prefabEffectSweat;
	private GameObject goEffectSweat;
	
	void Start () {
		
	}
	
	public override void OnHit(Collider c) {
		
	}
	
	public override void OnStay(Collider c) {
		
		Player p = (Player)c.gameObject.GetComponent ("Player");
		if (p != null) {
			p.currentspeed = p.speed * 1.5f;
			
			// OnStay runs repeatedly, so the null check creates at most one effect per visit.
			if(goEffectSweat == null) {
				goEffectSweat = Instantiate(prefabEffectSweat) as GameObject;
				goEffectSweat.transform.parent = p.transform;
				goEffectSweat.transform.localPosition = new Vector3(0f, 0.45f, 0f);
				goEffectSweat.transform.localEulerAngles = Vector3.zero;
			}
		}
	}
	
	public override void OnExit(Collider c) {
		Player p = (Player)c.gameObject.GetComponent ("Player");
		if (p != null) {
			p.SetDefaultspeed();
			
			if(goEffectSweat != null) {
				// Instead of being destroyed, the effect stops looping, moves 5 units down and
				// loses its parent, and the reference is dropped so the next visit makes a new
				// one.
				goEffectSweat.particleSystem.loop = false;
				goEffectSweat.transform.localPosition = new Vector3(0, -5, 0);
				goEffectSweat.transform.parent = null;
				goEffectSweat = null;
			}
		}
	}
	// Update is called once per frame
	void Update () {
		
	}
}
