/*
 * Passes trigger events from a child collider to an owner object, by default its grandparent, as
 * OnHit, OnStay and OnExit messages; only entries are filtered by tag, and an empty checktype
 * accepts any collider.
 */
using UnityEngine;

public class TrapCollider:MonoBehaviour {

	public GameObject p;
	public string checktype="Player";
	void Awake() {
		if( p==null) {
			p = gameObject.transform.parent.parent.gameObject;
		}
	}

	void OnTriggerEnter(Collider c) {
		if( checktype=="" || c.tag==checktype) {
			p.SendMessage("OnHit",c);
		}
	}

	void OnTriggerStay(Collider c) {
		p.SendMessage("OnStay",c);
	}
	
	void OnTriggerExit(Collider c) {
		p.SendMessage("OnExit",c);	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
