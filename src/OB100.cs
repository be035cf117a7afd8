/*
 * A trap that catches an enemy entering its trigger. It reports a TRAPMONSTER target, calls Trap
 * on the NPC and moves it onto the trap. It then plays the animation and sound and records an
 * achievement. After that, Update counts traptime down while unpaused and, once it drops below
 * zero, untraps the NPC and deletes the trap.
 */
using UnityEngine;

public class OB100 : MazeObstacle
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
            // An enemy already trapped or dead is skipped without using up the trap, so a later
            // enemy can still spring it.
            if (this.trapednpc.acon == NPC.AICondition.TRAP
                || this.trapednpc.acon == NPC.AICondition.DIE)
                return;

            MissionControl.instance.SendMissionTargetAdd(
				MISSION_TARGET.TRAPMONSTER,
				MT_SUBTARGET.MTS_OB100,
				MissionControl.GetMonsterSub(trapednpc.npcid), 1
				);
			this.trapednpc.Trap();

			this.trapednpc.gameObject.transform.position = this.gameObject.transform.position;

			this.anim.Play();
			alive = false;
			MajorAudio.Playsfx(gameObject, "SFX/MainGame/IT100");
            Achievement.TrapMonster();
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
			// With the default 3, the NPC is released after about three seconds of unpaused play.
			if (this.traptime < 0)
			{
				this.trapednpc.UnTrap();
				this.Delete();
			}
        }
    }
}
