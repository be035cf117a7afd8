/*
 * A Unity component whose Start and Update hooks are both empty.
 */
using UnityEngine;

public class Trap041:MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}
}
