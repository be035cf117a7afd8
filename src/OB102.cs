/*
 * A kill trap. The first eligible enemy to enter its trigger gets a mission target reported and a
 * sound played. It is then killed with Kill(8000.0f) and moved onto the trap, and the animation
 * and particle effect play. Update then counts traptime down while unpaused and deletes the trap
 * once it drops below zero.
 */
using UnityEngine;


public class OB102 : MazeObstacle
{
    NPC trapednpc;
    public ParticleSystem ps;
    bool alive = true;
    public float traptime = 3f;

    void OnTriggerEnter(Collider c)
    {
        if (alive && c.tag == "Enemy")
        {
            GameObject enemy = c.gameObject;
            this.trapednpc = enemy.GetComponent<NPC>();
            // As with the other traps, an already trapped or dead enemy leaves this trap armed.
            if (this.trapednpc.acon == NPC.AICondition.TRAP
                || this.trapednpc.acon == NPC.AICondition.DIE)
                return;

            MissionControl.instance.SendMissionTargetAdd(
				MISSION_TARGET.TRAPMONSTER,
				MT_SUBTARGET.MTS_OB101,
				MissionControl.GetMonsterSub(trapednpc.npcid), 1
				);

            MajorAudio.Playsfx(gameObject, "SFX/MainGame/IT101");
            this.trapednpc.Kill(8000.0f);
            this.trapednpc.gameObject.transform.position = this.gameObject.transform.position;
			this.anim.Play();
			alive = false;
			this.ps.Play();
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
        if (MazeGenerator.instance.isPause())
			return;

		if (!alive)
        {
            this.traptime -= Time.deltaTime;
            // Unlike OB100, nothing is released here; the countdown only removes the spent trap.
            if (this.traptime < 0)
            {
                this.Delete();
            }
        }
    }
}
