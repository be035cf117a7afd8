/*
 * Drives the main menu: routes button clicks to scenes and popups, animates a character walking a
 * node graph with an enemy replaying its path, and, on a fading entry, syncs the stored user id
 * with the server and a social login. Clicks are ignored while buttonStatus is LOADING. The
 * scene-loading buttons set that status and do not reset it, so the menu stays locked until the
 * scene changes. Network steps are chained callbacks that share captured flags and a loading
 * popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Plugins.FBConnect;
using Popup;
using UnityEngine;

public class MainMenuHandler : UIHandler
{
	public override void ButtonHandler(GameObject button)
	{
		if (base.buttonStatus == UIHandler.ButtonStatus.LOADING)
		{
			return;
		}
		switch (button.name)
		{
		case ButtonName.FACEBOOK:
			if (base.buttonStatus != UIHandler.ButtonStatus.LOADING)
			{
				// Closing the loading popup sets continueAccess to false, so a late user-info
				// reply is then ignored.
				bool continueAccess = true;
				LoadingPopup loadingPopup = LoadingPopup.Create(this.goPopup, GameData.GetTranslate("Loading..."), false, delegate(PopupDialog dialog)
				{
					continueAccess = false;
					UnityEngine.Object.Destroy(dialog.gameObject);
				});
				base.buttonStatus = UIHandler.ButtonStatus.LOADING;
				FBInterface.LoginDelegate loginDelegate = delegate(bool success)
				{
					this.btnFb.gameObject.SetActive(!success);
					this.buttonStatus = UIHandler.ButtonStatus.IDLE;
					MonoBehaviour.print("FbLogin >>> " + success);
					if (success)
					{
						loadingPopup = LoadingPopup.Create(this.goPopup, GameData.GetTranslate("Synchronizing data..."), false, delegate(PopupDialog dialog)
						{
							UnityEngine.Object.Destroy(dialog.gameObject);
						});
						// Once login succeeds, the account is bound to the social id and, when the
						// bind succeeds, the returned user id is saved both locally and in the user
						// data before the popup closes.
						LocalData.UserData.BoundFb(FB.UserId, delegate(bool boundSuccess, string userId)
						{
							if (!boundSuccess)
							{
								loadingPopup.Dismiss();
								return;
							}
							UserData.GetData(delegate(UserData user)
							{
								LocalData.UserData.UserId(userId);
								user.userId = userId;
								user.fbId = FB.UserId;
								user.Save(delegate(bool saveSuccess)
								{
									UserData.Clear();
									loadingPopup.Dismiss();
								});
							});
						});
					}
					else
					{
						// On failure the session is logged out and a retry message is shown. The
						// social button stays visible.
						FB.Logout();
						PractiscMorePopup.Create(this.goPopup, GameData.GetTranslate("Cannot connect to facebook. Please try again later."), delegate(PopupDialog dialog)
						{
							UnityEngine.Object.Destroy(dialog.gameObject);
						});
					}
				};
				// The social login starts only after user info arrives. On null info the menu
				// stays locked until the retry message is closed, which resets buttonStatus to
				// IDLE.
				LocalData.UserData.GetUserInfo(delegate(LocalData.UserData info)
				{
					if (continueAccess)
					{
						loadingPopup.Dismiss();
						loadingPopup = null;
						if (info == null)
						{
							PractiscMorePopup.Create(this.goPopup, GameData.GetTranslate("please retry in a better connection"), delegate(PopupDialog dialog)
							{
								UnityEngine.Object.Destroy(dialog.gameObject);
								this.buttonStatus = UIHandler.ButtonStatus.IDLE;
							});
						}
						else
						{
							this.useridlabel.text = info.inviteCode;
							FBInterface.Login(loginDelegate);
						}
					}
				});
			}
			return;
		case ButtonName.NEWS:
		{
			GameObject newsPrefab = Resources.Load<GameObject>("UI/Popup/popup_News");
			NGUITools.AddChild(this.goPopup, newsPrefab);
			Debug.Log(button.name);
			return;
		}
		case ButtonName.STORY:
			base.buttonStatus = UIHandler.ButtonStatus.LOADING;
			// The story intro plays only while the read flag is 0. The flag is set before loading,
			// so later clicks go straight to the map.
			if (GameData.IsReadStory() == 0)
			{
				GameData.SetReadStory();
				Application.LoadLevelAsync("Story");
				return;
			}
			Application.LoadLevelAsync("Map");
			return;
		case ButtonName.CUSTOMIZE_MAZE:
			base.buttonStatus = UIHandler.ButtonStatus.LOADING;
			Application.LoadLevelAsync("GameEditor");
			return;
		case ButtonName.SHOP:
			base.buttonStatus = UIHandler.ButtonStatus.LOADING;
			Application.LoadLevel("Shop");
			return;
		case ButtonName.ACHIEVEMENTS:
			base.buttonStatus = UIHandler.ButtonStatus.LOADING;
			Application.LoadLevel("Achievement");
			return;
		case ButtonName.OPTIONS:
			OptionPopup.Create(this.goPopup, delegate(PopupDialog dialog)
			{
				UnityEngine.Object.Destroy(dialog.gameObject);
			});
			return;
		}
		// Names with no case, such as the character and multiplayer buttons, are only logged.
		Debug.Log(button.name);
	}

	private void Start()
	{
		// The walk starts at a random edge node heading to a random neighbour, so pathNodes needs
		// at least one edge node that has neighbours.
		MainMenu.PathNode[] edgeNodes = Array.FindAll<MainMenu.PathNode>(this.pathNodes, (MainMenu.PathNode node) => node.isEdge);
		this.currNode = edgeNodes[UnityEngine.Random.Range(0, edgeNodes.Length)];
		this.nextNode = this.currNode.neighbours[UnityEngine.Random.Range(0, this.currNode.neighbours.Length)];
		this.SetCharacterPosition(this.currNode.position);
		edgeNodes = null;
		GC.Collect();
		MajorAudio.SetFollowing(base.transform);
		MajorAudio.PlayBGM(Constant.SoundTrack.MainMenuBG);
		Achievement.Login();
		string addonBgName = PlayerPrefs.GetString("ADDBG", string.Empty);
		GameObject addonBg = (GameObject)Resources.Load("AddonBG/" + addonBgName);
		if (addonBg != null)
		{
			NGUITools.AddChild(this.goPopup, addonBg);
		}
		// Without a pending fade, the fade tween is made instant and all account syncing below is
		// skipped. FadeInFinished clears the flag, so later visits to the menu skip syncing.
		if (!GameData.isFadeIn)
		{
			this.fadeInTexture.GetComponent<TweenAlpha>().duration = 0f;
			return;
		}
		if (!LocalData.UserData.HaveUserId())
		{
			bool continueAccess = true;
			// Each Dismiss call in this method runs after continueAccess is cleared. The offline
			// notice therefore appears only if the popup is closed before the info reply.
			LoadingPopup loadingPopup = LoadingPopup.Create(this.goPopup, GameData.GetTranslate("Retrieving data..."), true, delegate(PopupDialog dialog)
			{
				if (continueAccess)
				{
					PractiscMorePopup.Create(this.goPopup, GameData.GetTranslate("offline mode"), delegate(PopupDialog practDialog)
					{
						UnityEngine.Object.Destroy(practDialog.gameObject);
					});
				}
				continueAccess = false;
				UnityEngine.Object.Destroy(dialog.gameObject);
			});
			string userId = LocalData.UserData.UserId();
			// The naming popup is shown after saving when no local id exists, or when the server
			// id differs from the local one.
			bool showNaming = string.IsNullOrEmpty(userId);
			UserData.SaveDelegate saveDelegate = delegate(bool success)
			{
				UserData.Clear();
				loadingPopup.Dismiss();
				if (showNaming)
				{
					InputNamePopup.Create(this.goPopup, delegate(PopupDialog dialog)
					{
						UnityEngine.Object.Destroy(dialog.gameObject);
					});
				}
			};
			LocalData.UserData.GetUserInfo(delegate(LocalData.UserData info)
			{
				string levelName = Application.loadedLevelName;
				// friststart is static, so the news popup opens once per app run, in the MainMenu
				// level.
				if (MainMenuHandler.friststart && levelName.Equals("MainMenu"))
				{
					GameObject newsPrefab = Resources.Load<GameObject>("UI/Popup/popup_News");
					NGUITools.AddChild(this.goPopup, newsPrefab);
					MainMenuHandler.friststart = false;
				}
				if (continueAccess)
				{
					continueAccess = false;
					if (info == null)
					{
						loadingPopup.Dismiss();
					}
					else
					{
						UserData.GetData(delegate(UserData user)
						{
							user.userId = info.userId;
							user.Save(saveDelegate);
							if (user.userId != userId)
							{
								showNaming = true;
							}
						});
					}
				}
			});
			return;
		}
		// With a local id already stored, a logged-in social account is bound again and the
		// returned user id replaces the local and saved ids. A failed bind is ignored.
		Action<bool, string> boundCallback = delegate(bool success, string userId)
		{
			if (!success)
			{
				return;
			}
			UserData.GetData(delegate(UserData user)
			{
				LocalData.UserData.UserId(userId);
				user.userId = userId;
				user.fbId = FB.UserId;
				user.Save(delegate(bool saveSuccess)
				{
					UserData.Clear();
				});
			});
		};
		LocalData.UserData.GetUserInfo(delegate(LocalData.UserData info)
		{
			string levelName = Application.loadedLevelName;
			if (MainMenuHandler.friststart && levelName.Equals("MainMenu"))
			{
				GameObject newsPrefab = Resources.Load<GameObject>("UI/Popup/popup_News");
				NGUITools.AddChild(this.goPopup, newsPrefab);
				MainMenuHandler.friststart = false;
			}
			if (FBInterface.IsLogin())
			{
				LocalData.UserData.BoundFb(FB.UserId, boundCallback);
			}
		});
	}

	private void Update()
	{
		if (FBInterface.IsLogin())
		{
			this.btnFb.gameObject.SetActive(false);
		}
		// Arrival means the distance rounds to 0 at three decimals. A distance of 0.0004 gives 0.4
		// and rounds to 0; 0.0006 rounds to 1, so the walk goes on.
		if (Mathf.Approximately(0f, Mathf.Round(Vector3.Distance(this.tranCharacter.position, this.nextNode.position) * 1000f) / 1000f))
		{
			this.prevNode = this.currNode;
			this.currNode = this.nextNode;
			// Reaching an edge node teleports the character to a different random edge node, so at
			// least two edge nodes are needed.
			if (this.currNode.isEdge)
			{
				MainMenu.PathNode[] edgeNodes = Array.FindAll<MainMenu.PathNode>(this.pathNodes, (MainMenu.PathNode node) => node.isEdge && node != this.currNode);
				this.currNode = edgeNodes[UnityEngine.Random.Range(0, edgeNodes.Length)];
				this.nextNode = this.currNode.neighbours[UnityEngine.Random.Range(0, this.currNode.neighbours.Length)];
				this.SetCharacterPosition(this.currNode.position);
			}
			else
			{
				// An inner node picks a random neighbour other than the one just left. Each inner
				// node therefore needs at least two neighbours, or the list is empty and indexing
				// fails.
				List<MainMenu.PathNode> nextChoices = new List<MainMenu.PathNode>(this.currNode.neighbours);
				nextChoices.Remove(this.prevNode);
				this.nextNode = nextChoices[UnityEngine.Random.Range(0, nextChoices.Count)];
			}
			GC.Collect();
		}
		else
		{
			// MoveTowards moves at most 0.5 units per second and never passes the target, so the
			// arrival test is eventually met.
			Vector3 nextPosition = Vector3.MoveTowards(this.tranCharacter.position, this.nextNode.position, Time.deltaTime * 0.5f);
			this.SetCharacterPosition(nextPosition);
		}
	}

	private void LateUpdate()
	{
		// The enemy replays recorded character positions once more than 50 are queued, so it
		// trails about 50 steps behind. On frames with nothing recorded the queue stays at 50 and
		// the enemy waits.
		if (this.queuePosition.Count > 50)
		{
			Vector3 enemyPosition = this.queuePosition.Dequeue();
			if (Mathf.RoundToInt(100f * (enemyPosition.x - this.tranEnemy.position.x)) / 100f != 0f)
			{
				if (enemyPosition.x < this.tranEnemy.position.x)
				{
					this.tranEnemy.eulerAngles = new Vector3(0f, 0f, 0f);
				}
				else if (enemyPosition.x > this.tranEnemy.position.x)
				{
					this.tranEnemy.eulerAngles = new Vector3(0f, 180f, 0f);
				}
			}
			this.tranEnemy.position = enemyPosition;
			GC.Collect();
		}
	}

	private void SetCharacterPosition(Vector3 pos)
	{
		// Facing changes only when x moves by about 0.005 or more: 0.004 gives 0.4, which rounds
		// to 0, while 0.006 rounds to 1. Moving left sets rotation 0; moving right flips 180
		// degrees on y.
		if (Mathf.RoundToInt(100f * (pos.x - this.tranCharacter.position.x)) / 100f != 0f)
		{
			if (pos.x < this.tranCharacter.position.x)
			{
				this.tranCharacter.eulerAngles = new Vector3(0f, 0f, 0f);
			}
			else if (pos.x > this.tranCharacter.position.x)
			{
				this.tranCharacter.eulerAngles = new Vector3(0f, 180f, 0f);
			}
		}
		this.tranCharacter.position = pos;
		// Every position set here, edge teleports included, is queued for the enemy to replay.
		this.queuePosition.Enqueue(pos);
	}

	public void FadeInFinished()
	{
		UnityEngine.Object.Destroy(this.fadeInTexture.gameObject);
		GameData.isFadeIn = false;
	}

	[SerializeField]
	private UITexture fadeInTexture;

	[SerializeField]
	private UISprite spriteBg;

	[SerializeField]
	private Transform tranCharacter;

	[SerializeField]
	private Transform tranEnemy;

	[SerializeField]
	private Transform btnFb;

	[SerializeField]
	private GameObject goPopup;

	private Queue<Vector3> queuePosition = new Queue<Vector3>();

	[SerializeField]
	private MainMenu.PathNode[] pathNodes;

	private MainMenu.PathNode currNode;

	private MainMenu.PathNode prevNode;

	private MainMenu.PathNode nextNode;

	public GameObject parent;

	public static bool friststart = true;

	public UILabel useridlabel;

	/// <summary>
	/// Matched against the clicked GameObject's name in ButtonHandler.
	/// </summary>
	private struct ButtonName
	{
		public const string STORY = "btnStoryMode";

		public const string SHOP = "btnShop";

		public const string CUSTOMIZE_MAZE = "btnCustomizeMaze";

		public const string CUSTOMIZE_CHARACTER = "btnCustomerizeCharacter";

		public const string MULTIPLAY_MODE = "btnMultiplayMode";

		public const string OPTIONS = "btnOptions";

		public const string ACHIEVEMENTS = "btnAchievements";

		public const string FACEBOOK = "btnFacebook";

		public const string NEWS = "btnNew";
	}
}
