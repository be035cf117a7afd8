/*
 * A key pickup. A hit while keyobj is active calls twinstrap.OnTwinsActive, hides keyobj and plays
 * a sound. It then increments the PlayerControl counter that matches keyid.
 */
using UnityEngine;

public class Key001 : MazeObstacle
{
    public GameObject keyobj;
    public int keyid =1;
    // Use this for initialization
    void Awake()
    {
    }

    public override void OnHit(Collider c)
    {
        // Hiding keyobj doubles as the collected flag, so repeated hits count the key once.
        if(!keyobj.activeSelf)
        {
            return;
        }
        twinstrap.OnTwinsActive();
        keyobj.SetActive(false);
        MajorAudio.Playsfx(gameObject, "SFX/MainGame/PickupKey");
        // A keyid outside 1 to 4 still hides the key and plays the sound but increments no
        // counter.
        if (keyid==1)
        {
            PlayerControl.instance.key001++;
        }

        if (keyid == 2)
        {
            PlayerControl.instance.key002++;
        }

        if (keyid == 3)
        {
            PlayerControl.instance.key003++;
        }

        if (keyid == 4)
        {
            PlayerControl.instance.key004++;
        }
    }
    
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
    void OnTriggerStay(Collider c)
    {
    }
    void OnTriggerExit(Collider c)
    {
    }
}
