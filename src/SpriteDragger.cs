using UnityEngine;

/// <summary>
/// Points the drag component at this object so dragging moves itself.
/// </summary>
public class SpriteDragger : MonoBehaviour {
	public UIDragObject dui;
	// Use this for initialization
	void Start () {
		Debug.Log("jj");
		dui.target=gameObject.transform;
	}
	
	// Update is called once per frame
	void Update () {
	}
}
