/*
 * Lets a click on layer 11 switch the main player to the character held in curid and then tell the
 * callback object. ChangeCharlogo sets curid and its icon, so it has to run before a click can
 * select a different character.
 */
using UnityEngine;

public class ChangeCharPopUp : MonoBehaviour
{

    public SpriteRenderer s;
    public Sprite[] sp;
    public PLAYERID curid = PLAYERID.CHA001;
    public GameObject callback;

    // Use this for initialization
    void Start()
    {

    }

    void OnClick()
    {
        if (MazeGenerator.instance.isPause())
        {
            return;
        }
        if (PlayerControl.instance.mainplayer.playerid != curid)
        {
            PlayerControl.instance.ChangeCharater(curid);
        }

        // This message is sent even when curid was already the active character, so the callback
        // runs on every click made outside pause.
        callback.SendMessage("UseSkillCallback");
    }

    public void ChangeCharlogo(PLAYERID playerId)
    {
        curid = playerId;

        // CHA001, CHA003, CHA004 and CHA005 map to sp[0] through sp[3]. Any other id still updates
        // curid but keeps the current sprite.
        if (playerId == PLAYERID.CHA001)
        {
            s.sprite = sp[0];
        }
        if (playerId == PLAYERID.CHA003)
        {
            s.sprite = sp[1];
        }
        if (playerId == PLAYERID.CHA004)
        {
            s.sprite = sp[2];
        }
        if (playerId == PLAYERID.CHA005)
        {
            s.sprite = sp[3];
        }
    }
    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Ray ray = PlayerControl.instance.mainplayercam.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            // 1 << 11 is 2048, a mask for layer 11 alone. Any collider on that layer within 25000
            // units of the camera ray counts as a click.
            int mask = 1 << 11;
            if (Physics.Raycast(ray, out hit, 25000f, mask))
            {
                OnClick();
            }
        }
    }
}
