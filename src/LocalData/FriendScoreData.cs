/*
 * Fetches friends' best times for one zone and stage from the score server. Each entry in the
 * response is converted with ToPublic, which narrows bestTime from double to float. The nested
 * Local type holds the same fields with a double time, and ConvertToLocal turns public entries
 * back into it. A null response yields an empty array rather than null.
 */
using UnityEngine;
using NetworkData;
using System;
using NetworkConnector;

namespace LocalData
{
    public class FriendScoreData
    {
        public FriendScoreData()
        {

        }
        public string fbId;
        public int zoneId;
        public int stageId;
        public float bestTime;

        /// <summary>
        /// No user check is made here, unlike the break-record calls; the request carries only
        /// zone, stage and the friends' ids.
        /// </summary>
        public static void GetFriedScores(int zoneId, int stageId, string[] friendsFbId, Action<FriendScoreData[]> callback)
        {
            Action<FriendScoreData[]> responseCallback = delegate (FriendScoreData[] obj)
            {
            };
            responseCallback += callback;

            GetFriendScoreRequest request = new GetFriendScoreRequest();

            request.zoneId = zoneId;
            request.stageId = stageId;
            request.friendsFbId = friendsFbId;

            RAMScoreClient.Instance().AddRequest(request, delegate (Response response)
            {
                if (response == null)
                {
                    // The return keeps the cast below from running on a null response.
                    responseCallback(new FriendScoreData[0]);
                    return;
                }
                GetFriendScoreResponse data_response = (GetFriendScoreResponse)response;
                // The result has one element per server entry, in the same order.
                FriendScoreData[] scores = new FriendScoreData[data_response.scoreDatas.Length];
                for (int i = 0; i < data_response.scoreDatas.Length; i++)
                {
                    scores[i] = data_response.scoreDatas[i].ToPublic();
                }
                responseCallback(scores);

            });
        }

        public class Local
        {

            public Local()
            {

            }

            public Local(FriendScoreData data)
            {
                this.fbId = data.fbId;
                this.zoneId = data.zoneId;
                this.stageId = data.stageId;
                this.bestTime = data.bestTime;
            }
            public string fbId;
            public int zoneId;
            public int stageId;
            /// <summary>
            /// Stored as double here but narrowed to float in ToPublic, so values keep only about
            /// seven significant digits after conversion.
            /// </summary>
            public double bestTime;
            public FriendScoreData ToPublic()
            {
                FriendScoreData result = new FriendScoreData();
                result.fbId = fbId;
                result.zoneId = zoneId;
                result.stageId = stageId;
                result.bestTime = (float)bestTime;
                return result;
            }

            public static FriendScoreData.Local[] ConvertToLocal(FriendScoreData[] datas)
            {
                // Copies one to one; each element goes through the Local(FriendScoreData)
                // constructor, which widens bestTime back to double.
                FriendScoreData.Local[] result = new FriendScoreData.Local[datas.Length];
                for(int i = 0; i < datas.Length; i++)
                {
                    result[i] = new FriendScoreData.Local(datas[i]);
                }
                return result;
            }
        }
    }
}
