/*
 * Slows any player standing in the cloud unless already slowed; setting the static stop flag ends
 * both the particles and the slowing for every cloud2.
 */
using UnityEngine;

public class cloud2 : MonoBehaviour {

	public static bool stop = false;
	void Update () {
		if (stop && particleSystem.isPlaying)
		{
			particleSystem.Stop();
		}	
	}
	
	void OnTriggerStay(Collider c)
	{
		if (c.tag == "Player" && !stop) 
		{		
			Player player = c.GetComponent<Player>();
			
			if (!player.HasEffect (StateEffect.EFFECTTYPE.SPEEDDOWN))
			{
				player.AddStateEffect (PlayerControl.instance.GetStateEffect (StateEffect.EFFECTTYPE.SPEEDDOWN));
			}
		}
		
	}
}
