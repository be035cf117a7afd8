/*
 * Chest001 is a chest that opens once when a Player-tagged collider enters its trigger. Over later
 * UpdateObj ticks it waits for the jump animation to end, plays the open animation, shows the item
 * sprite with a motion and pays out the contents. Coins are credited to the player and any other
 * item is passed to SetBonusItem. ChestObj holds the contents (itemid, number) and how they are
 * displayed.
 */
using UnityEngine;

public class Chest001 : ChestObj 
{
	public int state;
	public UIAtlas icon;
	public GameObject chesticon;
	public SpriteRenderer r;
	public MotionObject mobj;
	
	public Sprite[] itemicon;
	
	/// <summary>
	/// Cleared on the first player contact, so the chest opens only once.
	/// </summary>
	bool able=true;
	
	
	void OnTriggerEnter(Collider c)
	{
		if(able)
		if(c.tag=="Player")
		{
			anim.Play("CHEST001_jump");
			able = false;
			state = 1;
			Player p = c.gameObject.GetComponent<Player>();
			// On level 6 of zone 0, opening a chest also switches the game status to Backpack.
			if(GameData.currentlv == 6 && GameData.currentZone==0)
			{
				Ingame.GameManager.instance.statusNext=Ingame.GameManager.Status.Backpack;
				Ingame.GameManager.instance.statusCurr=Ingame.GameManager.Status.Backpack;
			}
		
			MissionControl.instance.SendMissionTargetAdd(MISSION_TARGET.COLLECTCHEST,MT_SUBTARGET.MTS_CHEST,MissionControl.GetPlayerSub(p.playerid));
			MajorAudio.Playsfx(gameObject, "SFX/MainGame/Chestopen");
		}
	}

	void FinishMotion()
	{
		r.enabled=false;
	}

	// Use this for initialization
	void Start () {
		r.enabled=false;
	}

	public override void UpdateObj (float dt)
	{
		if(state==1)
		{
			// State 1 lasts until the jump animation ends; setting state 2 makes this block run
			// only once.
			if(anim.isPlaying==false)
			{
				anim.Play("CHEST001_open");
				r.enabled=true;
				MotionManager.Add(mobj);
				mobj.delay = 1;
				mobj.StartMotion();
				state = 2;
				
				
				if(itemid == Constant.ITEMID.ITEMCOIN){
					
					Ingame.MainGameManager.instance.coinCollected += number;
					Ingame.MainGameManager.instance.coinUpdateCallback(Ingame.MainGameManager.instance.coinCollected);
					Invoke("PlayEffect",0.5f);
					
					// Coins are added twice: to the session counter above and to the saved user
					// record loaded here.
					UserData.Clear();
					UserData.GetData(
						delegate(UserData user)
						{
							user.coin += (uint)number;
							user.Save();
						}
					);
				}
				else
					Connection.RAMClient.instance.SetBonusItem(itemid, null);
			}
		}
	}
}

public class ChestObj : MazeObstacle
{
	public int number;
	
	public Constant.ITEMID itemid;
	public SpriteRenderer itemsp;
	
	public TextMesh tmesh;
	
	[SerializeField]
	protected GameObject goEffect;
	
	public void setitem(Constant.ITEMID itemid_)
	{
		
		tmesh.text = "i:"+itemid_;
		itemid = itemid_;
		
		
		if(itemid_ == Constant.ITEMID.ITEMCOIN)
		{
			itemsp.gameObject.SetActive(false);
			return;
		}
		
		int id = (int)itemid_;
		Sprite[] sprites = Resources.LoadAll<Sprite>("UI/icons/it_icons");
		
		// Picks the sprite named it_<id>, so id 12 matches "it_12"; if no sprite matches, Find
		// returns null.
		itemsp.sprite = System.Array.Find<Sprite>(sprites,delegate( Sprite sprite ){
			return sprite.name == string.Format("it_{0}", id);
		});
	}
	
	protected void PlayEffect()
	{
		goEffect.particleSystem.Play();
	}
}
