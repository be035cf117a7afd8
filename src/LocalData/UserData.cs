/*
 * Keeps the player's server-side user id in PlayerPrefs and wraps each user-related server call in
 * a static method that reports through a callback. Each method combines the caller's callback with
 * an empty lambda, so a null callback is harmless, and maps a null response to a fixed fallback
 * value. GetUserInfo saves the id the server returns, and BoundFb and UpdateDisplayName call it
 * first when no id is stored, then retry themselves. The invite methods read the same key but
 * treat a missing one as "0" and skip the request.
 */
using UnityEngine;
using System;
using NetworkConnector;

namespace LocalData
{
	public class UserData
	{
		private const string SAVE_KEY = "userId";

		public string userId;
		public string fbId;
		public string inviteCode;
		public string displayName;
		
		public UserData()
		{
			
		}
		
		/// <summary>
		/// Returns an empty string when nothing has been saved.
		/// </summary>
		public static string UserId()
		{
			return PlayerPrefs.GetString(SAVE_KEY, string.Empty);
		}

		/// <summary>
		/// Passing null removes the key, so UserId() returns empty again; either way the change is
		/// written out at once.
		/// </summary>
		public static void UserId(string value)
		{
			if(value == null)
			{
				PlayerPrefs.DeleteKey(SAVE_KEY);
			}
			else
			{
				PlayerPrefs.SetString(SAVE_KEY, value);
			}
			PlayerPrefs.Save();
		}

		public static bool HaveUserId()
		{
			return UserId() != string.Empty;
		}

		public static void GetUserInfo(Action<UserData> callback)
		{
			Action<UserData> def = (obj) => {};
			def += callback;
			NetworkData.UserInfoRequest request = new NetworkData.UserInfoRequest();
			// May be empty when no id has been saved yet.
			request.userId = UserId();
			NetworkConnector.RAMScoreClient.Instance().AddRequest (request, (response) => {
				if(response == null)
				{
					def.Invoke(null);
				}
				else
				{
					var data = (NetworkData.UserInfoResponse)response;
					var userData = data.userData;
					// Saves the returned id before invoking the callback, so later calls can rely
					// on UserId().
					UserId(userData.userId);
					def(userData);
				}
			});
		}

		public static void CheckFbBounded(string fbId, Action<bool> callback)
		{
			Action<bool> def = (obj) => {};
			def += callback;
			// Trim runs before the empty check, so a whitespace-only id reports false without
			// sending a request.
			fbId = fbId.Trim();
			if(string.IsNullOrEmpty(fbId))
			{
				def.Invoke(false);
				return;
			}
			NetworkData.CheckFbBoundRequest request = new NetworkData.CheckFbBoundRequest(fbId);
			NetworkConnector.RAMScoreClient.Instance().AddRequest (request, (response) => {
				if(response == null)
				{
					def.Invoke(false);
				}
				else
				{
					var data = (NetworkData.CheckFbBoundResponse)response;
					def(data.exist);
				}
			});		
		}

		public static void BoundFb(string fbId, Action<bool, string> callback)
		{
			Action<bool, string> def = (obj, obj2) => {};
			def += callback;
			fbId = fbId.Trim();
			if(string.IsNullOrEmpty(UserId()))
			{
				// Fetches the user first; since GetUserInfo saves the returned id, the retry below
				// takes the request branch.
				GetUserInfo((obj) => {
					if(obj == null)
					{
						def.Invoke(false, null);
					}
					else
					{
						BoundFb(fbId, callback);
					}
				});
			}
			else
			{
				NetworkData.BoundFbRequest request = new NetworkData.BoundFbRequest(UserId(), fbId);
				NetworkConnector.RAMScoreClient.Instance().AddRequest (request, (response) => {
					if(response == null)
					{
						def.Invoke(false, null);
					}
					else
					{
						var boundResponse = (NetworkData.BoundFbResponse)response;
						if(boundResponse.success)
						{
							// The server's user id replaces the saved one only when binding
							// succeeds.
							UserId(boundResponse.userId);
						}
						// Refreshes user info before reporting, but the callback uses the bind
						// result and ignores what the refresh returns.
						GetUserInfo((obj) => {
							def.Invoke(boundResponse.success, boundResponse.userId);
						});
					}
				});
			}
		}

