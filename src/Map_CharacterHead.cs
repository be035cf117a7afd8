/*
 * Shows a character's head button only while that character is locked, hiding the object once
 * GameData reports it unlocked. The sprite is chosen by player id, made pixel-perfect, then scaled
 * to 75%.
 */
using UnityEngine;

using Popup;

public class Map_CharacterHead : MonoBehaviour {

	public PLAYERID playerId;
	public UISprite sprite;

	// Use this for initialization
	void Start () {

		GameData.IsCharUnlock (playerId, delegate(bool unlocked) {
			gameObject.SetActive(!unlocked);
		});

		// Ids not listed here keep the sprite they already have.
		switch(playerId)
		{
			case PLAYERID.CHA001:
				sprite.spriteName = "btn_char001";
				break;

			case PLAYERID.CHA003:
				sprite.spriteName = "btn_char003";
				break;

			case PLAYERID.CHA004:
				sprite.spriteName = "btn_char004";
				break;

			case PLAYERID.CHA005:
				sprite.spriteName = "btn_char005";
				break;

		}

		sprite.MakePixelPerfect ();
		sprite.transform.localScale = Vector3.one * 0.75f;

	}
	
}
