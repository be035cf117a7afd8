/*
 * A collectible coin. OnHit plays the pickup animation and adds coinvalue to the saved user coin
 * total, then plays a sound and reports a COLLECTCOIN target. Update destroys the object once the
 * animator reaches Finish, and OnDestroy then notifies the static listeners.
 */
using UnityEngine;

public class Coin : MonoBehaviour
{
    public Animator anim;
    public int coinvalue = 1;

    private bool die;

    public delegate void OnCoinDestroyDelegate(Coin coin);
    /// <summary>
    /// Because it starts as an empty delegate, OnDestroy can invoke it without a null check.
    /// </summary>
    private static OnCoinDestroyDelegate onCoinDestroy = delegate { };
    public static void AddOnCoinDestroyDelegate(OnCoinDestroyDelegate callback)
    {
        onCoinDestroy += callback;
    }

    public static void RemoveOnCoinDestroyDelegate(OnCoinDestroyDelegate callback)
    {
        onCoinDestroy -= callback;
    }

    // Use this for initialization
    void Start()
    {

    }

    public void OnHit(Collider c)
    {
        // The die flag makes repeated hits during the animation count the coin once.
        if (!die)
        {
            this.anim.Play("coin");
            this.die = true;
            Player player = c.gameObject.GetComponent<Player>();

			UserData.Clear();
			UserData.GetData(delegate (UserData user) {
				user.coin = user.coin + (uint)coinvalue;
				user.Save(null);
			});
            MajorAudio.Playsfx(gameObject, "SFX/MainGame/PickupCoins");

            MissionControl.instance.SendMissionTargetAdd(
                MISSION_TARGET.COLLECTCOIN,
                MT_SUBTARGET.MTS_COIN,
                MissionControl.GetPlayerSub(player.playerid));
        }
    }

    // Update is called once per frame
    void Update()
    {
        
        if (this.die)
        {
            // The object waits for the Finish state on layer 0, so the pickup animation plays out
            // before destruction.
            if (this.anim.GetCurrentAnimatorStateInfo(0).IsName("Finish"))
            {
                DestroyObject(this.gameObject);
            }
        }

    }

    void OnDestroy()
    {
        // Listeners hear of every destroyed coin, whatever destroyed it.
        onCoinDestroy(this);
    }


}
