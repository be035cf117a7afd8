/*
 * Sends an invite code for the current user and reads back invite counts. Both methods answer
 * through a callback, with false or an all-zero InviteData when the server gives nothing.
 */
using System;
using NetworkConnector;
using NetworkData;
using UnityEngine;

namespace LocalData
{
	public class InviteData
	{
		public InviteData()
		{
		}

		public int totalInvited { get; set; }


		public int addedInvite { get; set; }
		
		public static void InvitePlayer(string inviteCode, Action<bool> callback)
		{
			Action<bool> responseCallback = delegate(bool obj)
			{
			};
			
			responseCallback += callback;

			// Trimming first means a code of only spaces is rejected as empty, with no request
			// sent.
			inviteCode = inviteCode.Trim ();
			if (string.IsNullOrEmpty(inviteCode)) {
				responseCallback (false);
				return;
			}

			InvitePlayerRequest request = new InvitePlayerRequest(inviteCode,UserData.UserId());
			
			RAMScoreClient.Instance().AddRequest(request, delegate (Response response)
			                                     {

				// A null response means the request failed or timed out.
				InvitePlayerResponse data_response = (InvitePlayerResponse)response;
				// True only when a response arrived and reports success.
				responseCallback(data_response != null && data_response.success);


			});
		}

		public static void GetInvited(Action<InviteData> callback)
		{
			// Created before the request so that, when the response is null, the callback still
			// gets an object with both counts at 0.
			InviteData result = new InviteData ();
			Action<InviteData> responseCallback = delegate(InviteData obj)
			{
			};
			
			responseCallback += callback;
			
			GetInvitedRequest request = new GetInvitedRequest(UserData.UserId());
			
			RAMScoreClient.Instance().AddRequest(request, delegate (Response response)
			{
				
				GetInvitedResponse data_response = (GetInvitedResponse)response;
				if (data_response != null) {
					result.addedInvite=data_response.addedInvite;
					result.totalInvited=data_response.totalInvited;
				}
				responseCallback(result);

			});
        }
	}
}
