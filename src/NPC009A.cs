/*
 * Controls a wandering enemy that leaves lava puddles: every liquidtime seconds it spawns a copy
 * of AEeffect at its position, whatever its state. In IDLE it picks a random open neighbouring
 * grid cell as its target and switches to PARTOL, which walks there at speed and then returns to
 * IDLE. The pause, trap, kill and stun overrides keep the particle emitter in step with the NPC's
 * condition.
 */
using UnityEngine;

public class NPC009A : NPC {

	public LavaLiquid AEeffect;

	public ParticleSystem peitter;
	public Vector3 tgrpos;
	public DeadZone dz;
	public float t;
	public float speed =1;
	public float Attackspeed = 2;
	public float signlength =4.5f;
    public float liquidtime = 1;

	public override void Pasue(bool yesno)
	{

		if(anim != null)
		{
			foreach(AnimationState state in anim)
			{
				if(yesno)
				{
					state.speed = 0f;
				}
				else{
					state.speed = 1f;
				}
			}

		}
		
		if(yesno)
		{
			
			peitter.Pause();
		}
		else {
			peitter.Play();
		}
	}

	public override void Trap ()
	{
		acon = AICondition.TRAP;
		peitter.Stop();
	}

	public override void UnTrap ()
	{
		acon = AICondition.Normal;
		peitter.Play();
		state = AIState.IDLE;
	}


	public override void Kill(float time_)
	{
		stuntime = time_;
		acon = AICondition.DIE;
		diestagger = 0.5f;
		peitter.Stop();	
	}

	
	public override void stun(float time_)
	{
		stuntime = time_;
		acon = AICondition.STUN;
		anim.Play(namepuffix+"Dizzy_In");
		peitter.Stop();	
    }

	public override void UpdateObj(float dt)
	{

		// When the shared handler reports that it consumed the frame, neither puddles nor movement
		// advance.
		if (updateCommonAction (dt))
						return;

        t -= dt;
        // The timer reloads to liquidtime after each spawn, so with liquidtime 1 a puddle appears
        // roughly once per second.
        if(t<0)
        {
            GameObject puddle = (GameObject)GameObject.Instantiate(AEeffect.gameObject);
            puddle.transform.position = this.transform.position;
            t = liquidtime;
        }

        if(state == AIState.IDLE)
		{
			peitter.Play();
		
			MazeGrid currentGrid = GetCurrentGrid();
			Player player = PlayerControl.instance.mainplayer.GetComponent<Player> ();
			MazeGrid playerGrid = player.GetCurrentGrid();
			if(currentGrid == null || playerGrid == null)
			{
				return;
			}
			int dir = RandomAExsitPath(currentGrid);
			
			MazeGrid nextGrid = currentGrid.GetNeighbourGrid((WALLDIRECTION)dir);


			// With no open neighbour, the NPC first relocates via RandomPosition, up to five times
			// in total; after that it picks a random point within 30% of grid_size of its current
			// cell's centre in x and z.
			if(nextGrid == null)
			{

				if(randomjumpcount < 5)
				{
					randomjumpcount++;
					RandomPosition();
					return;
				}
				nextGrid = GetCurrentGrid();
				tgrpos =nextGrid.gameObject.transform.position;
				tgrpos.y = gameObject.transform.position.y;
				float bound = MazeGenerator.grid_size*0.3f;
				tgrpos += new Vector3(Random.Range(-bound,bound),0,Random.Range(-bound,bound));
				

			}
			else
			{	
				tgrpos = nextGrid.gameObject.transform.position;
				tgrpos.y = gameObject.transform.position.y;
				

			}
			
			lastdir  = dir;
			state = AIState.PARTOL;
			peitter.Play();
			anim.Play(namepuffix+"Walk");
		}
		if(state == AIState.PARTOL)
		{
			Vector3 currentpos = gameObject.transform.position;
			Vector3 dir = tgrpos - currentpos;
			float length = dir.magnitude;
			float movlen = speed*dt; 
			if(length >= movlen)
			{
				gameObject.transform.position = new Vector3((currentpos.x*(length-movlen)+tgrpos.x*movlen)/length,
				                                            currentpos.y,
				                                            (currentpos.z*(length-movlen)+tgrpos.z*movlen)/length);


				float dirx = dir.x;
				float dirz = -dir.z;
				float rad = Mathf.Atan2(dirz,dirx);
				float newangle = rad*180f/Mathf.PI+90;
				gameObject.transform.rotation = Quaternion.Euler(new Vector3(0,newangle,0));
				// Resets the icon's world rotation after the body turns, so the icon keeps the
				// same orientation whatever the heading.
				icon.transform.eulerAngles = new Vector3(90,0,0);
			}
			else
			{
				gameObject.transform.position = tgrpos;
				// Reaching the target snaps the NPC to it; the next frame's IDLE branch picks a
				// new cell.
				state = AIState.IDLE;
			}
		}

		
	}
}
