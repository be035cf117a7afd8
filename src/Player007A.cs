/*
 * Gives a player character a timed rush skill. UseSkillCallback sets the RUSHING state, the
 * direction and the timer. UpdateObj moves the character once the wind-up animation ends, and
 * OnTriggerStay ends the rush on a wall or stuns enemies it passes. A static cooldown shared by
 * all instances of this class blocks reuse after either ending and fades the skill button back in.
 */
using UnityEngine;

public class Player007A : Player {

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
		
		// The angle is shifted by 90 degrees and turned into radians. Angle 90 yields (1, 0),
		// moving along +x, and angle 0 yields (0, 1), moving along +z.
		float ang = (angle-90)*Mathf.PI/180;
		
		rushx = Mathf.Cos(ang);
		rushy = -Mathf.Sin(ang);
	
		
		timer = rushtime; 
	}
	
	
	
	float rushx,rushy;
	float substate;
	/// <summary>
	/// Level 1 or below maps to 5 seconds, levels 2, 3 and 4 map to 4, 3 and 2, and anything above
	/// maps to 5.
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
		
		// Switching to IMPACT here also prevents the enemy branch from running in this same call.
		if(state == PLAYERSTATE.RUSHING && c.tag == "Wall")
		{
			PlayerControl.instance.mainplayer.PlayAnimation("Impact_In");
			state = PLAYERSTATE.IMPACT;
			substate = 0;
		}
		
		if(state == PLAYERSTATE.RUSHING  && c.tag == "Enemy")
		{
			NPC npc = c.gameObject.GetComponent<NPC>();
			// Only NPCs that are not yet stunned are hit, so a long overlap gives one stun and one
			// mission report rather than one per frame.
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
			// The button alpha goes from 0.25 to 1 as the cooldown drains. At level 2 with 2 s
			// left, it is 0.25 + 0.5 * 0.75 = 0.625.
			PlayerControl.instance.playerSkillbn.SetAlpha(0.25f+ (1-cooldowncount/getcooldown())*0.75f);
		}
		if(!alive)
		{
			timer-=dt;
			// The GAMEOVER check makes this run once, and Lose/End is written only if the game is
			// still Playing.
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
				// The rush timer runs only after the Rush_Decrease_In wind-up ends. It stops on
				// the first frame timer drops below zero.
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
					// Rotation is zeroed so the local Translate follows world axes, and then it is
					// set back to the facing angle.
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
