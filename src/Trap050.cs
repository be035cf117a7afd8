/*
 * Teleport trap that also wounds the boss. While actived, UseSkillCallback moves the main player
 * toward the next grid, or onto the trap grid, with a shrink-and-grow effect. The trap then stays
 * inactive for 2 s until UpdateObj counts t down and turns it on again. Separately, a boss
 * entering the trigger in certain states takes 20 damage once, which consumes the spike.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Trap050 : MazeObstacle 
{
    
    [SerializeField]GameObject goPartical;
    public GameObject spike;
    bool actived = false;
    float t = 0;
    void UseSkillCallback()
    {
        // Does nothing unless active. The player also gets a SMALLHITCOOLDOWN effect if not
        // already carrying one.
        if ( actived )
        {
            if ( !PlayerControl.instance.mainplayer.HasEffect(StateEffect.EFFECTTYPE.SMALLHITCOOLDOWN))
            {
                PlayerControl.instance.mainplayer.AddStateEffect(PlayerControl.instance.GetStateEffect(StateEffect.EFFECTTYPE.SMALLHITCOOLDOWN));
            }

            GameData.SetEventState(POPUPEVENT.EVENT_USESKILL,1);
          
            MissionControl.instance.SendMissionTargetAdd(MISSION_TARGET.ACTIVETRAP, MT_SUBTARGET.MTS_TRAP007, MT_SUBTARGET.MTS_PLAYER001);
            MajorAudio.Playsfx(gameObject, "SFX/MainGame/Teleport_trap");

            Off();

            MazeGrid toGrid = null;
            GameObject player = PlayerControl.instance.mainplayer.gameObject;   
            MazeGrid fromGrid = PlayerControl.instance.mainplayer.GetCurrentGrid();
            // A player standing on the trap grid is sent to its neighbour in direction. From
            // anywhere else, the destination is the trap grid itself.
            if (fromGrid == trapgrid)
            {
                toGrid = trapgrid.GetNeighbourGrid(direction);
            }
            else
            {
                toGrid = trapgrid;
            }

            // The target is 80% of the way to the grid centre, at the player's height. For
            // example, player x 0 and grid x 10 give x 8.
            Vector3 toPosition = (toGrid.gameObject.transform.position - player.transform.position) * 0.8f + player.transform.position;
            toPosition.y = player.transform.position.y;
            float time = 2f;

            // Sets the 2 s cooldown that UpdateObj counts down. The effect itself lasts time / 5 =
            // 0.4 s.
            t = time;
            actived = false;
            StartCoroutine(PlayEffect(player.transform, toPosition, time / 5));
        }
    }

    public void On()
    {
        actived = true;
        
    }

    public void Off()
    {
        actived = false;
    }

    void Start()
    {
        
    }

    void OnTriggerEnter(Collider c)
    {
        // spike is nulled after its first hit, which makes the boss damage one-shot.
        if (spike == null)
        {
            return;
        }
        if (c.tag.Equals("Boss"))
        {
            NPC npc = c.GetComponent<NPC>();
            // Only a boss in the STRAG, ATTACKING or IDLEWAIT state triggers the 20 HP loss.
            if ((npc.state == NPC.AIState.STRAG || npc.state == NPC.AIState.ATTACKING || npc.state == NPC.AIState.IDLEWAIT))
            {
                BossUI.instance.ReduceHP(20);              
                GameObject.DestroyObject(spike.gameObject);
                spike = null;
            }
        }
    }

    public override void UpdateObj(float dt)
    {
        // t decreases only while the trap is inactive, and once it falls below zero the trap
        // reactivates.
        if ( !actived )
        {
            t -= dt;
            if ( t < 0 )
            {
                actived = true;
            }
        }
    }

    IEnumerator PlayEffect(Transform tran, Vector3 toPosition, float totalTime)
    {
        // Kinematic mode stops physics from moving the player during the effect, and it is
        // switched back at the end.
        tran.rigidbody.isKinematic = true;
        // Each half gets totalTime/2 split into 0.025 s steps: 0.4 s gives 8 steps per half, 16 in
        // all.
        int parts = Mathf.RoundToInt(totalTime/2/0.025f);
        if ( goPartical != null )
        {
            goPartical.particleSystem.Play();
        }

        Vector3 scaleOrig = tran.localScale;
        Vector3 scaleCurr = scaleOrig;
        Vector3 scaleInterval = scaleOrig / parts;

        Vector3 fromPosition = tran.position;
        
        // With j = -1 the player shrinks to zero scale at the start point; fromPosition then
        // becomes the target, and j = 1 grows the player back there. Position is reset on every
        // step, so the player is held in place.
        for ( int j = -1; j <= 1; j += 2 )
        {
            for ( int i = 0; i < parts; i++ )
            {
                tran.position = fromPosition;
                scaleCurr += scaleInterval * j;
                tran.localScale = scaleCurr;

                yield return new WaitForSeconds(0.025f);
            }

            fromPosition = toPosition;
        }
        
        // The final position and original scale are set exactly, removing any rounding left by the
        // steps.
        tran.position = toPosition;
        tran.localScale = scaleOrig;
        tran.rigidbody.isKinematic = false;
    }
}
