/*
 * Runs the in-game HUD: it builds three item buttons bound to number-key hotkeys, shows the coin
 * count and level number, and reacts to game status changes reported by MainGameManager. Start
 * waits for UserData, then registers the coin and status callbacks that OnDestroy removes, and
 * asynchronously loads the characters that have a skill level. Status transitions open the
 * backpack dialog, consume an item, store the best time and show win or lose popups. buttonOnPress
 * collects held item buttons plus any open character-select buttons, and isButtonPressing is true
 * while that list is non-empty or a backpack is open. A short tap on the main player opens a
 * half-circle fan of character buttons.
 */
using UnityEngine;
using System.Collections;
using Connection;
using IngameUi.Result;
using System.Collections.Generic;
using BackpackModule;

public class MainGameUiHandler : UIHandler
{
	public static MainGameUiHandler instance;

	public bool isButtonPressing
	{
		get{ return buttonOnPress.Count > 0 || backpack != null; }
	}

	/// <summary>
	/// The flag is inverted: true hides the backpack button.
	/// </summary>
	public void HiddenBackPack (bool yesno)
	{
		btnBackpack.SetActive(!yesno);
	}

	[SerializeField]
	private GameObject panel_popup;
	[SerializeField]
	private GameObject panel_itemButton;
	[SerializeField]
	private GameObject panel_infoDetail;
	[SerializeField]
	private GameObject panel_characterSelect;
	[SerializeField]
	private GameObject btnBackpack;

	/// <summary>
	/// Items are added on Press and removed on Release, so a release removes one matching entry.
	/// Character buttons are added when the fan opens and removed when it closes.
	/// </summary>
	private List<GameObject> buttonOnPress = new List<GameObject>();
	/// <summary>
	/// Holds the three item buttons in slot order and is rebuilt in full by UpdateItemButtons.
	/// </summary>
	private List<MainGameItemButton> itemUsing = new List<MainGameItemButton>();
	/// <summary>
	/// Stays null until the UserSkillData callback in Start runs, and OnCharacterSelectTrigger
	/// reads its Length.
	/// </summary>
	private PLAYERID[] playerAvaible;
	/// <summary>
	/// Non-null exactly while the character fan is shown, and Update and OnCharacterSelectTrigger
	/// use that to avoid opening a second fan.
	/// </summary>
	private MainGameCharactSelectButton[] buttonSelectChar;

	/// <summary>
	/// Non-null while a backpack dialog is open, and ItemButtonSelected ignores all input during
	/// that time.
	/// </summary>
	private BackpackModule.Backpack backpack;

	/// <summary>
	/// Setting time reformats the label as minutes and seconds, so 75 becomes "01:15". Hours are
	/// dropped, so 3700 shows "01:40".
	/// </summary>
	private class TimerUi
	{
		public GameObject gameObject;

		float _time;
		UILabel label;

		public TimerUi (GameObject gameObject)
		{
			this.gameObject = gameObject;
			label = gameObject.GetComponentInChildren<UILabel>();
			time = 0;
		}

		public float time
		{
			get{ return _time; }
			set{
				_time = value;
				if(label==null)return;
				var ts = System.TimeSpan.FromSeconds(time);
				label.text = string.Format("{0:00}:{1:00}", ts.Minutes, ts.Seconds);
			}
		}
	}
	private TimerUi timerObj;

	/// <summary>
	/// Setting coin stores the value and, when a child UILabel exists, writes it as plain digits.
	/// </summary>
	private class CoinUi
	{
		public GameObject gameObject;
		int _coin;
		UILabel label;

		public CoinUi (GameObject gameObject)
		{
			this.gameObject = gameObject;
			label = gameObject.GetComponentInChildren<UILabel>();
			coin = 0;
		}

		public int coin
		{
			get{ return _coin; }
			set{
				_coin = value;
				if(label==null)return;
				label.text =string.Format("{0}", coin);
			}
		}
		
	}
	private CoinUi coinObj;

