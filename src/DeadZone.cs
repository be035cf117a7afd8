/*
 * A trigger that, once its delay runs out, stays active for a quarter second and hits any living
 * player inside it, or passes the contact to callback.
 */
using UnityEngine;

public class DeadZone : MonoBehaviour
{
    public bool isActive;
    private float t;
    public float delay;
    public GameObject callback;

    void OnTriggerStay(Collider c)
    {
        if (isActive && c.tag == "Player")
        {
            if (PlayerControl.instance.mainplayer.alive)
            {
                if (callback != null)
                    callback.SendMessage("DeadZonehit", c);
                else
                    PlayerControl.instance.mainplayer.OnHit(0);
            }

        }
    }
    /// <summary>
    /// Arms the zone; UpdateObj activates it once delay reaches zero, and it then stays active for
    /// t.
    /// </summary>
    public void setactive(float delay_)
    {
        t = 0.25f;
        delay = delay_;
    }


    // Use this for initialization
    void Start()
    {

    }

    public void UpdateObj(float dt)
    {

        if (delay > 0)
        {
            delay -= dt;
            if (delay <= 0)
            {
                isActive = true;
            }
        }
        if (isActive)
        {
            t -= dt;
            if (t < 0f)
            {
                isActive = false;
            }


        }

    }
}
