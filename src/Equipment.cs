/*
 * Equipment items worn by a player: it maps the saved head and cloth slots to a list of effect
 * IDs, tracks a cooldown per effect, and swaps the head prefab, cloth texture and cloth prefab on
 * the character model. GetEqEffect builds the active list, and hasEqEffect filters it by the
 * shared cooldown array. SetEqEffectColldown starts a cooldown, and the Player subclass counts it
 * down each update while drawing cooldown bars. eqHead and eqCloth load their assets from
 * Resources and reset those bars once a new item is in place. burned and Iced overwrite the cloth
 * texture with a status texture.
 */
using UnityEngine;
using System.Collections.Generic;

public class Equipment : MonoBehaviour{

	 public GameObject  char_body;
	        public GameObject back_bone;
	        public GameObject headobj;
     public GameObject ggcam;
    public Material clothmat;
    public GameObject cloth3d;

    public string charname = "CHA005_";
    public float eq = 5;

    /// <summary>
    /// Cooldown left per effect, indexed by the effect's integer enum value. It is static, so every
    /// Equipment and Player instance reads and writes the same slots, and an enum value of 32 or
    /// more would throw. A value of zero or less means ready.
    /// </summary>
    public static float[] effetcolddown = new float[32];
	
	/// <summary>
	/// Full cooldown length for an effect, used by Player.UpdateObj2 as the denominator for the bar
	/// length. The values must match SetEqEffectColldown, or the bar starts longer or shorter than
	/// 30 units. Effects not listed here default to 150.
	/// </summary>
	public float GetEqEffectColldown(EQ_EFFECT eq_) {
		int index = (int)eq_;
		if (eq_ == EQ_EFFECT.EQ_EFFECT_7) {
			return 150.0f;
		} else if (eq_ == EQ_EFFECT.EQ_EFFECT_8) {
			return 60.0f;
		} else if (eq_ == EQ_EFFECT.EQ_EFFECT_9) {
			return 60.0f;
		} else if (eq_ == EQ_EFFECT.EQ_EFFECT_12) {
			return 150.0f;
		} else if (eq_ == EQ_EFFECT.EQ_EFFECT_13) {
			return 90.0f;
		} else if (eq_ == EQ_EFFECT.EQ_EFFECT_20) {
			return 150.0f;
		} else if (eq_ == EQ_EFFECT.EQ_EFFECT_21) {
			return 90.0f;
		} else if (eq_ == EQ_EFFECT.EQ_EFFECT_22) {
			return 90.0f;
		} else if (eq_ == EQ_EFFECT.EQ_EFFECT_26) {
			return 90.0f;
		} else if (eq_ == EQ_EFFECT.EQ_EFFECT_29) {
			return 60.0f;
		} else if (eq_ == EQ_EFFECT.EQ_EFFECT_30) {
			return 90.0f;
		} else if (eq_ == EQ_EFFECT.EQ_EFFECT_31) {
			// 360, in the same units as the dt that UpdateObj2 subtracts each update.
			return 60.0f*6.0f;
		} else {
			return 150.0f;
		}
	}
	
