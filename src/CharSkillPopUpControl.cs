/*
 * Shows the player's skill button while a collider tagged Player is inside this trigger, gated on
 * the player level fetched through GameData.GetPlayerLevel. Leaving the trigger or destroying this
 * object hides the button again.
 */
using UnityEngine;

public class CharSkillPopUpControl : MonoBehaviour
{
    public ChangeCharPopUp cpop;
    public PLAYERID pid;
    public int level = 0;

    void Awake()
    {
    }

    void OnDestroy()
    {
        if (PlayerControl.instance.playerSkillbn != null)
        {
            PlayerControl.instance.playerSkillbn.gameObject.SetActive(false);
        }
    }

    void OnTriggerExit(Collider c)
    {
        if (c.tag.Equals("Player"))
        {
            PlayerControl.instance.playerSkillbn.gameObject.SetActive(false);
        }
    }

    void OnTriggerEnter(Collider c)
    {
        // All decisions run inside the level callback. The Player tag is only checked there, so a
        // collider without that tag still causes the level lookup.
        GameData.GetPlayerLevel(pid, (int playerLevel) =>
        {
            if (c.tag.Equals("Player") && level <= playerLevel)
            {
                if (EventControl.instance != null)
                {
                    EventControl.instance.TriggerEvent();
                }
                PlayerControl.instance.playerSkillbn.gameObject.SetActive(true);
                // Exp is added on every qualifying entry, so walking out and back in adds it
                // again.
                GameData.AddPlayerExp(pid, level, 1);
                PlayerControl.instance.playerSkillbn.SetCallBacK(this.gameObject, pid);
            }
            else
            {
                // A player whose level is too low lands here, and so does any collider without the
                // Player tag. When CHA007 is unlocked, the button is offered for CHA007 instead.
                if (!GameData.Islocked(PLAYERID.CHA007))
                {
                    if (c.tag.Equals("Player"))
                    {
                        PlayerControl.instance.playerSkillbn.gameObject.SetActive(true);
                        PlayerControl.instance.playerSkillbn.SetCallBacK(this.gameObject, PLAYERID.CHA007);
                    }
                }
                else if (c.tag.Equals("Player") && level > playerLevel && !PlayerPrefs.HasKey("tutorial skill upgrade"))
                {
                    Ingame.GameManager.instance.statusNext = Ingame.GameManager.Status.TutorialEquip;
                    Ingame.GameManager.instance.statusCurr = Ingame.GameManager.Status.Backpack;
                    // The PlayerPrefs key limits the switch to the backpack tutorial to once,
                    // unless the key is deleted.
                    PlayerPrefs.SetInt("tutorial skill upgrade", 1);
                    PlayerPrefs.Save();
                }

            }
        });
    }
    // Update is called once per frame
    void Update()
    {
    }
}
