/*
 * Inverts a player standing in the cloud unless already inverted; the static stop flag ends
 * particles and effect for all cloud4 objects.
 */
using UnityEngine;

public class cloud4 : MonoBehaviour {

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
			
			// The EQ_EFFECT_27 check is made on the main player, not on the Player that entered.
			if (PlayerControl.instance.mainplayer.hasEqEffect(EQ_EFFECT.EQ_EFFECT_27,false))
			{
				
				return;
			}
			
			if (!player.HasEffect (StateEffect.EFFECTTYPE.INVERT))
			{
				player.AddStateEffect (PlayerControl.instance.GetStateEffect (StateEffect.EFFECTTYPE.INVERT));
			}
		}
	}


}