	Coroutine selectCharacterTrigger;
	/// <summary>
	/// The (-999,-999,-999) sentinel means that no press is pending.
	/// </summary>
	Vector3 oldmousepos = new Vector3(-999, -999, -999);
	/// <summary>
	/// The area is a square with side Screen.height/6, centred horizontally and computed once with
	/// integer division. At 1920x1080 it gives x 870, y 360 and side 180, so the centre is
	/// (960,450).
	/// </summary>
	readonly Rect SELECT_CHAR_AREA = new Rect(Screen.width/2-Screen.height/12, Screen.height/2-Screen.height/6,
	                                          Screen.height/6, Screen.height/6);
	/// <summary>
	/// Set after any short tap on a living, normal-state player, whether or not the raycast hit.
	/// </summary>
	public bool isselectCharacterTrigger = false;
	
	public GameObject coinui;
	public UILabel lab;
	public GameObject desui;


	void Awake()
	{
		instance = this;
	}


	public void Start()
	{

		UIRoot root = GetComponent<UIRoot>();
		// All HUD construction waits for user data, so the callbacks are not registered before
		// this lambda runs.
		UserData.GetData(user=>{
			//Item button
			for(int i=1, sftX=-1; i<=3; ++i)
			{
				MainGameItemButton ui = null;
				// Empty or none slots still get a button, built as ITEM_NONE. The loop's sftX runs
				// -1, 0, 1 to place the buttons left, centre and right.
				if(user.items[i-1]==Constant.ITEMID.ITEM_EMPTY || user.items[i-1]==Constant.ITEMID.ITEM_NONE)
					ui = MainGameItemButton.Create(Constant.ITEMID.ITEM_NONE, 
				                                   panel_itemButton, ItemButtonSelected);
				else
					ui = MainGameItemButton.Create(user.items[i-1], 
				                               panel_itemButton, ItemButtonSelected);
				// X is 1.3 button widths per step. Y puts the button's centre half a height plus
				// 10 units above the root's bottom edge.
				ui.transform.localPosition = new Vector2((ui.size.x*1.3f)*sftX, -root.activeHeight/2+ui.size.y*0.5f+10);

				Hotkey hotkey = ui.gameObject.GetComponentInChildren<Hotkey>();
				hotkey.functionName = "ButtonHandleClick";
				hotkey.target = ui.gameObject;
				// Alpha0 + i gives Alpha1 to Alpha3, so keys 1 to 3 invoke ButtonHandleClick on
				// slots 1 to 3.
				hotkey.key1 = KeyCode.Alpha0 + i;

				itemUsing.Add(ui);

				++sftX;
			}
			
			//coinUI
			coinObj = new CoinUi(coinui);


			// Shows a 1-based level number with 25 levels per zone, so zone 1 and level 4 display
			// 30.
			lab.text = ((GameData.currentZone * 25) + (GameData.currentlv + 1)).ToString();

			//game event hook
			Ingame.MainGameManager.instance.AddCoinUpdateCallback(OnCoinUpdate);
			Ingame.MainGameManager.instance.AddStatusChangeCallback(OnStatusChange);

			UserSkillData.GetData(skillDatas=>{
				var list = new List<PLAYERID>();
				foreach(var e in skillDatas)
				{
					// Only characters with a level above zero can be chosen in the fan.
					if(e.currentLevel > 0)
					{
						list.Add(e.playerId);
					}
				}
				playerAvaible = list.ToArray();

				// With exactly four characters, the last two trade places, so [A,B,C,D] becomes
				// [A,B,D,C] and their fan positions change.
				if(playerAvaible.Length==4)
				{
					//swap the last two
					var temp = playerAvaible[2];
					playerAvaible[2] = playerAvaible[3];
					playerAvaible[3] = temp;
				}

				list = null;
				System.GC.Collect();
			});
			
			// If maze generation has already finished, play is requested at once.
			if(MazeGenerator.instance.state == GENSTATE.FINISH)
			{
				Ingame.MainGameManager.instance.statusNext = Ingame.GameManager.Status.Playing;
			}
		});
	}




