/*
 * Runs a player character whose skill is a timed straight-line rush. UseSkillCallback arms the
 * rush, and UpdateObj moves the character each frame. OnTriggerStay turns wall contact into an
 * impact sequence and stuns any enemy the rush touches. Both ways of ending the rush start a
 * cooldown kept in a static field, so every instance of this class shares it, and that countdown
 * also sets the skill button's alpha.
 */
using UnityEngine;

public class Player005A : Player {

	public float rushspeed = 3;
	public float rushtime = 3;

	
	static float cooldowncount = 0;
	void UseSkillCallback()
	{
		if(cooldowncount>0)
			return;
		if(!alive)
			return;
		if(state != PLAYERSTATE.NORMAL && state != PLAYERSTATE.HITCOOLDOWN)
			return;
		state = PLAYERSTATE.RUSHING;
		PlayerControl.instance.mainplayer.PlayAnimation("Rush_Decrease_In");

		// Converts the facing angle to radians, offset by 90 degrees. Angle 90 gives the direction
		// (1, 0), along +x, and angle 0 gives (0, 1), along +z.
		float ang = (angle-90)*Mathf.PI/180;
		PlayerControl.instance.mainplayer.gameObject.transform.rotation = Quaternion.Euler( new Vector3 (0, 0, 0));

		rushx = Mathf.Cos(ang);
		rushy = -Mathf.Sin(ang);
		
		timer = rushtime; 
	}
	
	
	
	float rushx,rushy;
	float substate;
	/// <summary>
	/// Cooldown seconds: level 1 or below gives 5, levels 2 to 4 give 4, 3 and 2, and any higher
	/// level gives 5.
	/// </summary>
	float getcooldown()
	{
		if(level<=1)
			return 5;
		if(level<=2)
			return 4;
		if(level<=3)
			return 3;
		if(level<=4)
			return 2;
		return 5;
	}

	
	
	
	
	void OnTriggerStay(Collider c)
	{
		if(!alive)
			return;
		
		// Once IMPACT is set here, the enemy check below cannot also fire in the same call.
		if(state == PLAYERSTATE.RUSHING && c.tag == "Wall")
		{
			PlayerControl.instance.mainplayer.PlayAnimation("Impact_In");
			state = PLAYERSTATE.IMPACT;
			substate = 0;
		}

		if(state == PLAYERSTATE.RUSHING  && c.tag == "Enemy")
		{
			NPC npc = c.gameObject.GetComponent<NPC>();
			// Skipping NPCs that are already stunned keeps a contact lasting several frames from
			// stunning the NPC and reporting the mission target again on each frame.
			if(npc.acon != NPC.AICondition.STUN)
			{
				npc.stun(6f);
				MissionControl.instance.SendMissionTargetAdd(MISSION_TARGET.USESKILL,MT_SUBTARGET.MTS_SKILLC5, 
				                                             MissionControl.GetMonsterSub(npc.npcid));			
			}
		}			
	}
	
	public override void UpdateObj(float dt)
	{
		if(cooldowncount>0)
		{
			cooldowncount-= dt;
			if(cooldowncount<0)
				cooldowncount = 0;
			// Alpha rises from 0.25 at full cooldown to 1 at zero. At level 2 with 2 s left, it is
			// 0.25 + 0.5 * 0.75 = 0.625.
			PlayerControl.instance.playerSkillbn.SetAlpha(0.25f+ (1-cooldowncount/getcooldown())*0.75f);
		}
		if(!alive)
		{
			timer-=dt;
			if(timer<=0 && state != PLAYERSTATE.GAMEOVER)
			{	
				if(Ingame.MainGameManager.instance.statusCurr == Ingame.GameManager.Status.Playing)
				{
					Ingame.MainGameManager.instance.statusNext = Ingame.GameManager.Status.Lose;
					Ingame.MainGameManager.instance.statusCurr = Ingame.GameManager.Status.End;
				}
				state = PLAYERSTATE.GAMEOVER;
			}
			return;
		}

		
		if(state == PLAYERSTATE.IMPACT)
		{
			if(substate == 0 && ! PlayerControl.instance.mainplayer.anim.isPlaying)
			{
				PlayerControl.instance.mainplayer.PlayAnimation("Impact_Out");
				substate = 1;
			}
			if(substate == 1 && ! PlayerControl.instance.mainplayer.anim.isPlaying)
			{
				state = PLAYERSTATE.NORMAL;
				cooldowncount = getcooldown();
			}
			return;
		}
		if(state == PLAYERSTATE.RUSHING )
		{
			if(! PlayerControl.instance.mainplayer.anim.IsPlaying("Rush_Decrease_In"))
			{
				timer-=dt;
				if(timer<0)
				{
					PlayerControl.instance.mainplayer.PlayAnimation("Idle1");					
					state = PLAYERSTATE.NORMAL;
					cooldowncount = getcooldown();
				}
				else
				{
					PlayerControl.instance.mainplayer.PlayAnimation("Rush");
					float step = rushspeed*dt;
					// Rotation is cleared so that the local-space Translate moves along world x
					// and z, and then the facing angle is restored.
					PlayerControl.instance.mainplayer.gameObject.transform.rotation = Quaternion.Euler( new Vector3 (0, 0, 0));
					PlayerControl.instance.mainplayer.gameObject.transform.Translate(rushx*step,0,rushy*step);
					PlayerControl.instance.mainplayer.gameObject.transform.rotation = Quaternion.Euler( new Vector3 (0, angle, 0));
					PlayerControl.instance.iconpack.transform.position = PlayerControl.instance.mainplayer.gameObject.transform.position + new Vector3(0,0.7f,0);
				}
			}
			return;
		}


		UpdateObj2(dt);
		if(!PlayerControl.instance.playerSkillbn.gameObject.active)
		{
			PlayerControl.instance.playerSkillbn.gameObject.SetActive(true);
			PlayerControl.instance.playerSkillbn.SetCallBacK(this.gameObject, playerid);
		}
	}
}
