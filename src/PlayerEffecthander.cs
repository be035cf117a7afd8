/*
 * Advances one StateEffect on a Player by one call. Each handled type moves from EFFECT_BEGIN to
 * EFFECT_RUNNING, counts its cooldown down by dt, and switches to EFFECT_FINISH when the cooldown
 * reaches zero or below. Types without a branch, such as DEFENCE or ALLOWTIP, change nothing.
 */
using UnityEngine;

public class PlayerEffecthander : MonoBehaviour {
	
	/// <summary>
	/// The BEGIN call does not subtract dt, so the countdown starts on the following call.
	/// </summary>
	public static void DoEffect (Player p_, StateEffect ef_, float dt)
	{

		if(ef_.type==StateEffect.EFFECTTYPE.INVERT)
		{
			if(ef_.state==StateEffect.EFFECTSTATE.EFFECT_BEGIN)
			{
				MainGameUiHandler.instance.RemoveCharacterSelector();


				ef_.state=StateEffect.EFFECTSTATE.EFFECT_RUNNING;
			
			}else if(ef_.state ==StateEffect.EFFECTSTATE.EFFECT_RUNNING)
			{
				ef_.cooldown-=dt;
				// Revertmove is called on every running call until the effect finishes.
				p_.Revertmove();

				if(ef_.cooldown<=0)
				{
					ef_.state=StateEffect.EFFECTSTATE.EFFECT_FINISH;
					
				}
			}else if (ef_.state ==StateEffect.EFFECTSTATE.EFFECT_FINISH)
			{
				
			}
		}else
			
			if(ef_.type==StateEffect.EFFECTTYPE.SPEEDUP || ef_.type==StateEffect.EFFECTTYPE.SPEEDUP2 ||ef_.type==StateEffect.EFFECTTYPE.SPEEDDOWN )
		{
			if(ef_.state==StateEffect.EFFECTSTATE.EFFECT_BEGIN)
			{
				// v1 scales the base speed. For example, speed 4 with v1 1.5 gives 6. On finish
				// the speed goes back to the base speed, not to any earlier value.
				p_.currentspeed=p_.speed*ef_.v1;
				MainGameUiHandler.instance.RemoveCharacterSelector();

				
				ef_.state=StateEffect.EFFECTSTATE.EFFECT_RUNNING;
				if(ef_.type==StateEffect.EFFECTTYPE.SPEEDDOWN)
					p_.painneye(3);
				else
					p_.fireneye();
				
			}else if(ef_.state ==StateEffect.EFFECTSTATE.EFFECT_RUNNING)
			{
				ef_.cooldown-=dt;
				
				if(ef_.cooldown<=0)
				{
					ef_.state=StateEffect.EFFECTSTATE.EFFECT_FINISH;
					
					p_.currentspeed=p_.speed;				
					p_.openeye();
				}
			}else if (ef_.state ==StateEffect.EFFECTSTATE.EFFECT_FINISH)
			{
				
				// After finishing, the speed types keep calling openeye on every call.
				p_.openeye();
				
			}
			
		}else
			if(ef_.type ==StateEffect.EFFECTTYPE.STUN)
		{
			if(ef_.state==StateEffect.EFFECTSTATE.EFFECT_BEGIN)
			{
				MainGameUiHandler.instance.RemoveCharacterSelector();

				ef_.state=StateEffect.EFFECTSTATE.EFFECT_RUNNING;
				
			}else if(ef_.state ==StateEffect.EFFECTSTATE.EFFECT_RUNNING)
			{
				ef_.cooldown-=dt;
				// The state is forced on every running call, so the player stays stunned even if
				// other code changes the state.
				p_.state=Player.PLAYERSTATE.ONSTUN;
				
				if(ef_.cooldown<=0)
				{
					ef_.state=StateEffect.EFFECTSTATE.EFFECT_FINISH;
					
					p_.state=Player.PLAYERSTATE.NORMAL;	
				}
			}else if (ef_.state ==StateEffect.EFFECTSTATE.EFFECT_FINISH)
			{
			}
			
			
		}else
			
			
			if(ef_.type ==StateEffect.EFFECTTYPE.ICED)
			
		{
			if(ef_.state==StateEffect.EFFECTSTATE.EFFECT_BEGIN)
			{
				p_.anim.Stop();
				p_.Iced();

				MajorAudio.Playsfx(p_.gameObject,"SFX/MainGame/freeze_status");
				
				ef_.state=StateEffect.EFFECTSTATE.EFFECT_RUNNING;
				
			}else if(ef_.state ==StateEffect.EFFECTSTATE.EFFECT_RUNNING)
			{
				ef_.cooldown-=dt;
				p_.state=Player.PLAYERSTATE.ONSTUN;
				
				if(ef_.cooldown<=0)
				{
					ef_.state=StateEffect.EFFECTSTATE.EFFECT_FINISH;
					
					p_.state=Player.PLAYERSTATE.NORMAL;
					
					// When the freeze ends, the player's cloth slot is read from GameData and
					// equipped again.
					EQ_CLOTH cloth=GameData.GetClotSlot( p_.playerid);
					p_.eqCloth(cloth);
				}
			}else if (ef_.state ==StateEffect.EFFECTSTATE.EFFECT_FINISH)
			{
			}
			
			
		}else
			if(ef_.type ==StateEffect.EFFECTTYPE.HITCOOLDOWN || ef_.type ==StateEffect.EFFECTTYPE.SMALLHITCOOLDOWN)
		{
			if(ef_.state==StateEffect.EFFECTSTATE.EFFECT_BEGIN)
			{
				
				MainGameUiHandler.instance.RemoveCharacterSelector();

				ef_.state=StateEffect.EFFECTSTATE.EFFECT_RUNNING;
				
			}else if(ef_.state ==StateEffect.EFFECTSTATE.EFFECT_RUNNING)
			{
				ef_.cooldown-=dt;
				
				// Blinks every 0.2 s: with 0.5 s left, blinkStep is 2, so the skin is hidden; with 0.3
				// s left, blinkStep is 1, so it is shown.
				int blinkStep =(int)(ef_.cooldown/0.2f);
				
				if(blinkStep%2==0)
				{
					if(p_.skinrend!=null)
					{
						for(int i=0;i<p_.skinrend.Length;i++)
						p_.skinrend[i].enabled=false;
					}
				}else
				{if(p_.skinrend!=null)
					{
						for(int i=0;i<p_.skinrend.Length;i++)
							p_.skinrend[i].enabled=true;
					}

				}
				
				
				 // The state is rewritten on every running call, just as for STUN.
				 p_.state=Player.PLAYERSTATE.HITCOOLDOWN;
				
				if(ef_.cooldown<=0)
				{
					ef_.state=StateEffect.EFFECTSTATE.EFFECT_FINISH;
					
					p_.state=Player.PLAYERSTATE.NORMAL;
					
					if(p_.skinrend!=null)
					{
						for(int i=0;i<p_.skinrend.Length;i++)
							p_.skinrend[i].enabled=true;
					}
				}
			}else if (ef_.state ==StateEffect.EFFECTSTATE.EFFECT_FINISH)
			{
			}
			
			
		} else
			if(ef_.type ==StateEffect.EFFECTTYPE.HIDDEN )
		{
			if(ef_.state==StateEffect.EFFECTSTATE.EFFECT_BEGIN)
			{
			
				ef_.state=StateEffect.EFFECTSTATE.EFFECT_RUNNING;
				MainGameUiHandler.instance.RemoveCharacterSelector();
				
			}else if(ef_.state ==StateEffect.EFFECTSTATE.EFFECT_RUNNING)
			{
				ef_.cooldown-=dt;
				
				// The player is fully hidden while more than 3 seconds remain. It then blinks
				// every 0.2 seconds, the same way as a hit cooldown.
				if(ef_.cooldown>3)
				{	if(p_.skinrend!=null)
					{
						for(int i=0;i<p_.skinrend.Length;i++)
							p_.skinrend[i].enabled=false;
					}
				}else
				{
				
				int blinkStep =(int)(ef_.cooldown/0.2f);
				
				if(blinkStep%2==0)
				{
					if(p_.skinrend!=null)
					{
						for(int i=0;i<p_.skinrend.Length;i++)
							p_.skinrend[i].enabled=false;
					}
				}else
				{if(p_.skinrend!=null)
					{
						for(int i=0;i<p_.skinrend.Length;i++)
							p_.skinrend[i].enabled=true;
					}
				}
				
				}
				
				
				if(ef_.cooldown<=0)
				{
					ef_.state=StateEffect.EFFECTSTATE.EFFECT_FINISH;
					
					p_.state=Player.PLAYERSTATE.NORMAL;
					
					// When the effect ends, every skin renderer is turned back on.
					for(int i=0;i<p_.skinrend.Length;i++)
						p_.skinrend[i].enabled=true;
				}
			}else if (ef_.state ==StateEffect.EFFECTSTATE.EFFECT_FINISH)
			{
			}
			
			
		}

	}
}
