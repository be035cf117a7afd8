/*
 * A teleport trap. The first enemy entering its trigger that is neither trapped nor dead gets a
 * TRAPMONSTER target reported and a sound played. The enemy is then sent to a random position and
 * set to the IDLE state, and the trap deletes itself at once.
 */
using UnityEngine;

public class OB101 : MazeObstacle
{
    NPC trapednpc;

    bool alive = true;
    public float traptime = 3f;

    void OnTriggerEnter(Collider c)
    {
        if (alive && c.tag == "Enemy")
        {
            GameObject enemy = c.gameObject;
            this.trapednpc = enemy.GetComponent<NPC>();
            // Trapped or dead enemies are ignored and leave the trap armed for a later one.
            if (this.trapednpc.acon == NPC.AICondition.TRAP
                || this.trapednpc.acon == NPC.AICondition.DIE)
                return;

            MissionControl.instance.SendMissionTargetAdd(
				MISSION_TARGET.TRAPMONSTER,
				MT_SUBTARGET.MTS_OB101,
				MissionControl.GetMonsterSub(trapednpc.npcid), 1
				);


            MajorAudio.Playsfx(gameObject, "SFX/MainGame/Teleport_trap");

            this.trapednpc.RandomPosition();
            this.trapednpc.gotostage(NPC.AIState.IDLE);
            this.Delete();
            alive = false;

		}
    }
    // Use this for initialization
    void Start()
    {
        this.enabled = true;
    }

    // Update is called once per frame
    void Update()
    {
        // Nothing else happens per frame, since the trap finishes within OnTriggerEnter.
        if (MazeGenerator.instance.isPause())
            return;
    }
}