	public void Update()
	{

		//Character SELECT
		if(Input.GetMouseButtonDown(0))
		{
			// Only the first press is recorded until a release resets the sentinel.
			if(oldmousepos == new Vector3(-999, -999, -999))
				oldmousepos = Input.mousePosition;
		}else if(Input.GetMouseButtonUp(0))	{

			if(!MazeGenerator.instance.isPause() && buttonSelectChar == null)
			{
				float dist = (oldmousepos - Input.mousePosition).magnitude;
				// A pointer that moves 8 pixels or less counts as a tap, and longer drags are
				// ignored.
				if(dist <= 8.0f)
				{
					if(PlayerControl.instance.mainplayer.alive && PlayerControl.instance.mainplayer.state == Player.PLAYERSTATE.NORMAL)
					{
						Ray ray = PlayerControl.instance.mainplayercam.ScreenPointToRay(Input.mousePosition);

						RaycastHit hit;
						// The ray reaches 250 units and tests only the MainPlayer layer, and the
						// hit must also carry the Player tag.
						if (Physics.Raycast(ray, out hit, 250, 1 << LayerMask.NameToLayer("MainPlayer")))
						{
							//click on player
							if(hit.transform.CompareTag("Player"))
							{
								OnCharacterSelectTrigger();
							}
						}

						isselectCharacterTrigger = true;
					}
				}
			}
			// Every release resets the tap start, so the next press is recorded.
			oldmousepos = new Vector3(-999, -999, -999);
		}
	}
	
	
	public void OnDestroy()
	{
		Ingame.MainGameManager.instance.RemoveCoinUpdateCallback(OnCoinUpdate);
		Ingame.MainGameManager.instance.RemoveStatusChangeCallback(OnStatusChange);
	}

	public void UpdateItemButtons()
	{
		// Clears UserItemData and rebuilds the buttons from freshly fetched user items. Unlike
		// Start, empty slots here get no callback.
		UserItemData.Clear();
		for(int i=itemUsing.Count-1; i>=0; --i) {
			// Unity destroys objects at the end of the frame, but itemUsing is cleared now so the
			// new buttons append from slot 1.
			Destroy(itemUsing[i].gameObject);
		}
		itemUsing.Clear ();
		
		UIRoot root = GetComponent<UIRoot>();
		
		UserData.GetData(user=>{
			//Item button
			for(int i=1, sftX=-1; i<=3; ++i)
			{
				MainGameItemButton ui = null;
				
				if(user.items[i-1]==Constant.ITEMID.ITEM_EMPTY || user.items[i-1]==Constant.ITEMID.ITEM_NONE)
					ui = MainGameItemButton.Create(Constant.ITEMID.ITEM_NONE, 
					                               panel_itemButton, null);
				else
					ui = MainGameItemButton.Create(user.items[i-1], 
					                               panel_itemButton, ItemButtonSelected);

				ui.transform.localPosition = new Vector2((ui.size.x*1.3f)*sftX, -root.activeHeight/2+ui.size.y*0.5f+10);
				
				itemUsing.Add(ui);

				Hotkey hotkey = ui.gameObject.GetComponentInChildren<Hotkey>();
				hotkey.functionName = "ButtonHandleClick";
				hotkey.target = ui.gameObject;
				hotkey.key1 = KeyCode.Alpha0 + i;

				++sftX;
			}
		});
	}
	
	/// <summary>
	/// Routes a change by its target status, and any other target is ignored.
	/// </summary>
	void OnStatusChange(Ingame.GameManager.Status from, Ingame.GameManager.Status to)
	{
		switch(to)
		{
		case Ingame.GameManager.Status.Playing: StatusChangeToPlaying(from); break;
		case Ingame.GameManager.Status.Backpack: StatusChangeToBackpack(from); break;
		case Ingame.GameManager.Status.End: StatusChangeToEnd(from); break;

		case Ingame.GameManager.Status.Win: StatusChangeToWin(from); break;
		case Ingame.GameManager.Status.Lose: StatusChangeToLose(from); break;
		case Ingame.GameManager.Status.LoseMission: StatusChangeToLoseMission(from); break;
		}
	}
	/// <summary>
	/// Only a return from Backpack is handled here, which re-shows the backpack button.
	/// </summary>
	void StatusChangeToPlaying(Ingame.GameManager.Status from)
	{
		switch(from)
		{
		case Ingame.GameManager.Status.Backpack:
			{
				btnBackpack.SetActive(true);
				//consume drill
				if(Ingame.GameManager.instance.statusNext == Ingame.GameManager.Status.Win) {
					// The item is applied locally only after the server call reports success.
					Connection.RAMClient.instance.UserItem(Constant.ITEMID.IT103, useItemReponse=>{
						if(useItemReponse.success) PlayerControl.instance.useItem(Constant.ITEMID.IT103);
					});
				}
			}
			break;
		}
	}