	/// <summary>
	/// Starts an effect's cooldown by writing its full length into the shared array, with the same
	/// per-effect table and default of 150 as GetEqEffectColldown.
	/// </summary>
	public void SetEqEffectColldown(EQ_EFFECT eq_) {
		int index = (int)eq_;	
		if (eq_ == EQ_EFFECT.EQ_EFFECT_7) {
			effetcolddown [index] = 150.0f;
		} else if (eq_ == EQ_EFFECT.EQ_EFFECT_8) {
			effetcolddown [index] = 60.0f;
		} else if (eq_ == EQ_EFFECT.EQ_EFFECT_9) {
			effetcolddown [index] = 60.0f;
		} else if (eq_ == EQ_EFFECT.EQ_EFFECT_12) {
			effetcolddown [index] = 150.0f;
		} else if (eq_ == EQ_EFFECT.EQ_EFFECT_13) {
			effetcolddown [index] = 90.0f;
		} else if (eq_ == EQ_EFFECT.EQ_EFFECT_20) {
			effetcolddown [index] = 150.0f;
		} else if (eq_ == EQ_EFFECT.EQ_EFFECT_21) {
			effetcolddown [index] = 90.0f;
		} else if (eq_ == EQ_EFFECT.EQ_EFFECT_22) {
			effetcolddown [index] = 90.0f;
		} else if (eq_ == EQ_EFFECT.EQ_EFFECT_26) {
			effetcolddown [index] = 90.0f;
		} else if (eq_ == EQ_EFFECT.EQ_EFFECT_29) {
			effetcolddown [index] = 60.0f;
		} else if (eq_ == EQ_EFFECT.EQ_EFFECT_30) {
			effetcolddown [index] = 90.0f;
		} else if (eq_ == EQ_EFFECT.EQ_EFFECT_31) {
			effetcolddown [index] = 60.0f*6.0f;
		} else {
			effetcolddown [index] = 150.0f;
		}
	}
	
	public bool hasEqEffect(EQ_EFFECT eq_) {
		return hasEqEffect(eq_,true);
	}
	
