/*
 * Fetches, for one zone, the top stage each listed friend has reached, passing the server's
 * friendData array straight to the callback. A null response gives an empty array.
 */
using UnityEngine;

using System;
using NetworkConnector;
using NetworkData;

namespace LocalData
{
	public class FriendTopStageData{

        public string fbId;
        public int zoneId;
        public int stageId;
		
		public static void GetFriendTopStage (int zoneId, string[] friendsFbId,Action<FriendTopStageData[]> callback)
        {

            Action<FriendTopStageData[]> responseCallback = delegate(FriendTopStageData[] obj)
            {
            };
            responseCallback += callback;

            GetFriendTopStageRequest request = new GetFriendTopStageRequest();

            request.friendsFbId = friendsFbId;
            request.zoneId = zoneId;

            RAMScoreClient.Instance().AddRequest(request,delegate(Response response)
            {
                // A null response means no data and returns early, so the cast below only ever
                // runs on a non-null response.
                if (response == null) 
				{
                    responseCallback(new FriendTopStageData[0]);
                    return;
                }
                GetFriendTopStageResponse data_response = (GetFriendTopStageResponse)response;
				responseCallback(data_response.friendData);
		    });
		}
	}
}