	void StatusChangeToBackpack(Ingame.GameManager.Status from)
	{
		//when backpack closed
		var onBackpackClose = new Backpack.OnDialogCloseDelegate(bp=>{
			//backpack is opened only in playing mode
			if(bp == backpack)
			{				
				backpack = null;
				Ingame.MainGameManager.instance.statusCurr = Ingame.GameManager.Status.Playing;
			}

			var isTutorial = bp.isTutorial;
			if(isTutorial)
			{
				Ingame.MainGameManager.instance.statusNext = Ingame.GameManager.Status.Tutorial;
			}
			// Win is kept. Any other value, including the Tutorial assigned just above, becomes
			// Playing.
			if(Ingame.MainGameManager.instance.statusNext != Ingame.GameManager.Status.Win)
			{
				Ingame.MainGameManager.instance.statusNext = Ingame.GameManager.Status.Playing;	
			}
			
			Destroy(bp.gameObject);
			// The item buttons are rebuilt from the current user items after the dialog goes.
			UpdateItemButtons();

			//arrow tutorial
			if(isTutorial)
			{
				// In zone 0, level 2 points at the IT004 button and level 4 at the IT001 button.
				// The maze stays paused until the arrow is tapped, which clicks the item and
				// unpauses. No arrow appears if that item is not in a slot.
				if(GameData.currentZone == 0 && GameData.currentlv == 2)
				{
					MainGameItemButton button = itemUsing.Find(temp => temp.item == Constant.ITEMID.IT004);
					if(button != null)
					{
						MazeGenerator.instance.Pause(true);
						TutorialArrow.Create(panel_popup, button.transform.position, 1, ()=>{
							ItemButtonSelected(button, MainGameButton.ButtonEvent.Click);
							MazeGenerator.instance.Pause(false);
						});
					}
				}
				else if(GameData.currentZone == 0 && GameData.currentlv == 4)
				{
					MainGameItemButton button = itemUsing.Find(temp => temp.item == Constant.ITEMID.IT001);
					if(button != null)
					{
						MazeGenerator.instance.Pause(true);
						TutorialArrow.Create(panel_popup, button.transform.position, 1, ()=>{
							ItemButtonSelected(button, MainGameButton.ButtonEvent.Click);
							MazeGenerator.instance.Pause(false);
						});
					}
				}
			}
		});

		// A dialog opens only when leaving Playing, and statusNext picks a tutorial variant.
		// Otherwise the Item page opens.
		switch(from)
		{
		case Ingame.GameManager.Status.Playing:
		{
			switch(Ingame.MainGameManager.instance.statusNext)
			{
			case Ingame.GameManager.Status.TutorialItem:
				backpack = Backpack.CreateWithItemTutorial(panel_popup, onBackpackClose);
				break;
			case Ingame.GameManager.Status.Backpack:
				backpack = Backpack.CreateWithCompositeTutorial(panel_popup, onBackpackClose);
				break;
			case Ingame.GameManager.Status.TutorialShop:
				backpack = Backpack.CreateWithShopTutorial(panel_popup, onBackpackClose);
				break;
			case Ingame.GameManager.Status.TutorialEquip:
				backpack = Backpack.CreateWithEquipmentTutorial(panel_popup, onBackpackClose);
				break;
			default:
				backpack = Backpack.Create(panel_popup, Backpack.Page.Item, onBackpackClose);
				break;
			}

			btnBackpack.SetActive(false);
		}
			break;
		}
	}
	void StatusChangeToEnd(Ingame.GameManager.Status from)
	{
		// Adopts statusNext as the current status.
		Ingame.MainGameManager.instance.statusCurr = Ingame.MainGameManager.instance.statusNext;
	}