	/// <summary>
	/// Passing false skips the cooldown test and only asks whether the effect is equipped.
	/// </summary>
	public bool hasEqEffect(EQ_EFFECT eq_,bool checkcooldown) {
	        int index = (int)eq_;
		// While the cooldown is still running, the effect counts as absent even if it is worn.
		if (checkcooldown && effetcolddown [index] > 0.0f) {
			return false;
		}
        // The lookup uses the main player's playerid, not this instance's, so calling it on any
        // player checks the main player's gear.
        List<EQ_EFFECT> efflist = GetEqEffect(PlayerControl.instance.mainplayer.playerid);
        for (int i = 0; i < efflist.Count; i++) {
            if (efflist[i] == eq_) {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Builds a new list on each call from the saved slots. Pair bonuses are added first, then head
    /// effects, then cloth effects. The order matters because UpdateObj2 draws bars only for the
    /// first two entries. For example, head CL_7 with cloth EQ_2 gives [EFFECT_7, EFFECT_25], while
    /// CL_8 with EQ_6 gives only [EFFECT_8].
    /// </summary>
    public List<EQ_EFFECT> GetEqEffect(PLAYERID playerId) {
        EQ_HEAD head = GameData.GetHeadSlot(playerId);
        EQ_CLOTH cloth = GameData.GetClotSlot(playerId);
        List<EQ_EFFECT> efflist = new List<EQ_EFFECT>();
        // Pair bonuses need both the head and the cloth to match, and none of these three heads or
        // cloths adds an effect on its own.
        if (head == EQ_HEAD.CL_2 && cloth == EQ_CLOTH.EQ_1) {
            efflist.Add(EQ_EFFECT.EQ_EFFECT_2);
        }
        if (head == EQ_HEAD.CL_8 && cloth == EQ_CLOTH.EQ_6) {
            efflist.Add(EQ_EFFECT.EQ_EFFECT_8);
        }
        if (head == EQ_HEAD.CL_15 && cloth == EQ_CLOTH.EQ_5) {
            efflist.Add(EQ_EFFECT.EQ_EFFECT_15);
        }
        // Head-only effects. At most one of these applies, since the head has a single value.
        if (head == EQ_HEAD.CL_7) {
            efflist.Add(EQ_EFFECT.EQ_EFFECT_7);
        }
        if (head == EQ_HEAD.CL_9) {
            efflist.Add(EQ_EFFECT.EQ_EFFECT_9);
        }
        if (head == EQ_HEAD.CL_10) {
            efflist.Add(EQ_EFFECT.EQ_EFFECT_10);
        }
        if (head == EQ_HEAD.CL_11) {
            efflist.Add(EQ_EFFECT.EQ_EFFECT_11);
        }
        if (head == EQ_HEAD.CL_12) {
            efflist.Add(EQ_EFFECT.EQ_EFFECT_12);
        }
        if (head == EQ_HEAD.CL_13) {
            efflist.Add(EQ_EFFECT.EQ_EFFECT_13);
        }
        if (head == EQ_HEAD.CL_20) {
            efflist.Add(EQ_EFFECT.EQ_EFFECT_20);
        }
        if (head == EQ_HEAD.CL_21) {
            efflist.Add(EQ_EFFECT.EQ_EFFECT_21);
        }
        if (head == EQ_HEAD.CL_22) {
            efflist.Add(EQ_EFFECT.EQ_EFFECT_22);
        }
        // Cloth-only effects, added independently of the head.
        if (cloth == EQ_CLOTH.EQ_2) {
            efflist.Add(EQ_EFFECT.EQ_EFFECT_25);
        }
        if (cloth == EQ_CLOTH.EQ_3) {
            efflist.Add(EQ_EFFECT.EQ_EFFECT_26);
        }
        if (cloth == EQ_CLOTH.EQ_4) {
            efflist.Add(EQ_EFFECT.EQ_EFFECT_27);
        }
        if (cloth == EQ_CLOTH.EQ_7) {
            efflist.Add(EQ_EFFECT.EQ_EFFECT_30);
        }
		if (cloth == EQ_CLOTH.EQ_8) {
			efflist.Add(EQ_EFFECT.EQ_EFFECT_31);
		}
        return efflist;
    }
	/// <summary>
	/// Swaps the head item. The old prefab and any extra camera are always destroyed first, even
	/// when char_body is set and head is none, so that the player unequips.
	/// </summary>
	public void eqHead(EQ_HEAD head) {

		// Without char_body the method returns before touching anything, so the old head object
		// and camera stay in place.
		if (char_body == null)
			return;

		if (headobj != null)
			DestroyObject(headobj);

		headobj = null;

        if (ggcam != null)
        {
            DestroyObject(ggcam);
            ggcam = null;
        }
        if (head == EQ_HEAD.CL_NONE) {
			 return;
		}
        // The zone environment effect is reapplied for any real head, before the prefab is looked
        // up.
        if (MazeZoneEnvironmentHandler.instance != null)
            MazeZoneEnvironmentHandler.instance.ApplyEnviromentEffect(MazeGenerator.instance.mazeinfo);
        // The extra camera is created only for the main player with CL_11 and only inside a maze.
        // It is parented to the animation object and starts inactive if the maze is paused.
        if(head == EQ_HEAD.CL_11 && PlayerControl.instance.mainplayer == this && MazeGenerator.instance != null){
            UnityEngine.Object cameraPrefab = Resources.Load("prefabs/Equipment/Camera");
            ggcam = (GameObject)Instantiate(cameraPrefab);
            ggcam.transform.parent = PlayerControl.instance.mainplayer.anim.gameObject.transform;
            ggcam.transform.localPosition = new Vector3(0, 0.2f, 0);
            ggcam.SetActive(!MazeGenerator.instance.isPause());
        }
        // The asset name uses the numeric enum value, so a head whose value is 11 loads
        // prefabs/Equipment/CL_11.
        UnityEngine.Object prefab = Resources.Load("prefabs/Equipment/CL_" + ((int)head));
		if (prefab != null) {
			headobj = (GameObject)Instantiate (prefab);
			// Setting the parent keeps the world transform, so the prefab's authored local offsets
			// are saved first and restored afterwards to make them relative to char_body.
			Vector3 position = headobj.transform.localPosition;
			Quaternion rotation = headobj.transform.localRotation;
			headobj.transform.parent = char_body.transform;
				
			headobj.transform.localRotation = rotation;
			headobj.transform.localPosition = position;
			headobj.transform.localScale = new Vector3 (1, 1, 1);
		} else {
			// A missing prefab returns early, so the cooldown bars keep their current size.
			return;
		}
		// Collapses every cooldown bar to zero width after a successful equip.
		if (PlayerControl.instance != null) {
			for (int i=0; i<PlayerControl.instance.cooldownbar.Length; ++i)
				PlayerControl.instance.cooldownbar [i].transform.localScale = new Vector3 (0, 2, 1);
		}
	}
	
	/// <summary>
	/// Cloth is a texture swap on clothmat plus an optional prefab on back_bone. EQ_NONE restores
	/// the base texture without needing back_bone, while any real cloth requires back_bone and does
	/// nothing without it.
	/// </summary>
	public void eqCloth(EQ_CLOTH cloth) {
		Texture2D texture;
		if (cloth == EQ_CLOTH.EQ_NONE) {
            // The base texture name drops the last character of charname, so "CHA005_" loads
            // Character/Textures/CHA005.
            string rawname = charname.Remove(charname.Length - 1); 
			string pathname = "Character/Textures/" + rawname;
			texture = (Texture2D)Resources.Load (pathname, typeof(Texture2D));
			if (texture)
				clothmat.mainTexture = texture;
			
			if (cloth3d != null) {
				// DestroyImmediate removes the old cloth object at once rather than at the end of
				// the frame.
				DestroyImmediate (cloth3d.gameObject);
				cloth3d = null;
			}
			return;
		}else if (back_bone != null) {
			// The number is padded to three digits, so cloth value 3 with "CHA005_" loads
			// Character/Textures/CHA005_EQ003.
			string pathname = "Character/Textures/" + charname + "EQ"+((int)cloth).ToString ("000");
			texture = (Texture2D)Resources.Load (pathname, typeof(Texture2D));
			if (texture != null)		
				clothmat.mainTexture=texture;
			else{
                // With no cloth-specific texture, the base body texture is used instead.
                clothmat.mainTexture = (Texture2D)Resources.Load("Character/Textures/" + charname.Remove(charname.Length - 1), typeof(Texture2D));
			}

			if (MazeZoneEnvironmentHandler.instance != null)
				MazeZoneEnvironmentHandler.instance.ApplyEnviromentEffect(MazeGenerator.instance.mazeinfo);
			
			if (cloth3d != null) {
				DestroyImmediate (cloth3d.gameObject);
				cloth3d = null;
			}
			UnityEngine.Object prefab = Resources.Load ("prefabs/Equipment/EQ_" + ((int)cloth));
			if (prefab != null) {
				cloth3d = (GameObject)Instantiate (prefab);
				// Same local-offset preservation as for the head, but the scale is left as the
				// prefab set it.
				Vector3 position = cloth3d.transform.localPosition;
				Quaternion rotation = cloth3d.transform.localRotation;
				cloth3d.transform.parent = back_bone.transform;
				
				cloth3d.transform.localRotation = rotation;
				cloth3d.transform.localPosition = position;
				
			}
		} else {
			return;
		}
		if (PlayerControl.instance != null) {
			for (int i=0; i<PlayerControl.instance.cooldownbar.Length; ++i)
				PlayerControl.instance.cooldownbar [i].transform.localScale = new Vector3 (0, 2, 1);
		}
	}
    
	/// <summary>
	/// Replaces the cloth texture with a burn status texture and removes the character selector UI.
	/// Nothing here restores the cloth texture.
	/// </summary>
	public void burned() {
        string pathname = "Character/Textures/"+ "status_burn";
        Texture2D texture = (Texture2D)Resources.Load(pathname, typeof(Texture2D));
        MainGameUiHandler.instance.RemoveCharacterSelector();
        clothmat.mainTexture = texture; 
	}

	public void Iced() {
        string pathname = "Character/Textures/" +"status_freeze";
        Texture2D texture = (Texture2D)Resources.Load(pathname, typeof(Texture2D));
        MainGameUiHandler.instance.RemoveCharacterSelector();
        clothmat.mainTexture = texture;
	}

	
}
