/*
 * A one-shot switch. The first Player to enter its trigger reports an ACTIVETRAP mission target
 * for that player and calls twinstrap.OnTwinsActive. It then plays the animation and key sound,
 * and later entries are ignored.
 */
using UnityEngine;
using Ingame;


public class Button001 : MazeObstacle
{
    public bool opened;
    private void OnTriggerEnter(Collider c)
    {
        if (c.tag == "Player" && !opened)
        {
            Player player = c.gameObject.GetComponent<Player>();
            MissionControl.instance.SendMissionTargetAdd(MISSION_TARGET.ACTIVETRAP, MT_SUBTARGET.MTS_TRAP011, MissionControl.GetPlayerSub(player.playerid));
            twinstrap.OnTwinsActive();

            this.anim.Play();
            // This is set only after the work above, so every later entry by any player fails the
            // opened check and nothing repeats.
            opened = true;

            MajorAudio.Playsfx(gameObject, "SFX/MainGame/OB011_Key");
        }
    }
    /// <summary>
    /// Hits do nothing here; only trigger entry activates the switch.
    /// </summary>
    public override void OnHit(Collider c)
    {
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
