/*
 * Relays trigger and collision events from child colliders. CoinCollider forwards matching
 * triggers as OnHit to an owner object, and FloorCollider carries the player along by parenting it
 * to the floor.
 */
using UnityEngine;

public class CoinCollider : MonoBehaviour {
	public GameObject p;

	public string checktype = "Player";
	
	void Awake(){
		if(p==null)
		{
			// The default owner is the grandparent, so the collider must sit two levels below it.
			p = gameObject.transform.parent.parent.gameObject;
		}
	}

	void OnTriggerEnter(Collider c)
	{
		// An empty checktype accepts any collider.
		if(checktype==string.Empty || c.tag==checktype)
		{

			p.SendMessage("OnHit",c);
		}
	}

	void Update()
	{
		
	}
}

public class FloorCollider : MonoBehaviour {
	

	public string checktype = "Player";
	
	void Awake(){
	}
	
	void OnCollisionEnter(Collision c)
	{
		if(c.gameObject.tag == checktype && c.gameObject.transform.parent!=gameObject.transform)
		{			
			c.gameObject.transform.parent = gameObject.transform;
			Player player = c.gameObject.GetComponent<Player>();
			player.StopScratch();
		}
	}
	
	void OnCollisionExit(Collision c)
	{
		
		if(c.gameObject.tag == checktype && c.gameObject.transform.parent==gameObject.transform)
		{			
			// Clears the parent only while it is this floor, not once the player is on another.
			c.gameObject.transform.parent = null;
		}
	}
	
	void Update()
	{
		
	}
}