	void StatusChangeToWin(Ingame.GameManager.Status from)
	{
		// The index is 0-based, unlike the displayed level number, and each level gets its own
		// PlayerPrefs key.
		int index = GameData.currentZone*25 + GameData.currentlv;
		string bestTimeKey = string.Format("best key ({0})", index);
		int star = Ingame.MainGameManager.instance.star;

		var goalsMet = MissionControl.instance.UpdategoalResult(0);
		
		float bestTime = 0;
		// With EQ_9 equipped and three stars, one second comes off before comparing, so a time of
		// 40 against a stored 42 saves 39. The float.MaxValue default makes the first win always
		// store its time.
		if(GameData.GetClotSlot(PlayerControl.instance.mainplayer.playerid) == EQ_CLOTH.EQ_9 
		   && star == 3)//yellow cloth
		{
			bestTime = Mathf.Min(Ingame.MainGameManager.instance.timeUse-1, PlayerPrefs.GetFloat(bestTimeKey, float.MaxValue));
		}else{
			bestTime = Mathf.Min(Ingame.MainGameManager.instance.timeUse, PlayerPrefs.GetFloat(bestTimeKey, float.MaxValue));
		}

		PlayerPrefs.SetFloat(bestTimeKey, bestTime);
		PlayerPrefs.Save();
		


		System.Action winUiAction = () => {
			WinUi.Create(panel_popup, Ingame.MainGameManager.instance.timeUse, bestTime, Ingame.MainGameManager.instance.coinCollected, star, true);
		};

		System.Action wheelAction = () => {
			LuckyWheel.WheelMain.Create(panel_popup, wheel=>{
				Destroy(wheel.gameObject);
				winUiAction();
			});
		};
		// The first completion always spins the wheel. A replay spins it only when goals are met.
		// Closing the wheel then shows WinUi.
		if(GameData.lvdone[GameData.currentlv])
		{
			if(goalsMet)
			{
				wheelAction();
			}
			else
			{
				winUiAction();
			}
		}
		else
		{
			wheelAction();
		}

		//UploadScoreToServerWhenWin
		if(goalsMet && (star >= 3))
		{	
			UserData.GetUserDataDelegate get = user=>{
				LocalData.UploadScoreData uploadScore = new LocalData.UploadScoreData();
				uploadScore.userId	= user.userId;
				uploadScore.zoneId	= GameData.currentZone + 1;
				uploadScore.stageId	= GameData.currentlv + 1;
				if(GameData.GetClotSlot(PlayerControl.instance.mainplayer.playerid) == EQ_CLOTH.EQ_9)//yellow cloth
				{
					uploadScore.timeUsed= Ingame.MainGameManager.instance.timeUse - 1;
				}else{
					uploadScore.timeUsed= Ingame.MainGameManager.instance.timeUse;
				}
				
				uploadScore.UploadScore(obj=>{
					Debug.Log("score upload: "+obj);
				});
			};
			UserData.GetData(get);
		}
	}
	
	void StatusChangeToLose(Ingame.GameManager.Status from)
	{
		// Both lose paths spend a heart and hide the item buttons behind the popup.
		GameData.UseHeart();
		LoseUi.Create(panel_popup);
		panel_itemButton.SetActive(false);
	}

	void StatusChangeToLoseMission(Ingame.GameManager.Status from)
	{
		GameData.UseHeart();
		LoseMissionFailUi.Create(panel_popup);
		panel_itemButton.SetActive(false);
	}

	void ButtonPress(GameObject sender)
	{
		buttonOnPress.Add(sender);
	}
	
	void ButtonRelease(GameObject sender)
	{
		buttonOnPress.Remove(sender);
	}

	public override void ButtonHandler (GameObject button)
	{
		// Input is ignored while desui is shown or the maze is paused. Setting Backpack reaches
		// StatusChangeToBackpack through OnStatusChange.
		if(desui.gameObject.active || MazeGenerator.instance.isPause())return;

		switch(button.name)
		{
		case "btnBackpack":
			//open backpack
			if(backpack == null && Ingame.MainGameManager.instance.statusCurr == Ingame.GameManager.Status.Playing)
			{
				Ingame.MainGameManager.instance.statusCurr = Ingame.GameManager.Status.Backpack;
			}
			break;
		}
	}

	void ItemButtonSelected(MainGameButton sender, MainGameButton.ButtonEvent buttonEvent)
	{
		//block control if backpack opened
		if(backpack != null)
			return;

		// The cast holds because this callback is only given to item buttons.
		MainGameItemButton itemButton = (MainGameItemButton)sender;
		switch(buttonEvent)
		{
		case MainGameButton.ButtonEvent.Press:
			buttonOnPress.Add(itemButton.gameObject);
			break;
		case MainGameButton.ButtonEvent.Release:
			buttonOnPress.Remove(itemButton.gameObject);
			break;
		case MainGameButton.ButtonEvent.Click:
			if(itemButton.canUse)
			{
				// After an item is used, every button is rebuilt so the slots reflect the new
				// inventory.
				itemButton.UseItem();
				UpdateItemButtons();
			}
			break;
		}
	}

