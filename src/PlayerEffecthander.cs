using UnityEngine;

public class PlayerEffecthander : MonoBehaviour {
	
	/// <summary>
	/// Advances one effect by dt through BEGIN, RUNNING and FINISH. cooldown is the remaining time
	/// in seconds and counts down only while RUNNING.
	/// </summary>
	public static void DoEffect (Player player, StateEffect effect, float dt)
	{

		if(effect.type==StateEffect.EFFECTTYPE.INVERT)
		{
			if(effect.state==StateEffect.EFFECTSTATE.EFFECT_BEGIN)
			{
				MainGameUiHandler.instance.RemoveCharacterSelector();


				effect.state=StateEffect.EFFECTSTATE.EFFECT_RUNNING;
			
			}else if(effect.state ==StateEffect.EFFECTSTATE.EFFECT_RUNNING)
			{
				effect.cooldown-=dt;
				player.Revertmove();

				if(effect.cooldown<=0)
				{
					effect.state=StateEffect.EFFECTSTATE.EFFECT_FINISH;
					
				}
			}else if (effect.state ==StateEffect.EFFECTSTATE.EFFECT_FINISH)
			{
				
			}
		}else
			
			if(effect.type==StateEffect.EFFECTTYPE.SPEEDUP || effect.type==StateEffect.EFFECTTYPE.SPEEDUP2 ||effect.type==StateEffect.EFFECTTYPE.SPEEDDOWN )
		{
			if(effect.state==StateEffect.EFFECTSTATE.EFFECT_BEGIN)
			{
				// v1 multiplies base speed, so 0.5 halves it and 2 doubles it; the speed goes back
				// to base when the effect ends.
				player.currentspeed=player.speed*effect.v1;
				MainGameUiHandler.instance.RemoveCharacterSelector();

				
				effect.state=StateEffect.EFFECTSTATE.EFFECT_RUNNING;
				if(effect.type==StateEffect.EFFECTTYPE.SPEEDDOWN)
					player.painneye(3);
				else
					player.fireneye();
				
			}else if(effect.state ==StateEffect.EFFECTSTATE.EFFECT_RUNNING)
			{
				effect.cooldown-=dt;
				
				if(effect.cooldown<=0)
				{
					effect.state=StateEffect.EFFECTSTATE.EFFECT_FINISH;
					
					player.currentspeed=player.speed;				
					player.openeye();
				}
			}else if (effect.state ==StateEffect.EFFECTSTATE.EFFECT_FINISH)
			{
				
				player.openeye();
				
			}
			
		}else
			if(effect.type ==StateEffect.EFFECTTYPE.STUN)
		{
			if(effect.state==StateEffect.EFFECTSTATE.EFFECT_BEGIN)
			{
				MainGameUiHandler.instance.RemoveCharacterSelector();

				effect.state=StateEffect.EFFECTSTATE.EFFECT_RUNNING;
				
			}else if(effect.state ==StateEffect.EFFECTSTATE.EFFECT_RUNNING)
			{
				effect.cooldown-=dt;
				// Stun state is set again each frame so other code cannot clear it while the
				// effect runs.
				player.state=Player.PLAYERSTATE.ONSTUN;
				
				if(effect.cooldown<=0)
				{
					effect.state=StateEffect.EFFECTSTATE.EFFECT_FINISH;
					
					player.state=Player.PLAYERSTATE.NORMAL;	
				}
			}else if (effect.state ==StateEffect.EFFECTSTATE.EFFECT_FINISH)
			{
			}
			
			
		}else
			
			
			if(effect.type ==StateEffect.EFFECTTYPE.ICED)
			
		{
			if(effect.state==StateEffect.EFFECTSTATE.EFFECT_BEGIN)
			{
				player.anim.Stop();
				player.Iced();

				MajorAudio.Playsfx(player.gameObject,"SFX/MainGame/freeze_status");
				
				effect.state=StateEffect.EFFECTSTATE.EFFECT_RUNNING;
				
			}else if(effect.state ==StateEffect.EFFECTSTATE.EFFECT_RUNNING)
			{
				effect.cooldown-=dt;
				player.state=Player.PLAYERSTATE.ONSTUN;
				
				if(effect.cooldown<=0)
				{
					effect.state=StateEffect.EFFECTSTATE.EFFECT_FINISH;
					
					player.state=Player.PLAYERSTATE.NORMAL;
					
					// After freezing ends, the player's cloth slot is equipped again, restoring
					// the look changed by Iced.
					EQ_CLOTH cloth=GameData.GetClotSlot( player.playerid);
					player.eqCloth(cloth);
				}
			}else if (effect.state ==StateEffect.EFFECTSTATE.EFFECT_FINISH)
			{
			}
			
			
		}else
			if(effect.type ==StateEffect.EFFECTTYPE.HITCOOLDOWN || effect.type ==StateEffect.EFFECTTYPE.SMALLHITCOOLDOWN)
		{
			if(effect.state==StateEffect.EFFECTSTATE.EFFECT_BEGIN)
			{
				
				MainGameUiHandler.instance.RemoveCharacterSelector();

				effect.state=StateEffect.EFFECTSTATE.EFFECT_RUNNING;
				
			}else if(effect.state ==StateEffect.EFFECTSTATE.EFFECT_RUNNING)
			{
				effect.cooldown-=dt;
				
				// Blinks every 0.2 s: with 0.5 s left, blinkStep is 2, so the skin is hidden; with 0.3
				// s left, blinkStep is 1, so it is shown.
				int blinkStep =(int)(effect.cooldown/0.2f);
				
				if(blinkStep%2==0)
				{
					if(player.skinrend!=null)
					{
						for(int i=0;i<player.skinrend.Length;i++)
						player.skinrend[i].enabled=false;
					}
				}else
				{if(player.skinrend!=null)
					{
						for(int i=0;i<player.skinrend.Length;i++)
							player.skinrend[i].enabled=true;
					}

				}
				
				
				 player.state=Player.PLAYERSTATE.HITCOOLDOWN;
				
				if(effect.cooldown<=0)
				{
					effect.state=StateEffect.EFFECTSTATE.EFFECT_FINISH;
					
					player.state=Player.PLAYERSTATE.NORMAL;
					
					if(player.skinrend!=null)
					{
						for(int i=0;i<player.skinrend.Length;i++)
							player.skinrend[i].enabled=true;
					}
				}
			}else if (effect.state ==StateEffect.EFFECTSTATE.EFFECT_FINISH)
			{
			}
			
			
		} else
			if(effect.type ==StateEffect.EFFECTTYPE.HIDDEN )
		{
			if(effect.state==StateEffect.EFFECTSTATE.EFFECT_BEGIN)
			{
			
				effect.state=StateEffect.EFFECTSTATE.EFFECT_RUNNING;
				MainGameUiHandler.instance.RemoveCharacterSelector();
				
			}else if(effect.state ==StateEffect.EFFECTSTATE.EFFECT_RUNNING)
			{
				effect.cooldown-=dt;
				
				// Fully invisible until the last 3 seconds, then blinking as a warning before it
				// ends.
				if(effect.cooldown>3)
				{	if(player.skinrend!=null)
					{
						for(int i=0;i<player.skinrend.Length;i++)
							player.skinrend[i].enabled=false;
					}
				}else
				{
				
				int blinkStep =(int)(effect.cooldown/0.2f);
				
				if(blinkStep%2==0)
				{
					if(player.skinrend!=null)
					{
						for(int i=0;i<player.skinrend.Length;i++)
							player.skinrend[i].enabled=false;
					}
				}else
				{if(player.skinrend!=null)
					{
						for(int i=0;i<player.skinrend.Length;i++)
							player.skinrend[i].enabled=true;
					}
				}
				
				}
				
				
				if(effect.cooldown<=0)
				{
					effect.state=StateEffect.EFFECTSTATE.EFFECT_FINISH;
					
					player.state=Player.PLAYERSTATE.NORMAL;
					
					// The skin renderers are turned back on without a null check, unlike the steps
					// above.
					for(int i=0;i<player.skinrend.Length;i++)
						player.skinrend[i].enabled=true;
				}
			}else if (effect.state ==StateEffect.EFFECTSTATE.EFFECT_FINISH)
			{
			}
			
			
		}

	}
}
