/*
 * Controls a player character with a rush skill. UseSkillCallback starts the rush, and UpdateObj
 * advances it, steps through the two-part impact animation after a wall hit, or handles death.
 * OnTriggerStay reacts to walls and enemies during the rush. The cooldown is a static field shared
 * by every instance of this class; while it runs, the skill is blocked and the skill button's
 * alpha tracks its progress.
 */
using UnityEngine;

public class Player008A : Player {

	public float rushspeed = 3;
	public float rushtime = 3;
	
	
	static float cooldowncount = 0;
	// A rush may start only from NORMAL or HITCOOLDOWN, and runs along the facing angle.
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

		// Radians of the facing angle minus 90 degrees. Angle 90 gives direction (1, 0), along +x,
		// and angle 0 gives (0, 1), along +z.
		float ang = (angle-90)*Mathf.PI/180;
		rushx = Mathf.Cos(ang);
		rushy = -Mathf.Sin(ang);

		// The rush lasts rushtime once Rush_Decrease_In has finished.
		timer = rushtime;
	}
	
	float rushx,rushy;
	float substate;
	/// <summary>
	/// Returns 5 seconds for level 1 or below, and 4, 3 and 2 for levels 2, 3 and 4. Any level
	/// above 4 returns 5.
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
		
		// After IMPACT is set, the enemy branch below no longer matches in this call.
		if(state == PLAYERSTATE.RUSHING && c.tag == "Wall")
		{
			PlayerControl.instance.mainplayer.PlayAnimation("Impact_In");
			state = PLAYERSTATE.IMPACT;
			substate = 0;
		}
		
		if(state == PLAYERSTATE.RUSHING  && c.tag == "Enemy")
		{
			NPC npc = c.gameObject.GetComponent<NPC>();
			// Already stunned NPCs are skipped, so staying in contact does not stun again or send
			// the mission target every frame.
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
			// Alpha goes from 0.25 at full cooldown to 1 when it is done. At level 2 with 2 s
			// left, it is 0.25 + 0.5 * 0.75 = 0.625.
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
			// Substate 0 waits for Impact_In to end and then plays Impact_Out. Substate 1 waits
			// for that to end, then returns to NORMAL and starts the cooldown.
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
					// Clearing the rotation lets the local Translate move along world x and z; the
					// facing angle is restored right after.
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
