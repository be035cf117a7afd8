/*
 * Runs the level-select map for one zone. Awake loads the saved zone's prefab under the map
 * sprite, starts a heart countdown that refreshes every second, and selects level 0. Start marks
 * finished doors, makes the first unfinished level current, and either shows a locked-zone notice
 * or lets the doors open. Update then steps an integer state: 0 waits for the doors and zooms the
 * camera, 1 waits for the map pan, 2 walks the character and runs the first-time tutorial, 3 opens
 * the level popup and starts the Facebook fetches, and 4 allows dragging. The zone, menu, mail,
 * backpack and heart handlers act only in state 4, and popupShowing blocks dragging while their
 * dialogs are open.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Linq;

using Plugins.FBConnect;

using Popup;
using BackpackModule;

public class MapControl : MonoBehaviour
{
	/// <summary>
	/// Current step of the state machine in Update, from 0 to 4. Each UpdateStateN method sets the
	/// next value itself.
	/// </summary>
	public int state = 0;

	/// <summary>
	/// Fraction of the current door's local position by which the map is shifted toward it. For
	/// example, a door at (200,100) with 0.2 moves the map by (-40,-20).
	/// </summary>
	public float offsetrate =0.2f;
	/// <summary>
	/// Length in seconds of one slot in the random door-opening schedule. With 25 slots and 0.05,
	/// every door has started by 1.25 s.
	/// </summary>
	public float doordelay = 0.05f;

	public Camera uicam;
	public GameObject nextzonebn, backzonebn;
	public UISprite map;
	public UILabel hearttext, heartTimeText, starttext;
	public UILabel destitletext;
	public UILabel title;
	public Map_Zone mz;
	public GameObject character;
	
	public MotionObject mapmotion;
	public MotionObject charmotion;
	/// <summary>
	/// Highest zone index. Zones run from 0 to 3, and the next-zone button is hidden at this value.
	/// </summary>
	const int MAX_ZONE = 3;
	/// <summary>
	/// Static, so the value carries over scene reloads. When it is false, Start snaps the camera
	/// and the map to their final view without animating.
	/// </summary>
	public static bool zoom = true;
	/// <summary>
	/// Static. While it is true, the character stays hidden until UpdateState2 walks it from the
	/// previous door to the current one and clears the flag.
	/// </summary>
	public static bool walkanim = false;

	public static MapControl instance;

	public Map_PopUp popup;
	/// <summary>
	/// Final orthographic size. Awake starts the camera at 1.5 and state 0 shrinks it down to this
	/// value.
	/// </summary>
	private float targetcmsize = 1.0f;

	/// <summary>
	/// True between mouse-down and mouse-up in state 4. The map is dragged only while it is set.
	/// </summary>
	bool move =false;

	[SerializeField]
	GameObject btnFbNotification = null, btnBackpack = null;

	[SerializeField]
	GameObject popupPanel = null, newMailNotification = null;

	/// <summary>
	/// Set while a dialog opened from this class is up, and checked by UpdateState4 to freeze map
	/// dragging.
	/// </summary>
	bool popupShowing = false;
	
	/// <summary>
	/// Zone shown by this scene, set only in ChangeMapZone.
	/// </summary>
	int sel_zone;
	/// <summary>
	/// Selected level within the zone, always between 0 and 24 because SetCurrentLv reduces it
	/// modulo 25.
	/// </summary>
	int sel_lv;

	/// <summary>
	/// Offsets added to a door's position to place the character: the R offset for levels 0 to 11,
	/// the L offset for levels 12 and above.
	/// </summary>
	public Vector3 orgcharposR = Vector3.zero;
	public Vector3 orgcharposL = Vector3.zero;

	private Vector3 lastMousePosition;

	/// <summary>
	/// True when the current zone counts as locked. It replaces the door setup with a notice and
	/// stops UpdateState3 from opening the level popup.
	/// </summary>
	bool showPractise = false;

	/// <summary>
	/// Coroutine that waits waitTime seconds and then sets the "open" animator bool on the door at
	/// that index.
	/// </summary>
	private IEnumerator WaitToOpen(float waitTime,int index)
	{	
		yield return new WaitForSeconds(waitTime);
		mz.door[index].anim.SetBool("open",true);

	}

	/// <summary>
	/// Global 1-based level id, for example zone 1, level 3 gives 1*25+3+1 = 29.
	/// </summary>
	public int calLvID(int zoneid,int zonelv)
	{
		return zoneid*25 +zonelv +1;
	}

	/// <summary>
	/// Arrow of the tutorial step now showing. While it is non-null, UpdateState2 does not start
	/// the tutorial again.
	/// </summary>
	BackpackModule.TutorialArrowFull tutorialPopup = null;

	/// <summary>
	/// Countdown that holds state 0. Start sets it only on the zoom path, so without zoom it stays
	/// 0 and state 0 moves on right away.
	/// </summary>
	float totalDelay;
	
	/// <summary>
	/// Hides the level popup and clears popupShowing so the map can be dragged again.
	/// </summary>
	public void ClosePopUP()
	{
		Debug.Log("close popup");
		popup.gameObject.SetActive(false);
		popupShowing = false;
	}

	/// <summary>
	/// Writes the heart count and the refill countdown, waits one second, then starts a new copy of
	/// itself, so it runs for the life of the object. If GetHeart returns non-zero, the labels stay
	/// as they are but the loop goes on.
	/// </summary>
	IEnumerator HeartTimer ()
	{
		int heart = 0;
		int second =0;

		if (GameData.GetHeart(out heart, out second) == 0)
		{
			hearttext.text = heart.ToString();
		
			// A zero countdown means no refill is pending. At full hearts the timer is hidden;
			// otherwise it shows 00:00.
			if (second == 0)
			{
				if (heart == Constant.Heart.HEART_MAX)
				{
					heartTimeText.gameObject.SetActive(false);
					// The numeric format has no effect on string arguments, so the text becomes
					// "--:--".
					heartTimeText.text = string.Format("{0:00}:{1:00}","--","--");
				}
				else
				{
					heartTimeText.gameObject.SetActive(true);
					heartTimeText.text = string.Format("{0:00}:{1:00}","00","00");
				}
			}
			else
			{
				// For example, 125 seconds gives "02:05".
				heartTimeText.text = string.Format("{0:00}:{1:00}",Mathf.FloorToInt(second/60),second%60);
			}
		}
		yield return new WaitForSeconds(1);

		StartCoroutine(HeartTimer());
	}

	/// <summary>
	/// GameData.init runs before any GameData read. ChangeMapZone must finish here, before Start,
	/// because Start uses mz, character and sel_zone.
	/// </summary>
	void Awake()
	{
		instance = this;
		GameData.init();
		StartCoroutine(HeartTimer());
		int totalStar = 0;
		if (GameData.GetTotalStar(out totalStar) == 0)
		{
			starttext.text = totalStar.ToString();
		}

		ChangeMapZone(GameData.GetCurrentZone());
		// Loads sel_zone's per-level arrays, such as lvdone and lvstar, which Start reads.
		GameData.GetDataFromZone(sel_zone);

		// The camera starts zoomed out at 1.5, and UpdateState0 later brings it down to
		// targetcmsize.
		uicam.orthographicSize = 1.5f;
		targetcmsize = 1.0f;
		state = 0;
		popup.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Takes a global or a zone-relative level and reduces it modulo 25, so 53 becomes 3. It places
	/// the character beside that door and stores the zone and level with GameData.UpdateCurrentlv.
	/// </summary>
	void SetCurrentLv(int lv_)
	{		
		sel_lv = lv_ %25;
		
		if(sel_lv <12)
		{
			character.transform.localPosition = mz.door[sel_lv].transform.localPosition + orgcharposR;
		}
		else
		{
			character.transform.localPosition = mz.door[sel_lv].transform.localPosition + orgcharposL;
		}
		
		// With walkanim set, the character stays hidden until UpdateState2 shows it and walks it.
		if(!walkanim){
			character.SetActive (true);
		}
		GameData.UpdateCurrentlv(sel_zone,sel_lv);
		
	}

	// Use this for initialization
	void Start()
	{
		// Zone 0 has no back button and MAX_ZONE has no next button.
		switch(sel_zone)
		{
		case 0:
			backzonebn.SetActive(false);
			nextzonebn.SetActive(true);
			break;
		case MAX_ZONE:
			backzonebn.SetActive(true);
			nextzonebn.SetActive(false);
			break;
		default:
			backzonebn.SetActive(true);
			nextzonebn.SetActive(true);
			break;
		}

		bool havecurr = false;
		int doneCount = 0;

		// First guess: the zone counts as locked only if none of its levels are done.
		showPractise = Array.TrueForAll<bool>(GameData.lvdone, delegate(bool done) {
			return !done;
		});
		// Zone 0 is never locked. Any other zone is unlocked only when every level of the previous
		// zone is done and that zone has at least needStar stars; this result replaces the first
		// guess.
		if( GameData.GetCurrentZone() == 0 )
		{
			showPractise = false;
		}
		else
		{
			int currZone = GameData.GetCurrentZone();
			
			// Loads the previous zone's arrays for a moment. The reload at the end of this branch
			// restores the current zone's arrays for the door loop.
			GameData.GetDataFromZone(currZone-1);
			
			
			// ceil(25 * 2.25) = ceil(56.25) = 57.
			int needStar = Mathf.CeilToInt(25 * 2.25f);
			
			int prevZoneStar =0;
			GameData.GetZoneStar(currZone-1,out prevZoneStar);
			
			if( Array.TrueForAll<bool>(GameData.lvdone, delegate(bool done) {
				return done;
			}) && prevZoneStar >= needStar)
			{
				showPractise = false;
			}
			else
			{
				showPractise = true;
			}

			GameData.GetDataFromZone(currZone);
		}
		
		if( showPractise )
		{
			// Star count shown in the notice. For zone 2 it is 1*25 + 57 = 82; for zone 1 it is
			// 57.
			int NeedStarValue = Mathf.Max(0,GameData.GetCurrentZone() -1) * 25 + Mathf.CeilToInt(25 * 2.25f);

			PractiscMorePopup.Create(map.transform.parent.gameObject, string.Format(GameData.GetTranslate("{0} stars and finish previous zone to unlock this zone."),NeedStarValue),
			                         delegate(PopupDialog dialog) {
				GameObject.Destroy(dialog.gameObject);
			});
			
		}
		else
		{
			// for maplogic design
			for (int i = 0; i < GameData.lvdone.Length; i++)
			{
				// Each finished level gets an opened door showing its stars. The first unfinished
				// level becomes the current door and the character's position.
				if (GameData.lvdone [i])
				{
					Debug.Log ("Opened" + GameData.lvstar [i]);
					mz.door [i].Opened ();
					mz.door [i].SetStar (GameData.lvstar [i]);
					doneCount++;
				}
				else if ((!GameData.lvdone [i]) && (!havecurr))
				{
					mz.door [i].OpenCurrent ();
					SetCurrentLv (i);
					havecurr = true;
				}

			}
		}
		

		if (GameData.lvdone.Length == doneCount && sel_zone != MAX_ZONE)
		{			
			nextzonebn.SetActive (true);
		}

		// The mail badge starts hidden, and the callbacks below may turn it on later.
		newMailNotification.SetActive (false);
		
		// check if invite received
		LocalData.BreakRecordData.GetNumber(
			delegate(int number) {
				// Shows the badge if there is a positive break-record count or a pending heart
				// notification. The key is deleted so the notification shows only once; otherwise
				// the badge depends on the new-invite count.
				if (number > 0 || PlayerPrefs.HasKey("HEART NOTIFICATION"))
				{
					PlayerPrefs.DeleteKey("HEART NOTIFICATION");
					PlayerPrefs.Save();
					
					// trigger notification
					if (newMailNotification != null)
						newMailNotification.SetActive(true);


				}
				else
				{
					LocalData.UserData.NumOfNewInvite(delegate(int count) {
							// trigger notification
							if (count > 0)
								newMailNotification.SetActive(true);
					});
				}
			
		});

		// Makes sure the level popup starts hidden and popupShowing starts false.
		ClosePopUP ();

		// Without zoom the camera and map jump straight to their final view. UpdateState0 then
		// skips to state 2 once totalDelay has elapsed.
		if (!zoom)
		{
			uicam.orthographicSize = targetcmsize;
			// Applies at once the same offsetrate shift toward the current door that state 0
			// animates on the zoom path.
			mapmotion.transform.localPosition -= mz.door [GameData.currentlv].transform.localPosition * offsetrate;
			
			for(int i=0;i<25;i++)
			{
				// Sets each door's first child to full scale and turns off its animator, so the
				// doors show their final look without animating.
				mz.door [i].transform.GetChild (0).transform.localScale = new Vector3(1.0f,1.0f,1.0f);
				mz.door [i].anim.enabled = false;
			}
		}
		else
		{
			for(int i=0;i<25;i++)
			{
				// Doors open in random order within 25 * doordelay. totalDelay holds state 0 until
				// the last door can have started opening.
				float delaytime = UnityEngine.Random.Range(0,25) * doordelay;
				totalDelay = 25 * doordelay;
				StartCoroutine(WaitToOpen(delaytime,i));
			}
		}		
		MajorAudio.SetFollowing (transform);
		MajorAudio.PlayBGM (Constant.SoundTrack.MainMenuBG);
	}	
	/// <summary>
	/// Sets the title for zone ids 0 to 3. Any other id returns before anything is loaded, which
	/// leaves mz and character as they were.
	/// </summary>
	public void ChangeMapZone(int zoneid)
	{	
		sel_zone = zoneid;		
		switch(sel_zone)
		{
		case 0:
			title.text = GameData.GetTranslate("GrassLand");
			break;
		case 1:
			title.text = GameData.GetTranslate("IceCave");
			break;
		case 2:
			title.text = GameData.GetTranslate("LavaLegion");
			break;
		case MAX_ZONE:
			title.text = GameData.GetTranslate("Drilpharsem");
			break;
		default:
			return;
		}
		
		// The prefab number is one above the zone index, so zone 2 loads "prefabs/Map/zone_3".
		Map_Zone zonePrefab = Resources.Load<Map_Zone>("prefabs/Map/zone_" +(sel_zone +1));
		GameObject go = NGUITools.AddChild (map.gameObject,zonePrefab.gameObject);
		mz=go.GetComponent<Map_Zone>();
		// Searches inactive children as well. The prefab needs a child named "character" to rebind
		// character and charmotion.
		Transform[] transforms = mz.GetComponentsInChildren<Transform>(true);
		Transform characterTran = System.Array.Find<Transform>(transforms,delegate(Transform child) {
			return (child.name == "character");				
		});
		character =characterTran.gameObject;
		charmotion = characterTran.GetComponent<MotionObject>();

		
		// zoneid*25 modulo 25 is 0, so this always selects the zone's first level.
		SetCurrentLv(zoneid*25);
	}
	/// <summary>
	/// Checks the backpack first. If more slots are used than its size, it shows a message, then
	/// the backpack page, and clears the cached user and item data when that closes. Otherwise it
	/// goes by hearts: with any heart it loads MainGame; with none it shows a Facebook request
	/// popup if logged in, or NoLifePopup if not.
	/// </summary>
	public void Play(){
		UserData.GetData (delegate(UserData user) {
			UserItemData.GetItemDatas (delegate(UserItemData[] items) {
				// The test is strictly greater than, so a backpack that is exactly full still lets
				// the player play.
				if (UserData.BackpackSlotUsing(items) > user.backPackSize)
				{
					PractiscMorePopup.Create(popup.gameObject, GameData.GetTranslate("Your backpack is full.  Please clear you backpack first."),
					                         delegate(PopupDialog dialog) {
						GameObject.Destroy(dialog.gameObject);
						
						BackpackModule.Backpack.Create(popup.gameObject, BackpackModule.Backpack.Page.Item, delegate(BackpackModule.Backpack bp) {
							
							GameObject.Destroy(bp.gameObject);
							UserData.Clear();
							UserItemData.Clear();
							
						});
						
					});
				}
				else
				{
					int heart = 0;
					int second = 0;
					
					GameData.GetHeart(out heart, out second);
					if (heart > 0)
					{
						// Stores the chosen zone and level before the scene changes.
						GameData.UpdateCurrentlv (sel_zone, sel_lv);
						MotionManager.Clear ();
						Application.LoadLevel ("MainGame");
					}
					else if (FBInterface.IsLogin())
					{
						LoadingPopup loadingPopup = LoadingPopup.Create(gameObject, "Loading...", delegate(PopupDialog popupDialog) {
							GameObject.Destroy(popupDialog.gameObject);
						});
						
						
						FBInterface.GetAppRequests(delegate(FBAppRequest[] requests) {
							
							loadingPopup.Dismiss();
							
							FBHeartHandle[] fbHandle = FBHeartHandle.Convert(requests);
							
							// check if heart received
							if (Array.Exists<FBHeartHandle>(fbHandle, delegate(FBHeartHandle handle) {
								// A pending gift opens the Message popup; if there is none, the
								// Ask popup opens instead.
								return (handle.type == FBHeartHandle.Type.GIFT);
							}))
							{
								FbRequestPopup.Create(gameObject, FbRequestPopup.PopupType.Message, delegate(PopupDialog fBrequestDialog) {
									GameObject.Destroy(fBrequestDialog.gameObject);
								});
							}
							else
							{
								FbRequestPopup.Create (gameObject, FbRequestPopup.PopupType.Ask, delegate(PopupDialog fBrequestDialog) {
									GameObject.Destroy (fBrequestDialog.gameObject);
								});
							}
						});
						
					}
					else
					{
						NoLifePopup.Create(gameObject, delegate(PopupDialog dialog) {
							GameObject.Destroy(dialog.gameObject);
						});

					}
				}
			});	
		});	
	}

	/// <summary>
	/// Door numbers are 1-based, so lv 5 selects sel_lv 4.
	/// </summary>
	public void SelLevel(int lv)
	{	
		Debug.Log("SelLevel:"+(lv-1)+" current:"+sel_lv );
		SetCurrentLv(lv-1);
		showpopup();
	}
	
	public void backtomainmenu()
	{
		if (state != 4)
			return;
		
		MotionManager.Clear ();
		Application.LoadLevel("MainMenu");
		
	}

	/// <summary>
	/// Fills the popup for sel_lv. stageNum is the global 1-based id, so zone 1, level 4 gives 30.
	/// </summary>
	public void showpopup()
	{
		popupShowing = true;
		popup.zoneNum = GameData.GetCurrentZone() +1;
		popup.stageNum = (GameData.GetCurrentZone() *25 +sel_lv +1);
		popup.bestTime = GameData.besttime[sel_lv];
		popup.SetStar(GameData.lvstar[sel_lv]);

		popup.gameObject.SetActive(true);
		MissionControl.instance.init();
		destitletext.text = LangueControl.GetTargetContent(GameData.currentZone,GameData.currentlv);
		Debug.Log("showpopup");
	}

	/// <summary>
	/// Waits for totalDelay to run out. Without zoom it moves straight to state 2. With zoom it
	/// shrinks the camera each frame, then snaps to the target and starts the map pan (state 1), or
	/// skips the pan (state 2) if currentlv is beyond 24.
	/// </summary>
	void UpdateState0()
	{
		totalDelay -= Time.deltaTime;
		if (totalDelay > 0)
		{
			return;
		}

		if (!zoom)
		{
			state = 2;
			return;
		}
		
		// The lerp aims at 0.9, below the 1.0 target, so the size crosses the target in finite
		// time. A lerp aimed at exactly 1.0 would only approach it.
		uicam.orthographicSize = Mathf.Lerp(uicam.orthographicSize,0.9f,1.5f * Time.deltaTime);
		if (uicam.orthographicSize <=targetcmsize)
		{
			uicam.orthographicSize = targetcmsize;
			state = 1;
			if(GameData.currentlv <=24){
				// Pans the map by the same offsetrate shift toward the current door that Start
				// applies directly without zoom.
				mapmotion.SetPositionMotion(new Vector3(0,0,0),mapmotion.transform.localPosition - mz.door [GameData.currentlv].transform.localPosition * offsetrate);
			}
			else
			{
				state = 2;
				return;
			}
			
			MotionManager.Add(mapmotion);
			mapmotion.StartMotion();
		}
	}
	
	/// <summary>
	/// Waits until the map pan reports FINISH, then clears MotionManager and moves to state 2.
	/// </summary>
	void UpdateState1()
	{
		if (mapmotion.astate == MOTIONSTATE.FINISH)
		{
			state = 2;
			MotionManager.Clear();
		}
	}
	
	void UpdateState2()
	{		
		if(walkanim)
		{
			character.SetActive (true);
			// Level 0 has no previous door, so the character just appears. Both ends of the walk
			// use the offset chosen by the current level.
			if(sel_lv>0)
			{		
				Vector3 offset = Vector3.zero;
				if(sel_lv <12)
				{
					offset = orgcharposR;
				}
				else
				{
					offset = orgcharposL;
				}
				
				Vector3 fromPosition = mz.door[sel_lv-1].transform.localPosition + offset;
				Vector3 toPosition = mz.door[sel_lv].transform.localPosition + offset;
				
				charmotion.SetPositionMotion(fromPosition,toPosition);
				charmotion.StartMotion();
			}
			walkanim=false;			
			
		}


		// The tutorial runs once per device and is marked by the "maptutorial" PlayerPrefs key.
		// While an arrow is showing, state stays at 2. If the key is already set, the code goes
		// straight to state 3.
		if (tutorialPopup == null && !PlayerPrefs.HasKey("maptutorial"))
		{
			// The lambdas share index, and each Create call reads actions[index++] when it runs.
			// The first arrow gets actions[0], actions[0] gets actions[1], and so on, until
			// actions[3] saves the key and moves to state 3.
			int index = 0;
			System.Action[] actions = null;

			actions = new System.Action[] {
				() => {
					tutorialPopup = TutorialArrowFull.Create(
						btnBackpack.gameObject,
						starttext.transform.position,
						1.5f,
						GameData.GetTranslate("maptutorial2"),
						actions[index++]);
				}
				,() => {
					tutorialPopup = TutorialArrowFull.Create(
						btnBackpack.gameObject,
						btnFbNotification.transform.position,
						1.5f,
						GameData.GetTranslate("maptutorial3"),
						actions[index++]);
				}
				,() => {
					tutorialPopup = TutorialArrowFull.Create(
						btnBackpack.gameObject,
						btnBackpack.transform.position,
						1.5f,
						GameData.GetTranslate("maptutorial4"),
						actions[index++]);
				}
				,() => {
					PlayerPrefs.SetInt("maptutorial", 1);
					PlayerPrefs.Save();

					state = 3;
					tutorialPopup = null;

				}
			};

			tutorialPopup = TutorialArrowFull.Create(
				btnBackpack.gameObject,
				hearttext.transform.position,
				1.5f,
				GameData.GetTranslate("maptutorial1"),
				actions[index++]);
		}
		else if (tutorialPopup == null)
		{
			state = 3;
		}
		
		return;
	}

	/// <summary>
	/// After the character's motion finishes, it opens the level popup unless the zone is locked,
	/// starts the Facebook fetches when logged in, and moves to state 4 in the same frame. The
	/// fetch callbacks arrive later.
	/// </summary>
	void UpdateState3()
	{
		if(charmotion.astate == MOTIONSTATE.FINISH)
		{
			if (!showPractise)
			{
				showpopup();
			}

			if (FB.IsLoggedIn)
			{
				Action<LocalData.FriendTopStageData[]> topFdStageDataDelegate = delegate(LocalData.FriendTopStageData[] stages) {
					
					Comparison<LocalData.FriendTopStageData> comparison = delegate (LocalData.FriendTopStageData x, LocalData.FriendTopStageData y){
						// sort by stage first
						int result = x.zoneId.CompareTo(y.zoneId);
						if (result == 0) result = x.stageId.CompareTo(y.stageId);
						
						return result;
					};
					
					// Sorts by zone and then by stage, so each stage's entries sit next to each
					// other.
					Array.Sort(stages, comparison);
					
					// Walks through the groups: stageId tracks the current stage (1-based) and
					// friendIndex counts its friends. Only the first three friends per stage go on
					// door stageId-1. For example, stages 3,3,3,3,5 give door 2 three images and
					// door 4 one.
					int stageId = 0;
					int friendIndex = 0;
					
					foreach(LocalData.FriendTopStageData data in stages)
					{
						if (data.stageId > stageId)
						{
							stageId = data.stageId;
							friendIndex = 0;
						}
						
						if (friendIndex < 3)
						{
							mz.door[stageId-1].SetFriendImage(friendIndex, data.fbId);
							++friendIndex;
						}
					}
				};
				
				FBInterface.FriendListDelegate friendListCallback = delegate(Plugins.FBConnect.FBFriend[] friends) {
					string [] ids = new string[friends.Length];
					for (int i=0; i<ids.Length; i++)
					{
						ids[i] = friends[i].id;
					}
					
					// Asks for the top stages in the current zone, passing it as a 1-based number.
					LocalData.FriendTopStageData.GetFriendTopStage(GameData.GetCurrentZone() + 1, ids, topFdStageDataDelegate);
				};
				
				FBInterface.GetFriendList (friendListCallback);
				
				PopupDialog.DialogDidDismissDelegate receivedHeartPopCallback = delegate(PopupDialog dialog) {
					GameObject.Destroy(dialog.gameObject);
				};
				
				FBInterface.GetAppRequestDelegate requestCallback = delegate(FBAppRequest[] requests) {

					FBHeartHandle[] gift;
					FBHeartHandle[] invite;
					
					// Splits the requests into invites and gifts and deletes each gift request.
					// The heart notice checks the invite list.
					FBHeartHandle.RedundanceProcress(FBHeartHandle.Convert(requests),out invite,out gift);
					
					foreach(FBHeartHandle handle in gift)
					{
						FBInterface.DeleteAppRequest(handle.requestId, delegate(bool success) {
							Debug.Log (string.Format("delete request from {0} {1}",handle.requestId, success));
						});
					}
					
					// check if heart received
					if (Array.Exists<FBHeartHandle>(invite, delegate(FBHeartHandle handle) {
						return (handle.type == FBHeartHandle.Type.GIFT);
					}))
					{
						PractiscMorePopup.Create(popupPanel, GameData.GetTranslate("Your friend has sent you a heart."), receivedHeartPopCallback);
					}
				};
				
				
				FBInterface.GetAppRequests(requestCallback);
			}
			state = 4;
		}
	}

	/// <summary>
	/// Each frame of a drag adds the mouse delta to the map, one axis at a time. An axis moves only
	/// if its new value stays inside x (-420,390) or y (-160,200); for example, x at 380 dragged by
	/// +20 is rejected, not clamped. lastMousePosition is updated anyway.
	/// </summary>
	void UpdateState4()
	{
		if(Input.GetMouseButtonDown(0))
		{
			lastMousePosition = Input.mousePosition;
			move = true;
		}
		else if(Input.GetMouseButtonUp(0))
		{
			move = false;
		}
		else if(move && (!popupShowing) ) 
		{
			Vector3 difpos = Input.mousePosition - lastMousePosition;
			float xpos = map.gameObject.transform.localPosition.x+difpos.x;

			if(xpos < 390 && xpos > -420)
				map.gameObject.transform.localPosition +=new Vector3(difpos.x,0,0);
			
			float ypos = map.gameObject.transform.localPosition.y+difpos.y;
			
			if(ypos >-160 && ypos < 200)
				map.gameObject.transform.localPosition +=new Vector3(0,difpos.y,0);
			
			lastMousePosition = Input.mousePosition;
		}
	}

	// Update is called once per frame
	void Update()
	{
		switch(state)
		{
		case 0:
			UpdateState0();
			break;
		case 1:
			UpdateState1();
			break;
		case 2:
			UpdateState2();
			break;
		case 3:
			UpdateState3();
			break;
		case 4:
			UpdateState4();
			break;
		}
	}
	
	/// <summary>
	/// Clamps the target zone to 0..MAX_ZONE and reloads the Map scene only if the result differs
	/// from sel_zone. At zone 3 it does nothing.
	/// </summary>
	public void nextzone()
	{
		if (state != 4)
			return;
		
		GameData.currentZone = Mathf.Clamp(GameData.currentZone +1,0,MAX_ZONE);

		if (GameData.currentZone != sel_zone)
		{
			MotionManager.Clear ();

			Application.LoadLevel("Map");
		}
	}
	
	public void backzone()
	{
		if (state != 4)
			return;

		GameData.currentZone = Mathf.Clamp(GameData.currentZone -1,0,MAX_ZONE);
		
		if (GameData.currentZone != sel_zone)
		{
			MotionManager.Clear ();

			Application.LoadLevel("Map");
		}
	}

	/// <summary>
	/// Opens the mail dialog. Closing it clears the badge and popupShowing.
	/// </summary>
	void ButtonFbNotification(GameObject goButton)
	{
		if (state != 4)
			return;

		popupShowing = true;
		
		MapMailPopup.Create(popupPanel.gameObject, delegate(PopupDialog dialog) {
			GameObject.Destroy(dialog.gameObject);

			popupShowing = false;
			newMailNotification.SetActive(false);

		});

	}

	void ButtonBackpack(GameObject goButton)
	{
		if (state != 4)
			return;

		popupShowing = true;

		Backpack.Create(uicam.gameObject, Backpack.Page.Item, delegate(Backpack backpack) {
			GameObject.Destroy(backpack.gameObject);
			popupShowing = false;
		});
	}

	/// <summary>
	/// Passes the zone and level as 1-based numbers. It is not limited to state 4 and does not set
	/// popupShowing.
	/// </summary>
	void ButtonLearderboard(GameObject go)
	{
		LearderboardPopup.Create(uicam.gameObject, sel_zone +1, sel_lv + 1, delegate(PopupDialog dialog) {
			GameObject.Destroy(dialog.gameObject);
		});
	}

	public void ButtonHeart()
	{
		if (state != 4)
			return;

		popupShowing = true;

		NoLifeExtPopup.Create(popupPanel, delegate(PopupDialog dialog) {
			GameObject.Destroy(dialog.gameObject);
			popupShowing = false;
		});
	}
}
