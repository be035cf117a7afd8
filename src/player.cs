/*
 * A maze player character built on Equipment: it reads movement input, moves along the floor with
 * wall checks and smoothing, and handles hits, falls and death. It also applies timed state
 * effects, shows the alarm icon, animates the eyes and can walk itself back to the start cell.
 * Outside code is expected to call UpdateObj with a time step each frame. That call counts down
 * equipment cooldowns, runs the death-to-game-over timer, processes effects and the alarm, moves
 * the player and updates the eyes. Unity's own Update only drives the walk home. State effects
 * live in the shared PlayerControl.instance.effectlist, and most movement code acts on
 * PlayerControl.instance.mainplayer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Player : Equipment {
	
	/// <summary>
	/// Movement runs only in NORMAL and HITCOOLDOWN. GAMEOVER marks that the loss has already been
	/// reported.
	/// </summary>
	public enum PLAYERSTATE {
		NORMAL,
		ONSTUN,
		HITCOOLDOWN,
		GAMEOVER,
		RUSHING,
        IMPACT,
	}
	/// <summary>
	/// Seconds left after death before UpdateObj2 ends the game. Each death path sets it to 2.
	/// </summary>
	protected float timer;
    private float cooldown;
	public int level;
    public SkinnedMeshRenderer[] skinrend;
    public PLAYERID playerid;
    public Animation anim;

    private bool motion;

	 /// <summary>
	 /// Target direction from the last move call. updatemovement clears it after each step, so move
	 /// must be called again to keep running.
	 /// </summary>
	 private float dx = 0.0f;
	 private float dy = 0.0f;
	/// <summary>
	/// Smoothed velocity that eases toward dx and dy, so the player speeds up and slows down rather
	/// than stopping at once.
	/// </summary>
	public float scratchx;
	public float scratchy;
    public GameObject gicon;
    int hp = 1;
    public bool alive = true;
    public float speed = 1.0f;
    public float angle = 180.0f;
    
	public float scratchrate = 5.0f;
	[HideInInspector]
	public float currentspeed;
	[HideInInspector]
	public float currentscratchrate;
	[HideInInspector]
	public PLAYERSTATE state = PLAYERSTATE.NORMAL;

	[SerializeField]
	GameObject goIceBreathing;
	public float smoothTime = 0.1f;
    private Vector3 velocity = Vector3.zero;
    /// <summary>
    /// Remaining path cells to the start grid. Update pops the first cell on arrival and destroys
    /// the player when the list is empty.
    /// </summary>
    private List<Path_node> homePath;
    private bool goingHome;
	
    /// <summary>
    /// Plans a path from the cell the player is in to the maze's start cell and switches Update
    /// into walk-home mode.
    /// </summary>
    public void GoHome()
    {
        MazeGrid grid = GetCurrentGrid();
        homePath = PathFinding.FindPath(grid, MazeGenerator.instance.startgrid, 1000, 1);
        PlayAnimation("Run");
        goingHome = true;
    }

    public void OnParticleCollision(GameObject other) {
    }
	
	public void PlayAnimation(string name){
		anim.Play(charname+name);	
	}
	
	/// <summary>
	/// Turns the world position into maze cell indices, using world z for the y index. The maze is
	/// centred on the origin, so half the maze size plus half a cell is added before dividing by
	/// the cell size.
	/// </summary>
	public MazeGrid GetCurrentGrid(){
    
    	// Example: with grid_size 2 and maze_w 10, offsetX is 10 + 1 = 11, so world x = 9 gives (9
    	// + 11) / 2 = 10 and world x = -10 gives 0.5, which truncates to 0.
    	float offsetX = (MazeGenerator.grid_size * MazeGenerator.instance.mazeinfo.maze_w)/2.0f+MazeGenerator.grid_size/2.0f;
    	float offsetY = (MazeGenerator.grid_size * MazeGenerator.instance.mazeinfo.maze_h)/2.0f+MazeGenerator.grid_size/2.0f;
    	int x = (int)((gameObject.transform.position.x+offsetX)/ MazeGenerator.grid_size);
    	int y = (int)((gameObject.transform.position.z+offsetY)/ MazeGenerator.grid_size);
    	return MazeGenerator.instance.GetGrid(x,y);
	}
	
	void OnTriggerEnter(Collider other) {
	}
    /// <summary>
    /// A fall is lethal unless the main player's EFFECT_31 is equipped and off cooldown. In that
    /// case the player survives, is sent back to the start cell with a hit cooldown effect, and
    /// stays alive.
    /// </summary>
    public void FallingDead()
    {
        if (!alive)
            return;
        // Using the revive starts its 360 cooldown, so a second fall within that time kills.
        if (PlayerControl.instance.mainplayer.hasEqEffect(EQ_EFFECT.EQ_EFFECT_31))
        {
            anim.Play(charname + "Died2_Falling");
            PlayerControl.instance.mainplayer.SetEqEffectColldown(EQ_EFFECT.EQ_EFFECT_31);
            PlayerControl.instance.mainplayer.AddStateEffect(PlayerControl.instance.GetStateEffect(StateEffect.EFFECTTYPE.HITCOOLDOWN));
            PlayerControl.instance.mainplayer.transform.position = MazeGenerator.instance.startgrid.transform.position;
            return;
        }
        // Normal fall death: it plays the falling animation and sets the 2-second timer after
        // which UpdateObj2 reports the loss.
        hp--;

        anim.Play(charname + "Died2_Falling");
        painneye();
        alive = false;

        timer = 2f;
		Achievement.Die ();
    }

    /// <summary>
    /// Counts each pair of an effect and a matching type, so a type listed twice in types counts
    /// every matching effect twice. For example, (A, A) with one active A effect returns 2.
    /// </summary>
    public int CountEffect(params StateEffect.EFFECTTYPE[] types)
    {
        int count = 0;
        for (int i = 0; i < PlayerControl.instance.effectlist.Count; ++i)
        {
            for (int j = 0; j < types.Length; ++j)
            {
                if (PlayerControl.instance.effectlist[i].type == types[j])
                {
                    count++;
                }
            }
        }
        return count;
    }
    /// <summary>
    /// True as soon as any active effect has any of the given types, and false for an empty types
    /// list.
    /// </summary>
    public bool HasEffect(params StateEffect.EFFECTTYPE[] types)
    {
        for (int i = 0; i < PlayerControl.instance.effectlist.Count; ++i)
        {
            for (int j = 0; j < types.Length; ++j)
            {
                if (PlayerControl.instance.effectlist[i].type == types[j])
                {
                    return true;
                }
            }
        }
        return false;
    }


	public void OnHit(){
		OnHit (0);
    }
    /// <summary>
    /// Ignored while dead or in HITCOOLDOWN. hittype 0 is a plain death, 1 also shows the burn
    /// texture and 2 the freeze texture.
    /// </summary>
    public void OnHit(int hittype)
    {
        if (!alive)
            return;
        if (state == PLAYERSTATE.HITCOOLDOWN)
            return;
        // The first DEFENCE effect absorbs the hit. It is marked finished so handleeffect removes
        // it on the next update, a hit cooldown is added and a mission counter is bumped.
        for (int i = 0; i < PlayerControl.instance.effectlist.Count; ++i)
        {
            if (PlayerControl.instance.effectlist[i].type == StateEffect.EFFECTTYPE.DEFENCE)
            {
                PlayerControl.instance.effectlist[i].state = StateEffect.EFFECTSTATE.EFFECT_FINISH;
                AddStateEffect(PlayerControl.instance.GetStateEffect(StateEffect.EFFECTTYPE.HITCOOLDOWN));
                MissionControl.instance.SendMissionTargetAdd(MISSION_TARGET.TAKEEFFECT, MT_SUBTARGET.MTS_DEFENCE, MT_SUBTARGET.MTS_NONE, 1);
                return;
            }
        }
        hp--;
        MajorAudio.Playsfx(gameObject, "SFX/MainGame/CharacterDeath");
        die();
        // The status texture is applied after die, so it replaces the cloth texture the death
        // leaves in place.
        if (hittype == 1)
        {
            burned();
        }
        if (hittype == 2)
        {
            Iced();
        }
        // Starts the 2-second countdown to game over, since die itself does not set the timer.
        timer = 2f;
    }

    /// <summary>
    /// Marks the player dead and plays the death animation and pain eyes. Callers set timer
    /// afterwards so UpdateObj2 can end the game.
    /// </summary>
    public void die()
    {
        anim.Play(charname + "Died1");
        painneye();
        alive = false;

        Achievement.Die();

        MainGameUiHandler.instance.HiddenBackPack(true);
    }

	void Awake(){
		currentscratchrate = scratchrate;
		currentspeed = speed;
		anim = gameObject.GetComponentInChildren<Animation>();
        skinrend = GetComponentsInChildren<SkinnedMeshRenderer>();
		// level is set from the saved player level whenever GameData invokes this callback.
		GameData.GetPlayerLevel(playerid,level=>{
			this.level = level;
		});
		openeye();
    }

	/// <summary>
	/// Starts the ice-breath check, then equips the saved head before the saved cloth for this
	/// player.
	/// </summary>
	void Start () {
		
		StartCoroutine (EffectActivate ());
		
		EQ_HEAD head = GameData.GetHeadSlot(playerid);
		eqHead(head);
		EQ_CLOTH cloth = GameData.GetClotSlot(playerid);
		eqCloth(cloth);
	}
	
	/// <summary>
	/// Outside a maze this does nothing. Inside one it waits frame by frame until mazeinfo exists,
	/// then runs the breath particles only in the ice cave zone.
	/// </summary>
	IEnumerator EffectActivate(){
		if( MazeGenerator.instance) {
			while(MazeGenerator.instance.mazeinfo == null)
				yield return null;
			
			if(MazeGenerator.instance.mazeinfo.zone == MAZEZONE.ICECAVE)
			{
				goIceBreathing.particleSystem.Play ();
			}
			else
			{
				goIceBreathing.particleSystem.Stop ();
			}
		}
	}
	

	
	public void SetDefaultspeed(){
		currentspeed = speed;
	}
	
	public void SetDefaultscratchrate(){
		currentscratchrate = scratchrate;
	}
	/// <summary>
	/// Flips only the pending input, which updatemovement clears after the next step.
	/// </summary>
	public void Revertmove(){
		dx = -dx;
		dy = -dy;
	}

	/// <summary>
	/// The second axis is negated here, so a positive dy_ moves the player toward negative world z.
	/// </summary>
	public void move(float dx_,float dy_,float angle_){
		dx = dx_;
		dy = -dy_;
		angle = angle_;
	}
    public void StopScratch(){
		scratchx = scratchy = 0;
    }
	/// <summary>
	/// Runs two motions together, a move to target and a vertical hop, and freezes the rigidbody
	/// until MotionManager no longer holds this object.
	/// </summary>
	public void jumpstatic(Vector3 target,float duration) {
        
		
		MotionObject motionObject = gameObject.AddComponent<MotionObject>();
		motionObject.RemoveWhenFinish = true;
		motionObject.duration = duration;
		MotionManager.Add(motionObject);
		motionObject.SetPositionMotion(gameObject.transform.localPosition,target);
		motionObject.StartMotion();

        motionObject = gameObject.AddComponent<MotionObject>();
        motionObject.RemoveWhenFinish = true;
        motionObject.duration = duration;
        MotionManager.Add(motionObject);
        motionObject.SetJumpMotion(new Vector3(0, 1.0f, 0));
        motionObject.StartMotion();
        
        // While motion is set, updatemovement skips normal movement and only waits for
        // MotionManager to release this object.
        motion = true;
		gameObject.rigidbody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezeRotationZ |
			 RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ;
	}
	
	/// <summary>
	/// One movement step for the main player: it waits out any scripted motion, moves by the
	/// clamped smoothed velocity unless a wall is ahead, caps height and faces the input angle. It
	/// then eases the velocity toward the input and clears the input.
	/// </summary>
	void updatemovement(float dt){

        if (motion)
        {
           
            // When both jump motions are finished, rotation stays frozen but position is released
            // again.
            if (!MotionManager.IsGameObjectExsit(gameObject))
            {
                
                motion = false;

                gameObject.rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
            }
            return;
        }
		
		float step = currentspeed * dt;
		PlayerControl.instance.mainplayer.gameObject.transform.rotation = Quaternion.Euler(new Vector3(0,0,0));
		float posx,posy;
		// Movement per step is limited to 0.15 on each axis. For example, scratchx 1 with speed 1
		// and dt 0.02 moves 0.02.
		posx = Mathf.Clamp(scratchx * step,-0.15f,0.15f);
		posy = Mathf.Clamp(scratchy * step,-0.15f,0.15f);


        // Check Wall
        Ray wallChecker = new Ray(transform.position + new Vector3(0, 10, 0) + new Vector3(posx * 0.25f, 0, posy * 0.25f), new Vector3(0, -1, 0));
        RaycastHit hit;
        // A ray is cast straight down from 10 units above a point a quarter of the step ahead to
        // find what surface lies there.
        Physics.Raycast(wallChecker, out hit, 250);

        Vector3 nextPosition = PlayerControl.instance.mainplayer.gameObject.transform.position;
        // If that surface is tagged Wall, the position stays unchanged for this step.
        if (!hit.transform.CompareTag("Wall"))
        {
            nextPosition = PlayerControl.instance.mainplayer.gameObject.transform.position + new Vector3(posx, 0, posy);
        }

        // Keeps the player from rising above 0.1 in height.
        if (nextPosition.y > 0.1f)
        {
            nextPosition.y = 0.1f;
        }

        PlayerControl.instance.mainplayer.gameObject.transform.position = nextPosition;

		PlayerControl.instance.mainplayer.gameObject.transform.rotation = Quaternion.Euler(new Vector3(0,angle,0));
		PlayerControl.instance.iconpack.transform.position = PlayerControl.instance.mainplayer.gameObject.transform.position + new Vector3(0,0.7f,0);
        gicon.transform.eulerAngles = new Vector3(90, 0, 0);
        // Each step closes 1 / rate of the gap to the input, with rate at least 1 so it never
        // overshoots. For example, a scratch rate of 5 with dt 0.02 gives rate 250, which closes
        // 1/250 of the gap per step.
        float rate = Mathf.Max (1,(currentscratchrate / (dt)));
   
		scratchx = scratchx + (dx-scratchx)/rate;
		scratchy = scratchy + (dy-scratchy)/rate;


        // Values within 0.05 of zero snap to zero, so the drift ends instead of shrinking forever.
        if (scratchx <= 0.05f && scratchx >= -0.05f)
            scratchx = 0.0f;
        if (scratchy <= 0.05f && scratchy >= -0.05f)
            scratchy = 0.0f;
		
		// The animation follows this step's input, not the smoothed velocity, so the player shows
		// Idle1 while still gliding to a stop.
		if (dx != 0 || dy != 0) {
			PlayerControl.instance.mainplayer.PlayAnimation("Run");
		} else {
				PlayerControl.instance.mainplayer.PlayAnimation("Idle1");
		}
        dx = 0;
        dy = 0;

    }

    /// <summary>
    /// Marks the effect as beginning, applies it once with a zero time step, and refreshes the
    /// status icons.
    /// </summary>
    public void AddStateEffect(StateEffect effect)
    {
        effect.state = StateEffect.EFFECTSTATE.EFFECT_BEGIN;
        PlayerControl.instance.effectlist.Add(effect);
        PlayerEffecthander.DoEffect(this, effect, 0);
        PlayerControl.instance.iconpack.UpdateIcon();
    }

    public void RemoveEffect(int index)
    {
        PlayerControl.instance.effectlist.RemoveAt(index);
        PlayerControl.instance.iconpack.UpdateIcon();
    }

	/// <summary>
	/// Applies every active effect for dt and removes those that report finished, destroying their
	/// GameObject first.
	/// </summary>
	void handleeffect(float dt){
		for (int i =0 ;i<PlayerControl.instance.effectlist.Count ;++i) {
			PlayerEffecthander.DoEffect(this,PlayerControl.instance.effectlist[i],dt);
			if(PlayerControl.instance.effectlist[i].state == StateEffect.EFFECTSTATE.EFFECT_FINISH){
				GameObject.DestroyObject(PlayerControl.instance.effectlist[i].gameObject);
				RemoveEffect(i);
                // Steps back so the entry that shifted into slot i after RemoveAt is not skipped.
                i--;
            }
        }
    }

    /// <summary>
    /// Shows and restarts the alarm icon for 1 second and sets pain eyes for 3 seconds. The sound
    /// plays only if the icon was hidden, so a repeated alarm does not play it again.
    /// </summary>
    public void Alram()
    {
        if (!alive)
            return;
        if (!PlayerControl.instance.AlramIcon.gameObject.active)
        {
            MajorAudio.Playsfx(gameObject, "SFX/MainGame/alert");
        }
        PlayerControl.instance.AlramIcon.gameObject.SetActive(true);
        PlayerControl.instance.AlramIcon.ResetToBeginning();
        PlayerControl.instance.AlramIcon.Play();
        alramclk = 1.0f;

        painneye(3.00f);

    }

	/// <summary>
	/// Alarm display time left. Any value of zero or less means the icon is not being timed.
	/// </summary>
	float alramclk = -1f;
    private List<EQ_EFFECT> eqEffects;

    /// <summary>
    /// Per-frame entry point. Subclasses can override it and still run the base logic through
    /// UpdateObj2.
    /// </summary>
    public virtual void UpdateObj(float dt)
    {
        UpdateObj2(dt);
    }

    protected void UpdateObj2(float dt)
    {
        // Only effects equipped right now count down, so an effect whose item is taken off keeps
        // its remaining cooldown.
        eqEffects = GetEqEffect(playerid);
        for (int j = 0; j < eqEffects.Count; j++)
        {
            int idx = (int)eqEffects[j];
            if (effetcolddown[idx] > 0)
            {
                // Only the first two effects have bars. barLength scales 0 to 30 with the remaining
                // fraction; for example, 45 of 90 gives 15, with the bar shifted so it shrinks
                // from one end.
                if (j < 2)
                {
                    float totalcooldown = GetEqEffectColldown(eqEffects[j]);
                    float barLength = effetcolddown[idx] / totalcooldown * 30;
                    PlayerControl.instance.cooldownbar[j].transform.localPosition = new Vector3(
                        -0.0049f * (30 - barLength),
                        PlayerControl.instance.cooldownbar[j].transform.localPosition.y,
                        PlayerControl.instance.cooldownbar[j].transform.localPosition.z);
                    PlayerControl.instance.cooldownbar[j].transform.localScale = new Vector3(barLength, 2, 1);
                }
                // The bar is drawn before the tick, so it shows the value at the start of this
                // step.
                effetcolddown[idx] = effetcolddown[idx] - dt;
                if (effetcolddown[idx] <= 0 && j < 2)
                {
                    PlayerControl.instance.cooldownbar[j].transform.localScale = new Vector3(
                    0,
                    2,
                    1);
                }
            }
        }

        // While dead, only the timer runs. When it expires, a game still in Playing is switched to
        // Lose and End once, and GAMEOVER stops that from repeating.
        if (!alive)
        {
            timer -= dt;

            if (timer <= 0)
            {
                if (state != PLAYERSTATE.GAMEOVER)
				{
					if (Ingame.MainGameManager.instance.statusCurr == Ingame.GameManager.Status.Playing)
					{
						Ingame.MainGameManager.instance.statusNext = Ingame.GameManager.Status.Lose;
						Ingame.MainGameManager.instance.statusCurr = Ingame.GameManager.Status.End;
					}
                    state = PLAYERSTATE.GAMEOVER;
				}
            }
            return;
        }
        else if (gameObject.transform.position.y <= -3f)
        {
            // Falling below -3 in height counts as a death with the usual 2-second delay.
            die();
            timer = 2f;
        }
        handleeffect(dt);
        if (alramclk > 0)
        {
            alramclk -= dt;
            if (alramclk < 0)
            {
                PlayerControl.instance.AlramIcon.gameObject.SetActive(false);
            }
        }
        
        // Movement runs only in NORMAL and HITCOOLDOWN, but the eyes keep updating in every living
        // state.
        if (state == PLAYERSTATE.NORMAL || state == PLAYERSTATE.HITCOOLDOWN)
            updatemovement(dt);
        updateeye(dt);
    }

    /// <summary>
    /// Drives only the walk home started by GoHome, moving toward one path cell at a time at
    /// currentspeed.
    /// </summary>
    void Update()
    {
        if (goingHome)
        {
            // Reaching the end of the path removes the player object.
            if (homePath.Count==0)
            {
                GameObject.DestroyObject(this.gameObject);
                return;
            }
            float dt = Time.deltaTime;
            Vector3 pos = gameObject.transform.position;
            Vector3 dest = homePath[0].gameObject.transform.position;
            Vector3 diff = dest - pos;


            float dist = diff.magnitude;
            float movdist = currentspeed * dt;
            if (dist >= movdist)
            {
                // Moves movdist along the line to the cell while keeping the current height. For
                // example, dist 2 and movdist 0.5 give 75% of pos plus 25% of dest, which is 0.5
                // units closer.
                gameObject.transform.position = new Vector3((pos.x * (dist - movdist) + dest.x * movdist) / dist
        , pos.y, (pos.z * (dist - movdist) + dest.z * movdist) / dist);
               
                float dx = diff.x;
                float dy = -diff.z;
                // Facing is the angle of the move direction in degrees plus 90, with the z
                // difference negated. A cell straight toward +x gives 0 radians, so the player
                // faces 90 degrees.
                float ang = Mathf.Atan2(dy, dx);
                
                float deg = ang * 180.0f / Mathf.PI + 90.0f;
                gameObject.transform.rotation = Quaternion.Euler(new Vector3(0, deg, 0));				
            }
            else
            {
                // Within one step of the cell, the player snaps onto it and moves on to the next
                // one.
                gameObject.transform.position = dest;
                homePath.RemoveAt(0);
            }
        }
    }
	

	//eyes start
	public Material eyemat;
	/// <summary>
	/// Seconds left in the current eye state. It starts at 1, so the first blink comes after one
	/// second.
	/// </summary>
	float eyet = 1.0f;
    int eyestate = 0;
    /// <summary>
    /// The eye texture is split into four quarters chosen by offset: (0,0) open, (0.5,0) closed,
    /// (0,0.5) pain and (0.5,0.5) fire.
    /// </summary>
    public void openeye()
    {
        eyestate = 0;
		if (eyemat != null)
		eyemat.SetTextureOffset("_MainTex",new Vector2(0.0f,0.0f));
    }
    void closeneye()
    {
        eyestate = 1;
		if (eyemat != null)
		eyemat.SetTextureOffset("_MainTex",new Vector2(0.5f,0.0f));
    }
    public void painneye()
    {
		painneye(999f);
    }
    /// <summary>
    /// Holds the pain look for duration seconds; the no-argument form uses 999, so it effectively lasts
    /// until death. State 3, the fire look, is never ended by updateeye.
    /// </summary>
    public void painneye(float duration)
    {
        eyestate = 2;
		if (eyemat != null)
		eyemat.SetTextureOffset("_MainTex",new Vector2(0.0f,0.5f));
        eyet = duration;
    }
    public void fireneye()
    {
        eyestate = 3;
        eyemat.SetTextureOffset("_MainTex", new Vector2(0.5f, 0.5f));
    }
    /// <summary>
    /// Blink cycle: the eyes stay open until eyet runs out, close for 0.1 seconds, then reopen for
    /// a random 2 to 5 seconds. Pain also ends by reopening the eyes with a random 2 to 5 second
    /// wait.
    /// </summary>
    void updateeye(float dt)
    {
        switch (eyestate)
        {
            case 0:
                eyet -= dt;
                if (eyet < 0)
                {
                    eyet = 0.1f;
                    closeneye();
                }
                break;

            case 1:
                eyet -= dt;
                if (eyet < 0)
                {
                    eyet = Random.Range(2.0f, 5.0f);
                    openeye();
                }
                break;

            case 2:
                eyet -= dt;
                if (eyet < 0)
                {
                    eyet = Random.Range(2.0f, 5.0f);
                    openeye();
                }
                break;
        }
    }
    //eyes end
}
