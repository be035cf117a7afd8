/*
 * Marks a spot on the floor that flashes for a set delay and then strikes it, hitting the player
 * if the player stands over its collider. The owning boss arms it with StartAttack, ticks it
 * through UpdateObj and disarms it with Stop.
 */
using UnityEngine;

public class BossAttackArea : MonoBehaviour
{
    public GameObject coverpanel;
    public GameObject coverpanel2;

    /// <summary>
    /// Seconds left before the strike; only positive values do anything, so the -99 set by Stop
    /// disarms the area.
    /// </summary>
    private float delay;

    /// <summary>
    /// Flash timer, wrapped back to 10 whenever it drops below 0.
    /// </summary>
    private float t;
    public ParticleSystem earth;
    public ParticleSystem light;
    private int attacktype;
    private float maxdelay;
    // Use this for initialization
    void Start()
    {
    }

    public void StartAttack(float delay_, int type)
    {
        maxdelay = delay_;
        delay = delay_;

        attacktype = type;
        this.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
    }
    public void Stop()
    {
        coverpanel2.GetComponent<Renderer>().enabled = false;
        coverpanel.GetComponent<Renderer>().enabled = false;
        earth.Stop();
        light.Stop();
        delay = -99f;
    }
    // Update is called once per frame
    public void UpdateObj(float dt)
    {
        if (delay > 0)
        {
            t -= dt;

            if (t < 0f)
            {
                t = 10f;
            }

            // The parity of t times three swaps the two panels every third of a second.
            if ((int)(t * 3f) % 2 == 0)
            {
                coverpanel2.GetComponent<Renderer>().enabled = false;
                coverpanel.GetComponent<Renderer>().enabled = true;
            }
            else
            {
                coverpanel2.GetComponent<Renderer>().enabled = true;
                coverpanel.GetComponent<Renderer>().enabled = false;

            }
            if (attacktype == 1)
            {
                // Type 1 grows from 0.5 to 1.5 over the delay: with delay 1.5 out of 3, growth is
                // 0.5 and the scale is 1.0. Types other than 1 and 2 keep the scale of 1 that
                // StartAttack set.
                float growth = (1f - (delay / maxdelay)) * 1f;
                this.gameObject.transform.localScale = new Vector3(0.5f + growth, 1f, 0.5f + growth);
            }
            if (attacktype == 2)
            {
                this.gameObject.transform.localScale = new Vector3(0.8f, 1f, 0.8f);
            }
            delay -= dt;
            if (delay <= 0)
            {
                if (attacktype == 2)
                {
                    MajorAudio.Playsfx(this.gameObject, "SFX/Effect/Boss2_attack");
                    earth.Play();
                }
                else
                {
                    MajorAudio.Playsfx(this.gameObject, "SFX/Effect/Boss_attack");
                    light.Play();
                }
                // A ray cast downward from 10 units above the player, tested against this collider
                // alone, decides the hit.
                var ray = new Ray(PlayerControl.instance.mainplayer.transform.position + new Vector3(0f, 10f, 0f), new Vector3(0, -1, 0));
                RaycastHit hit;
                if (GetComponent<Collider>().Raycast(ray, out hit, 250f))
                {
                    PlayerControl.instance.mainplayer.OnHit();
                }
                coverpanel2.GetComponent<Renderer>().enabled = false;
                coverpanel.GetComponent<Renderer>().enabled = false;
            }
        }
    }
}
