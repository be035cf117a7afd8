/*
 * Shows one hero at a time in the backpack's character page: a 3D preview, skill icons, a level
 * bar and a grid of unlockable head and cloth items. Enabling the page clears every cached field
 * and calls Load, which fetches user, skill, item and slot data one piece at a time through
 * callbacks before building the UI. The left and right switch methods step through a fixed hero
 * order and rebuild through SwitchCharacter, which keeps the cached data and reloads only the
 * preview and the grid. Equip buttons write the chosen slot through GameData and refresh both the
 * preview and the in-game main player. UpgradeLevel spends coins on the next skill level and then
 * reloads the page with the same hero.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using BackpackModule;
using Popup;

namespace BackpackModule {
	public class PageCharacter : BackpackPage
	{
		[SerializeField]
		GameObject[] btnUpLevel;
		[SerializeField]
		PageCharacterUpgradeSkill[] upgradeMaterials;
		[SerializeField]
		UITexture characterTexture;
		[SerializeField]
		UnityEngine.Camera cameraCharacter;
		[SerializeField]
		UILabel labelName;
		[SerializeField]
		UISprite[] spriteUpgradeIcons;
		[SerializeField]
		UISprite spriteExp;
		/// <summary>
		/// One marker per skill level above zero; Load indexes entries 0 to 3, so four are needed.
		/// </summary>
		[SerializeField]
		ExpMarker[] expMarkers;
		[SerializeField]
		UIGrid gridEquip;
		[SerializeField]
		UILabel labelCost;
		[Serializable]
		public class ExpMarker { 
			public UISprite spriteOn;
			public UISprite spriteOff;

			public void SetOn(bool isOn) { 
				spriteOff.gameObject.SetActive(!isOn);
				spriteOn.gameObject.SetActive(isOn);
			}
		}

		/// <summary>
		/// These arrays and userItems double as Load's progress flags: null means not fetched yet,
		/// so Clear sets them to null to force a full refetch.
		/// </summary>
		UserSkillData[] userSkillDatas;
		CompositeSkillData[] compositeSkillDatas;
		EQ_CLOTH[] clothDatas;
		EQ_HEAD[] headDatas;		
		List<BackpackEquipmentButton> buttonEquipment = new List<BackpackEquipmentButton>();
		PLAYERID characterId;
		GameObject characterObject;
		/// <summary>
		/// Seconds left before Update makes its next idle-animation decision; -1 makes the decision
		/// happen on the next frame.
		/// </summary>
		float animationCounter;
		/// <summary>
		/// Holds the most recent equipment detail popup, which the tutorial steps read to find the
		/// popup's description label and confirm button.
		/// </summary>
		BackpackEquipmentDetail detailPopup;
		override public Backpack.Page PAGE_TYPE { get { return Backpack.Page.Character; } }

		/// <summary>
		/// Returns null instead of throwing when characterObject is null, because the
		/// NullReferenceException from GetComponent is caught.
		/// </summary>
		Player player { 
			get { 
				try {
					return characterObject.GetComponent<Player>();
				}catch
				{
					return null;
				}
			}
		}

		override public void ReloadAll() { 
			OnEnable();
		}

		/// <summary>
		/// The preview is instantiated without a parent, so it is not destroyed along with the page
		/// and has to be destroyed here.
		/// </summary>
		void OnDestroy() {
			if(characterObject != null)
				UnityEngine.Object.Destroy(characterObject);
		}

		protected override void OnEnable()
		{
			Clear();
			// At the equip tutorial level, the first hero's head slot is emptied and head CL_13 is
			// unlocked, so the tutorial's second step can find a CL_13 button that is not yet
			// worn.
			if(isTutorial && GameData.currentlv == TUTORIAL_EQUIP)
			{ 
				GameData.SetHeadSlot(PLAYERID.CHA001,EQ_HEAD.CL_NONE);
				GameData.UnlockHeadSlot(EQ_HEAD.CL_13);
			}

			Load();
		}
		void OnDisable()
		{
			Clear();
		}

		const int TUTORIAL_EQUIP = 7;

		void Update() { 
			if(characterObject != null) {
				animationCounter -= Time.deltaTime;
				if(animationCounter < 0)
				{
					// Only unlocked heroes (level above zero) play idle variations, checked every
					// 3 seconds; a locked hero's animation is stopped and rechecked only after 60
					// seconds.
					if(Array.Find(userSkillDatas, skill => skill.playerId == characterId).currentLevel > 0)
					{
						// Random.Range with ints excludes the upper bound, so roll is 0..9 and the
						// Idle2 then Idle1 sequence plays on 4 of 10 ticks (roll is 6..9).
						int roll = UnityEngine.Random.Range(0,10);
						if(roll > 5)
						{
							// Idle2 was set to WrapMode.Once in Load, so the queued Idle1 takes
							// over when it ends and the hero returns to the base idle.
							player.anim.CrossFade(string.Format("{0}_Idle{1}", characterId.ToString(), 2));
							player.anim.CrossFadeQueued(string.Format("{0}_Idle{1}", characterId.ToString(), 1));
						}
						animationCounter = 3;
					}
					else
					{
						player.anim.Stop();
						animationCounter = 60;
					}
				}
			}
		}

		void Clear()
		{
			userSkillDatas = null;
			userItems = null;
			btnUpLevel[0].SetActive(true);
			btnUpLevel[1].SetActive(false);
			foreach(PageCharacterUpgradeSkill material in upgradeMaterials)
			{
				material.Clear();
			}
			
			if(characterObject != null)
			{
				GameObject.Destroy(characterObject);
				characterObject = null;
			}	

			// Resetting to CHA001 means every enable or ReloadAll opens on the first hero;
			// UpgradeLevel saves and restores the id around Clear to keep the current one.
			characterId = PLAYERID.CHA001;
			labelName.text = string.Empty;
			for(int i=buttonEquipment.Count-1; i>=0; --i)
			{
				try
				{
					UnityEngine.Object.Destroy(buttonEquipment[i].gameObject);
				}catch{}
			}			
			buttonEquipment.Clear();
			clothDatas = null;
			headDatas = null;
			// Clearing UserData's cache and user together makes Load fetch the coin balance again
			// instead of reusing an old value.
			UserData.Clear();
			user = null;
		}

		/// <summary>
		/// Unlike Clear, this keeps the fetched user, skill, item and slot data, so Load goes
		/// straight to rebuilding the preview and the equipment grid for the new characterId.
		/// </summary>
		void SwitchCharacter()
		{
			foreach(Transform child in gridEquip.transform)
			{
				UnityEngine.GameObject.Destroy(child.gameObject);
			}
			
			btnUpLevel[0].SetActive(true);
			btnUpLevel[1].SetActive(false);			
			foreach(PageCharacterUpgradeSkill material in upgradeMaterials)
			{
				material.Clear();
			}

			if(characterObject != null)
			{
				GameObject.Destroy(characterObject);
				characterObject = null;
			}		
			labelName.text = string.Empty;
			Load();
		}

		void Load ()
		{
			// Load is a re-entrant chain: each branch fetches one missing piece, stores it, and
			// calls Load again, so the final else runs only once every field is non-null.
			if(user == null)
			{ 
				UserData.GetData(userData => { 
					user =  userData;
					Load();
				});
			}

			else if(compositeSkillDatas == null)
			{
				CompositeSkillData.GetData(list => {
					compositeSkillDatas = list;
					Load();
				});
			}
			else if(userSkillDatas == null) 
			{
				UserSkillData.GetData(skillDatas => { 
					userSkillDatas = skillDatas;
					Load();
				});
			}
			else if(userItems == null) 
			{
				UserItemData.GetItemDatas( items => {
					userItems = items;
					Load();
				});
			}
			else if(characterObject == null)
			{
				// Every Player in the scene except the main player is destroyed before a new
				// preview is spawned, which also removes an earlier preview that was not tracked
				// here.
				Player[] players = UnityEngine.Object.FindObjectsOfType<Player>();
				foreach(Player existing in players)
				{
					if(existing != null && PlayerControl.instance != null && existing != PlayerControl.instance.mainplayer)
						UnityEngine.Object.Destroy(existing.gameObject);
				}			


				// The prefab is picked by the enum's integer value, so each PLAYERID needs a
				// matching Player prefab under Resources.
				GameObject playerPrefab = Resources.Load<GameObject>(string.Format("prefabs/Player/Player{0}", (int)characterId));
				// Viewport point (0.5, 0.1) is horizontally centred near the bottom of the preview
				// camera's view, 5 units in front of it; the half turn about the vertical axis
				// sets which way the model faces.
				characterObject =  GameObject.Instantiate(playerPrefab, 
				                                          cameraCharacter.ViewportToWorldPoint(new Vector3(.5f,.1f,5.0f)),
				                                          Quaternion.Euler(new Vector3(0,180,0))) as GameObject;
				// Gravity is turned off so the physics body stays where it was placed instead of
				// falling out of the camera's view.
				characterObject.rigidbody.useGravity = false;
				var skinnedRenderers = characterObject.GetComponentsInChildren<SkinnedMeshRenderer>();
				foreach(SkinnedMeshRenderer skinnedRenderer in skinnedRenderers)
				{
					skinnedRenderer.quality = SkinQuality.Bone4;
				}
				try
				{
					UnityEngine.Object.Destroy(cameraCharacter.GetComponent<AudioListener>());
				}catch{}
				// Array.Find returns null when no entry matches characterId, so userSkillDatas
				// must hold an entry for every hero that can be shown.
				int currentLevel = Array.Find(userSkillDatas, skill => skill.playerId == characterId).currentLevel;
				if(currentLevel > 0)
				{
					player.anim.CrossFade(string.Format("{0}_Idle{1}", characterId.ToString(), 1));
					// Update queues Idle1 after Idle2, and playing Idle2 only once lets that
					// queued Idle1 take over again.
					player.anim[string.Format("{0}_Idle{1}", characterId.ToString(), 2)].wrapMode = WrapMode.Once;
					animationCounter = 3;
				}
				else
				{
					// A locked hero is drawn as a black silhouette: every material's main texture
					// is replaced, and objects named "shadow" are removed instead of blackened.
					Texture blackTexture = Resources.Load<Texture>("UI/1x1Black");
					var renderers = player.GetComponentsInChildren<Renderer>(true);

					foreach(Renderer textureRenderer in renderers)
					{
						try{
							if(textureRenderer.name == "shadow")
								UnityEngine.Object.Destroy(textureRenderer.gameObject);
							else
							{
								foreach(Material material in textureRenderer.materials)
								{
									material.mainTexture = blackTexture;
								}
							}
						}catch{}
					}

					player.anim.Stop();
					// With -1, Update runs on the next frame, sees level 0, stops the animation
					// again and waits 60 seconds.
					animationCounter = -1;
				}
				// This branch does not wait on a callback, so it continues the chain straight away
				// with the head and cloth slot fetches.
				Load();				
			}
			else if(headDatas == null) 
			{
				GameData.GetUnlockedHeadSlot(heads => { 
					headDatas = heads;
					Load();
				});
			}
			else if(clothDatas == null)
			{
				GameData.GetUnlockedClothSlot(cloths => { 
					clothDatas = cloths;
					Load();
				});
			}
			else
			{
				Constant.CharacterName
					.GetName(characterId, characterName => {
						labelName.text = characterName;
						// Locked heroes get a second line with the stage that unlocks them; a
						// locked hero not listed in the switch gets no hint.
						if(Array.Find(userSkillDatas, skill => skill.playerId == characterId).currentLevel <= 0)
						{
							switch(characterId)
							{
							case PLAYERID.CHA003:
								labelName.text += "\n" + string.Format(GameData.GetTranslate("(Unlock in stage {0})"), 13);
								break;
							case PLAYERID.CHA004:
								labelName.text += "\n" + string.Format(GameData.GetTranslate("(Unlock in stage {0})"), 59);
								break;
							case PLAYERID.CHA005:
								labelName.text += "\n" + string.Format(GameData.GetTranslate("(Unlock in stage {0})"), 34);
								break;
							}
						}
					});
				
				UIAtlas atlas = Resources.Load<UIAtlas>(string.Format("UI/Skill/{0}", characterId.ToString()));
				
				// Only CHA005 shows these values, and icon i reads entry i, so for that hero
				// spriteUpgradeIcons may hold at most four entries.
				float[] cooldowns = new float[]{6f,5f,4f,3f};			
				float[] countdowns = new float[]{1.5f,1f,.8f,.6f};
				for(int i=0; i<spriteUpgradeIcons.Length; ++i)
				{
					spriteUpgradeIcons[i].atlas = atlas;
					// For icon index 0 the sprite name ends in "_skill_1", so the names in the
					// hero's atlas are numbered from 1.
					spriteUpgradeIcons[i].spriteName = string.Format("target_char_{0}_skill_{1}", (int)characterId, i+1);
					spriteUpgradeIcons[i].MakePixelPerfect();
					UILabel[] labels = spriteUpgradeIcons[i].GetComponentsInChildren<UILabel>(true);
					foreach(UILabel label in labels)
					{
						if(characterId == PLAYERID.CHA005)
						{
							switch(label.name)
							{
							case "cooldown":
								label.text = string.Format("{0}s", cooldowns[i]);
								break;
							case "countdown":
								label.text = string.Format("{0}s", countdowns[i]);
								break;
							}
						}
						else
							label.text = string.Empty;
					}
				}

				var compositeSkillData = Array.Find(compositeSkillDatas, skill => skill.playerId == characterId);
				var userData = Array.Find(userSkillDatas, skill => skill.playerId == characterId);
				var expScale = Vector3.one;
				// Level 4 is shown as a full bar and level 0 as an empty one; for the levels in
				// between the bar scale is worked out below.
				if(userData.currentLevel == 4)
				{
					expScale.x = 1;
					for(int i=0; i<4; ++i)
					{
						expMarkers[i].SetOn(true);
					}
				}
				else if(userData.currentLevel == 0)
				{
					expScale.x = 0;
					for(int i=0; i<4; ++i)
					{
						expMarkers[i].SetOn(false);
					}
				}
				else
				{
					bool haveEnoughForNextLevel = true;
					// The cost shown is for the next level, e.g. level 2 shows GetCost(3).
					int cost = compositeSkillData.GetCost(userData.currentLevel + 1);

					haveEnoughForNextLevel &= user.coin >= cost;

					for(int i=0; i<4; ++i)
					{
						expMarkers[i].SetOn(userData.currentLevel >= i+1);
					}


					// For CHA001 and CHA003, level 3 is treated as the top level: the achievement
					// is reported, the cost reads "---" and the first button is shown instead of
					// the second.
					if((characterId == PLAYERID.CHA001 && userData.currentLevel == 3) || (characterId == PLAYERID.CHA003 && userData.currentLevel == 3)) {
						Achievement.SkillReachMax(characterId);
						haveEnoughForNextLevel = false;
						labelCost.text = "---";
						btnUpLevel[0].SetActive(!haveEnoughForNextLevel);
						btnUpLevel[1].SetActive(haveEnoughForNextLevel);
					}else {
						labelCost.text = cost.ToString();
						btnUpLevel[0].SetActive(false);
						btnUpLevel[1].SetActive(true);
					}
					
					// Level 1 gives scale 0, level 2 gives about 0.33 and level 3 about 0.67, so
					// the bar fills over three steps from level 1.
					expScale.x = (userData.currentLevel - 1)/ 3.0f;
				}
				spriteExp.transform.localScale = expScale;

				// Slots from a previous build are removed first; Destroy takes effect at the end
				// of the frame, which is one reason RepositionGrid waits a frame.
				foreach(Transform child in gridEquip.transform)
				{ 
					UnityEngine.GameObject.Destroy(child.gameObject);
				}
				UIScrollView scrollView = gridEquip.transform.parent.GetComponent<UIScrollView>();
				UnityEngine.GameObject equipBackground = Resources.Load<GameObject>("prefabs/Item/BackpackEquipmentBg"); 

				foreach(EQ_HEAD head in headDatas) 
				{
					GameObject slot = NGUITools.AddChild(gridEquip.gameObject, equipBackground);
					// New slots start far off to the right and stay out of view until
					// RepositionGrid lays out the grid.
					slot.transform.localPosition = Vector3.right * 5000.0f;
					BackpackEquipHeadButton button = slot.AddComponent<BackpackEquipHeadButton>();
					button.GetComponent<UISprite>().depth = 10;
					button.item = head;
					BackpackEquipHeadButton.HeadSelected call = (BackpackEquipHeadButton selected) => { 
						print("head id selected: " + selected.item);
						// Tapping the item that is worn removes it at once; tapping any other item
						// opens the detail popup, and the item is worn only when that popup's
						// confirm callback runs.
						if(selected.isWearing)
						{
							GameData.SetHeadSlot(characterId,EQ_HEAD.CL_NONE);
							selected.isWearing = false;
							player.eqHead(EQ_HEAD.CL_NONE);
							if(PlayerControl.instance != null
							&& PlayerControl.instance.mainplayer != null)
							{
								// The main player is refreshed from its own saved slot, which
								// belongs to a different hero whenever the main player is not the
								// hero shown here.
								PlayerControl.instance.mainplayer.eqHead(GameData.GetHeadSlot(PlayerControl.instance.mainplayer.playerid));
							}
						}
						else
						{
							detailPopup = BackpackEquipmentDetail.Create(gameObject,selected.item,headId => {
								GameData.SetHeadSlot(characterId,selected.item);
								
								// The worn flag is cleared on every head button before the chosen
								// one is set, so at most one head is marked as worn.
								foreach(BackpackEquipmentButton equipButton in buttonEquipment)
								{
									if(equipButton.GetType() == typeof(BackpackEquipHeadButton))
									{ 
										((BackpackEquipHeadButton)equipButton).isWearing = false;
									}
								}
								selected.isWearing = true;
								// The slot is reset to none before the new head is applied, so the
								// previous head is removed before the new one goes on.
								player.eqHead(EQ_HEAD.CL_NONE);
								player.eqHead(GameData.GetHeadSlot(characterId));
								if(PlayerControl.instance != null
								&& PlayerControl.instance.mainplayer != null)
								{
									PlayerControl.instance.mainplayer.eqHead(GameData.GetHeadSlot(PlayerControl.instance.mainplayer.playerid));
								}
							},dialog => {
								UnityEngine.GameObject.Destroy(dialog.gameObject);
							});
						}
					};
					button.SetCallback(call);
					// The starting worn state comes from the saved head slot of the hero shown
					// here.
					button.isWearing = button.item == GameData.GetHeadSlot(characterId);
					buttonEquipment.Add(button);
					button.GetComponent<UIDragScrollView>().scrollView = scrollView;
				}

				foreach(EQ_CLOTH cloth in clothDatas) 
				{
					GameObject slot = NGUITools.AddChild(gridEquip.gameObject, equipBackground);
					slot.transform.localPosition = Vector3.right * 5000.0f;
					BackpackEquipClothButton button = slot.AddComponent<BackpackEquipClothButton>();
					button.GetComponent<UISprite>().depth = 10;
					button.item = cloth;
					BackpackEquipClothButton.ClothSelected call = (BackpackEquipClothButton selected) => { 
						print("cloth id selected: " + selected.item);
						// Same flow as the head buttons, applied to cloth slots through the
						// GetClotSlot and SetClotSlot calls.
						if(selected.isWearing)
						{
							GameData.SetClotSlot(characterId, EQ_CLOTH.EQ_NONE);
							selected.isWearing = false;
							player.eqCloth(EQ_CLOTH.EQ_NONE);
							if(PlayerControl.instance != null
							&& PlayerControl.instance.mainplayer != null)
							{
								PlayerControl.instance.mainplayer.eqCloth(GameData.GetClotSlot(PlayerControl.instance.mainplayer.playerid));
							}
						}
						else
						{ 
							detailPopup = BackpackEquipmentDetail.Create(gameObject,selected.item,clothId => { 
								GameData.SetClotSlot(characterId,selected.item);
								
								// Only cloth buttons are cleared here, so the worn head stays
								// marked.
								foreach(BackpackEquipmentButton equipButton in buttonEquipment)
								{
									if(equipButton.GetType() == typeof(BackpackEquipClothButton))
									{ 
										((BackpackEquipClothButton)equipButton).isWearing = false;
									}
								}		
								selected.isWearing = true;
								player.eqCloth(EQ_CLOTH.EQ_NONE);
								player.eqCloth(GameData.GetClotSlot(characterId));
								if(PlayerControl.instance != null
								&& PlayerControl.instance.mainplayer != null)
								{
									PlayerControl.instance.mainplayer.eqCloth(GameData.GetClotSlot(PlayerControl.instance.mainplayer.playerid));
								}
							},dialog => {
								UnityEngine.GameObject.Destroy(dialog.gameObject);
							});
						}
					};
					button.SetCallback(call);
					button.isWearing = button.item == GameData.GetClotSlot(characterId);
					buttonEquipment.Add(button);
					button.GetComponent<UIDragScrollView>().scrollView = scrollView;
				}

				// The layout is started as a coroutine because the slots added above are only laid
				// out after frame waits.
				StartCoroutine(RepositionGrid(gridEquip));

				// The format adds thousands separators, e.g. 1234567 is shown as 1,234,567.
				l_coin.text = string.Format("{0:#,###,##0}", user.coin);

				StartTutorial();
			}
		}

		/// <summary>
		/// Waits one frame before Reposition and one more before enabling the anchor, so the anchor
		/// is switched on only after the grid has its final layout.
		/// </summary>
		IEnumerator RepositionGrid(UIGrid grid)
		{ 
			yield return null;
			grid.Reposition();
			yield return null;
			grid.GetComponent<UIAnchor>().enabled = true;
		}

		public void SwitchCharacterLeft()
		{
			// Heroes cycle in the order CHA001, CHA003, CHA005, CHA004; going left from CHA001
			// gives index -1, which wraps to 3 (CHA004).
			int index = Array.IndexOf<PLAYERID>(
				new PLAYERID[]{PLAYERID.CHA001,PLAYERID.CHA003,PLAYERID.CHA005,PLAYERID.CHA004}, characterId);
			int target = index - 1;
			if(target < 0)
				target = 4-1;
			
			characterId = new PLAYERID[]{PLAYERID.CHA001,PLAYERID.CHA003,PLAYERID.CHA005,PLAYERID.CHA004}[target];
			SwitchCharacter();
		}

		public void SwitchCharacterRight()
		{
			int index = Array.IndexOf<PLAYERID>(
				new PLAYERID[]{PLAYERID.CHA001,PLAYERID.CHA003,PLAYERID.CHA005,PLAYERID.CHA004}, characterId);
			// Going right from CHA004 gives index 4, which wraps to 0 (CHA001); an id that is not
			// in the list has index -1 and goes to index 0.
			int target = index + 1;
			if(target >= 4)
				target = 0;
			characterId = new PLAYERID[]{PLAYERID.CHA001,PLAYERID.CHA003,PLAYERID.CHA005,PLAYERID.CHA004}[target];
			SwitchCharacter();
		}

		/// <summary>
		/// isTutorial is cleared first, so repeated Load calls do not restart the tutorial. Each
		/// step shows an arrow with text texts[counter] and passes functionCall[counter+1] as the
		/// next step. The post-increment inside the argument list moves counter forward before the
		/// next step is read.
		/// </summary>
		void StartTutorial()
		{
			if(isTutorial) {
				isTutorial = false;
				string[] texts = null;
				BackpackEquipmentButton targetButton = null;
				int counter = 0;
				System.Action[] functionCall = null;
				// At the equip tutorial level the tutorial walks through equipping head CL_13; at
				// any other level it only points at the upgrade button.
				switch(GameData.currentlv) {
					case TUTORIAL_EQUIP:
					texts = new string[5];
					for(int i = 0; i<texts.Length; ++i)
						texts[i] = GameData.GetTranslate(string.Format("Tutorial_Equip_{0}", i+1));
					
					functionCall = new System.Action[] {
						new System.Action(() => {
							TutorialArrow.Create(gameObject,btn_tab_char.transform.position,.8f, texts[counter++], functionCall[counter]);
						}),
						new System.Action(() => {							
							targetButton = buttonEquipment.Find(button => button != null && button.GetType() == typeof(BackpackEquipHeadButton) && ((BackpackEquipHeadButton)button).item == EQ_HEAD.CL_13);
							TutorialArrow.Create(gameObject,targetButton.transform.position,.95f, texts[counter++], functionCall[counter]);
						}),
						new System.Action(() => {
							// Selecting the target button opens the detail popup and sets
							// detailPopup, which this step and the next two steps depend on.
							targetButton.Select();
							UILabel desc = System.Array.Find(detailPopup.GetComponentsInChildren<UILabel>(true),label=>label.name.Equals("Desc"));
							TutorialArrowFull.Create(gameObject, desc.transform.position, .9f, 45, texts[counter++], functionCall[counter]);
						}),
						new System.Action(() => {
							UIButtonMessage buttonSuccess = System.Array.Find(detailPopup.GetComponentsInChildren<UIButtonMessage>(true),message=>message.functionName == "ButtonSuccss");
							TutorialArrow.Create(gameObject,buttonSuccess.transform.position,1, texts[counter++], functionCall[counter]);
						}),
						new System.Action(() => {
							// Calling the popup's confirm handler directly equips CL_13 through
							// the head button's callback before the arrow moves on to the close
							// button.
							detailPopup.ButtonSuccss(null);
							TutorialArrow.Create(gameObject,backPackRoot.btnClose.transform.position,1, texts[counter++], functionCall[counter]);
						}),
						new System.Action(() => {
							// isTutorial is set back to true just before the backpack closes,
							// after StartTutorial cleared it at the start.
							isTutorial = true;
							backPackRoot.ButtonClose();
						}),
					};
					functionCall[counter].Invoke();
					break;

					default:
					texts = new string[1];
					for(int i = 0; i<texts.Length; ++i)
						texts[i] = GameData.GetTranslate(string.Format("Tutorial_UpgradeSkill_{0}", i+1));
					
					
					functionCall = new System.Action[] {
						new System.Action(() => {
							TutorialArrow.Create(gameObject,btnUpLevel[0].transform.position,.8f, texts[counter++], functionCall[counter]);
						}),
						new System.Action(() => {
						})
					};
					
					functionCall[counter].Invoke();
					break;
				}
			}
		}

		public void UpgradeLevel()
		{
			var userData = Array.Find(userSkillDatas, skill => skill.playerId == characterId);
			var compositeSkillData = Array.Find(compositeSkillDatas, skill => skill.playerId == characterId);
			// This is the same lookup as userData; upgrading keeps going through userData while
			// the cost is read through skillData.
			var skillData = Array.Find(userSkillDatas, skill => skill.playerId == characterId);
			var cost = compositeSkillData.GetCost(skillData.currentLevel + 1);
			// The coin check here only decides whether the confirm dialog opens at all.
			if(user.coin >= cost)
			{
				Popup.ConfirmPopup.Create(gameObject, GameData.GetTranslate("Confirm upgrade?"), (confirmDialog, confirm) => {
					if(confirm)
					{
						userData.UpgradeAndSave((success) =>
						{
							confirmDialog.Dismiss();
							if(success)
							{
								if(PlayerControl.instance != null && PlayerControl.instance.mainplayer != null
								&& PlayerControl.instance.mainplayer.playerid == characterId) {
									// The in-game level is raised only when the upgraded hero is the
									// main player.
									PlayerControl.instance.mainplayer.level += 1;
								}
								Popup.PractiscMorePopup.Create(gameObject,GameData.GetTranslate("Upgrade success"),successDialog => {
									// Clear resets characterId to CHA001, so the id is saved and
									// restored before Load rebuilds the page with fresh coins and
									// levels.
									PLAYERID prevID = characterId;
									UserItemData.Clear();
									Clear();
									characterId = prevID;
									Load();
									GameObject.Destroy(successDialog.gameObject);
								});
							} else {
								Popup.PractiscMorePopup.Create(gameObject,GameData.GetTranslate("Upgrade fail"),successDialog => {
									GameObject.Destroy(successDialog.gameObject);
								});
							}
						});
					}
					else
					{
						confirmDialog.Dismiss();
					}
				}, dialog => {
					GameObject.Destroy(dialog.gameObject);
				});
			}
			else
			{
				Popup.PractiscMorePopup.Create(backPackRoot.gameObject,GameData.GetTranslate("You don't have enough money."),dialog => {
					GameObject.Destroy(dialog.gameObject);
				});
			}							
		}		

		/// <summary>
		/// Both helpers return null when no entry matches characterId, and they need the arrays
		/// filled by Load first.
		/// </summary>
		UserSkillData CurrentUserSkillData()
		{
			return Array.Find(userSkillDatas, skill => skill.playerId == characterId);
		}

		CompositeSkillData CurrentCompositeSkillData()
		{
			return Array.Find(compositeSkillDatas, skill => skill.playerId == characterId);
		}
	}
}