		public static void UpdateDisplayName(string displayName, Action<bool, bool> callback)
		{
			Action<bool, bool> def = (canChange, canConnect) => {};
			def += callback;
			if(string.IsNullOrEmpty(UserId()))
			{
				GetUserInfo((obj) => {
					if(obj == null)
					{
						def.Invoke(false, false);
					}
					else
					{
						UpdateDisplayName(displayName, def);
					}
				
				});
			}
			else
			{
				NetworkData.UpdateDisplayNameRequest request = new NetworkData.UpdateDisplayNameRequest(UserId(), displayName);
				NetworkConnector.RAMScoreClient.Instance().AddRequest (request, (response) => {
					if(response == null)
					{
						def.Invoke(false, false);
					}
					else
					{
						var boundResponse = (NetworkData.UpdateDisplayNameResponse)response;
						// The second flag is true whenever a response arrived, so (false, true)
						// means the server answered and refused the name, while (false, false)
						// means no answer at all.
						def.Invoke(boundResponse.success, true);
					}
				});
			}
		}

		public static void InvitePlayer(string inviteCode, Action<bool> callback)
		{
			Action<bool> def = (obj) => {};
			def += callback;
			// A missing key reads as "0" here, unlike UserId(), which returns empty.
			string userCode = PlayerPrefs.GetString(SAVE_KEY, "0");
			if(userCode == "0")
			{
				def.Invoke(false);
				return;
			}
			NetworkConnector.RAMScoreClient.ResponseDelegate onResponse = (response) => {
				if(response == null)
				{
					def.Invoke(false);
				}
				else
				{
					var res = (NetworkData.InvitePlayerResponse)response;
					def(res.success);
				}
			};
			var request = new NetworkData.InvitePlayerRequest(inviteCode, userCode);
			NetworkConnector.RAMScoreClient.Instance().AddRequest(request, onResponse);
		}

		public static void GetInvite(Action<int, int> callback)
		{
			Action<int, int> def = (totalInvite, added) => {};
			def += callback;
			string userCode = PlayerPrefs.GetString(SAVE_KEY, "0");
			if(userCode == "0")
			{
				def.Invoke(0, 0);
				return;
			}
			NetworkConnector.RAMScoreClient.ResponseDelegate onResponse = (response) => {
				if(response == null)
				{
					def.Invoke(0, 0);
				}
				else
				{
					var res = (NetworkData.GetInvitedResponse)response;
					def(res.totalInvited, res.addedInvite);
				}
			};
			var request = new NetworkData.GetInvitedRequest(userCode);
			NetworkConnector.RAMScoreClient.Instance().AddRequest(request, onResponse);
		}

		public static void AleadyInvited(Action<bool> callback)
		{
			Action<bool> def = (obj) => {};
			def += callback;
			string userCode = PlayerPrefs.GetString(SAVE_KEY, "0");
			if(userCode == "0")
			{
				// With no saved id or no answer this reports true, the same as an existing
				// invitation.
				def.Invoke(true);
				return;
			}
			NetworkConnector.RAMScoreClient.ResponseDelegate onResponse = (response) => {
				if(response == null)
				{
					def.Invoke(true);
				}
				else
				{
					var res = (NetworkData.AlreadyInvitedResponse)response;
					def(res.already);
				}
			};
			var request = new NetworkData.AlreadyInvitedRequest(userCode);
			NetworkConnector.RAMScoreClient.Instance().AddRequest(request, onResponse);
		}

		public static void NumOfNewInvite(Action<int> callback)
		{
			Action<int> def = (obj) => {};
			def += callback;
			string userCode = UserId();
			// Uses UserId(), whose default is empty, so both empty and "0" count as having no id.
			if(userCode == "0" || string.IsNullOrEmpty(userCode))
			{
				def.Invoke(0);
				return;
			}
			NetworkConnector.RAMScoreClient.ResponseDelegate onResponse = (response) => {
				if(response == null)
				{
					def.Invoke(0);
				}
				else
				{
					var res = (NetworkData.NumOfNewInviteResponse)response;
					def(res.number);
				}
			};
			var request = new NetworkData.NumOfNewInviteRequest(userCode);
			NetworkConnector.RAMScoreClient.Instance().AddRequest(request, onResponse);
		}
	}
}
