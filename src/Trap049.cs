/*
 * Trap that fires a rocket at the boss. When the main player enters the trigger with the
 * configured pid and in the RUSHING state, the trap plays its effects once and disables itself.
 * After a 3 s delay it spawns a rocket aimed at the boss, if one exists, and then starts its own
 * removal.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Trap049 : MazeObstacle
{
    public enum AIState
    {
        IDLE = 0,
        C,
        PARTOL,
        TRACEING,
        ATTACKING,
        RUNAWAY,
        ALRAM,
    }
    
     public GameObject goEffectDestroy;
    public Animation effanim;
    public Animation lockanim;
    public PLAYERID pid = PLAYERID.CHA001;
    bool live =true;

     
    void Awake()
    {
        
    }

    void OnTriggerEnter(Collider c)
    {
        if(!live)
        {
            return;
        }
        // The tag check uses the collider, while the id and state checks read PlayerControl's main
        // player directly.
        if (c.tag == "Player" && PlayerControl.instance.mainplayer.playerid == pid && PlayerControl.instance.mainplayer.state==Player.PLAYERSTATE.RUSHING)
        {
            Player p = PlayerControl.instance.mainplayer.gameObject.GetComponent<Player>();
            if (goEffectDestroy != null)
            {
                goEffectDestroy.particleSystem.Play(true);
                // The destroy effect object is removed 2 s after it starts playing.
                GameObject.Destroy(goEffectDestroy, 2f);
            }
            MajorAudio.Playsfx(gameObject, "SFX/Effect/RocketLauncher");
            anim.Play();
            lockanim.Play();
          
            // live makes the trap one-shot: later trigger entries return at once.
            live = false;
            StartCoroutine(DelayRocket(3f));
        }

    }
   // 使用火箭筒攻擊
    public IEnumerator DelayRocket(float delay)
    {
        yield return new WaitForSeconds(delay);
        // With no boss present no rocket is fired, but DelayDelete still runs.
        if (BossUI.instance.boss != null)
        {
            GameObject rocket = Instantiate(Resources.Load("prefabs/AE/Rocket")) as GameObject;

            BossRocket br = rocket.GetComponent<BossRocket>();
            br.damage = 15f;
            // The rocket moves from 5 units above the boss straight down to the boss position and
            // carries 15 damage.
            br.mobj.SetPositionMotion(BossUI.instance.boss.transform.position + new Vector3(0, 5f, 0), BossUI.instance.boss.transform.position);
            MotionManager.Add(br.mobj);
            br.mobj.StartMotion();
            MajorAudio.Playsfx(gameObject, "SFX/Effect/RocketLauncher");
        }
        StartCoroutine(DelayDelete(1f));
    }
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

}
