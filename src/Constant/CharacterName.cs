/*
 * Works out a display name for a player character and passes it to a callback instead of returning
 * it. GetName maps the PLAYERID to a fixed translation key and passes on what
 * GameData.GetTranslate returns. DataGet waits for a WWW request to finish, then hands its text to
 * Return, which looks the id up in a JSON array of characters.
 */
using System;
using System.Collections;
using Plugins.Json;
using UnityEngine;

namespace Constant
{
	public class CharacterName
	{
		static void Return(PLAYERID playerId, string jsonString, Action<string> callback)
		{
			// Starting from an empty delegate means a null callback still leaves something to
			// invoke.
			Action<string> doAction = delegate (string obj) { };
			doAction += callback;

			CharacterNamePrivate[] characters = JsonInterface.JsonToObject<CharacterNamePrivate[]>(jsonString);
			
			string name = string.Empty;
			try
			{
				// Array.Find returns null when no characterId matches, so reading found.name
				// throws and name stays the empty string passed to the callback.
				CharacterNamePrivate found =
					Array.Find<CharacterNamePrivate>(characters, delegate (CharacterNamePrivate temp) { return temp.characterId == playerId.ToString(); });

				name = found.name;
			}
			catch
			{

			}

			doAction(name);

			doAction -= callback;
		}

	    public static void GetName(PLAYERID playerId, Action<string> callback)
	    {
			Action<string> doAction = delegate (string obj) { };
			doAction += callback;


			switch (playerId)
			{
				case PLAYERID.CHA001:
					doAction(GameData.GetTranslate("Gopher"));
					break;

				case PLAYERID.CHA003:
					doAction(GameData.GetTranslate("Fox"));
					break;

				case PLAYERID.CHA004:
					doAction(GameData.GetTranslate("Rabbit"));
					break;

				case PLAYERID.CHA005:
					doAction(GameData.GetTranslate("Reindeer"));
					break;
				default:
					doAction(GameData.GetTranslate("Gophers"));
					break;
			}
	    }

		static IEnumerator DataGet(PLAYERID playerId, WWW www, Action<string> callback)
		{
			yield return www;
			Return(playerId, www.text, callback);
		}

		class CharacterNamePrivate
		{
			public string characterId { get; set; }
			public string name { get; set; }
		}




	}

}
