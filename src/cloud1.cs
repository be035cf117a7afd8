/*
 * Stops this particle effect once the shared static stop flag is set.
 */
using UnityEngine;

public class cloud1 : MonoBehaviour {

	public static bool stop = false;
	void Update () {
		if (stop && particleSystem.isPlaying)
		{
			particleSystem.Stop();
		}
	}
}
