using UnityEngine;

/// <summary>
/// Holds only a label reference; it has no behaviour of its own.
/// </summary>
public class PointShower : MonoBehaviour {
	public UILabel ui;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
