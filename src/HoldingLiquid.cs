/*
 * A trigger puddle that slows the player and removes itself after lifetime seconds (3 by default),
 * counted only while the maze is not paused.
 */
using UnityEngine;

public class HoldingLiquid : MonoBehaviour {	
	public float lifetime = 3;
	
	void OnTriggerEnter(Collider c)
	{
		if (c.tag == "Player") 
		{		
			Player pc = c.GetComponent<Player>();
				
			// Skips when HasEffect returns true for these three speed effect types.
			if (!pc.HasEffect (StateEffect.EFFECTTYPE.SPEEDDOWN, StateEffect.EFFECTTYPE.SPEEDUP, StateEffect.EFFECTTYPE.SPEEDUP2))
			{
				pc.AddStateEffect (PlayerControl.instance.GetStateEffect (StateEffect.EFFECTTYPE.SPEEDDOWN));
			}
		}
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

		if (!MazeGenerator.instance.isPause()) {
			lifetime -= Time.deltaTime;
		
			if (lifetime < 0) {
				DestroyObject(this.gameObject);
			}
		}


	}
}