	void OnCoinUpdate(int value)
	{
		coinObj.coin = value;
	}

	/// <summary>
	/// Checks every 0.04 s that the pointer stays inside SELECT_CHAR_AREA. The countdown from 0.25
	/// takes seven waits, about 0.28 s, and leaving the area cancels the selection.
	/// </summary>
	IEnumerator HoldSelectCharacter()
	{
		bool success = true;
		float holdTime = 0.25f;
		while(holdTime > 0)
		{
			if(!SELECT_CHAR_AREA.Contains(Input.mousePosition))
			{
				success = false;
				break;
			}
			yield return new WaitForSeconds(0.04f);
			holdTime -= 0.04f;
		}
		if(success)
		{
			OnCharacterSelectTrigger();
		}else{
			Debug.Log("cancelled character select");
		}

		selectCharacterTrigger = null;
	}

	
	public void OnCharacterSelectTrigger()
	{
		// The fan opens only for a living player in normal state, while unpaused, and when no fan
		// is already open.
		if(!PlayerControl.instance.mainplayer.alive ||
		   PlayerControl.instance.mainplayer.state != Player.PLAYERSTATE.NORMAL ||
		   MazeGenerator.instance.isPause() || buttonSelectChar != null)return;

		Debug.Log("Trigger character select");

		Player mainPlayer = FindObjectOfType<Player>();
		Vector3 playerUiCenter = new Vector3(
			SELECT_CHAR_AREA.center.x-Screen.width/2, 
			SELECT_CHAR_AREA.center.y-Screen.height/2, 0);
		// Spreads the buttons over a half circle with step PI/(n-1). Four characters sit 60
		// degrees apart from left (i=0) to right, arcing upward. Max(1, …) keeps a single
		// character from dividing by zero.
		float angle = Mathf.PI / Mathf.Max(1, playerAvaible.Length-1);
		buttonSelectChar = new MainGameCharactSelectButton[playerAvaible.Length];
		for(int i=0; i<playerAvaible.Length; ++i)
		{
			var button = MainGameCharactSelectButton.Create(playerAvaible[i], mainPlayer.playerid == playerAvaible[i],
			                                                panel_characterSelect, CharacterButtonSelected);
			// Since the area's centre lies half a width from xMin, the radius equals half the area
			// width plus one button width, for example 90 + 100 = 190.
			Vector3 buttonXY = new Vector3(SELECT_CHAR_AREA.xMin - button.size.x - Screen.width/2, SELECT_CHAR_AREA.center.y-Screen.height/2, 0);

			float radius = Vector3.Distance(playerUiCenter, buttonXY);
			buttonXY.x = playerUiCenter.x - Mathf.Cos(i*angle) * radius;
			buttonXY.y = playerUiCenter.y + Mathf.Sin(i*angle) * radius;

			button.transform.localPosition = buttonXY;
			buttonSelectChar[i] = button;
			// While the fan is open, its buttons keep isButtonPressing true.
			buttonOnPress.Add(button.gameObject);
		}
	}

	/// <summary>
	/// Performs the same teardown as a click in CharacterButtonSelected and does nothing when no
	/// fan is open.
	/// </summary>
	public void RemoveCharacterSelector()
	{
		if(buttonSelectChar == null)return;
		for(int i=buttonSelectChar.Length-1; i>=0; --i)
		{
			buttonOnPress.Remove(buttonSelectChar[i].gameObject);
			Destroy(buttonSelectChar[i].gameObject);
		}
		buttonSelectChar = null;
	}

	void CharacterButtonSelected(MainGameButton sender, MainGameButton.ButtonEvent buttonEvent)
	{
		MainGameCharactSelectButton charButton = (MainGameCharactSelectButton)sender;
		switch(buttonEvent)
		{
		case MainGameButton.ButtonEvent.Click:
			// The character changes only when another one is picked, and the fan closes either
			// way.
			if(!charButton.selected)
			{
				PlayerControl.instance.ChangeCharater(charButton.charId);
				Debug.Log("select character: "+charButton.charId);
			}
			for(int i=buttonSelectChar.Length-1; i>=0; --i)
			{
				buttonOnPress.Remove(buttonSelectChar[i].gameObject);
				Destroy(buttonSelectChar[i].gameObject);
			}
			buttonSelectChar = null;
			break;
		}
	}
}
