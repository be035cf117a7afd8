/*
 * Fetches a user's break records, or just their count, from the score server through
 * RAMScoreClient. Both static methods follow the same path. They read the current user id and
 * answer at once, with no request, when it is "0" or empty. Otherwise they queue a request and
 * answer from the response delegate when the client calls it. A missing user or a null response
 * gives an empty array or 0, so these cases cannot be told apart from having no records.
 */
using UnityEngine;

using System;

namespace LocalData
{
    public class BreakRecordData
    {
        public BreakRecordData()
        {
        }

        /// <summary>
        /// Sets every field in one step, as the server side might when creating a record.
        /// </summary>
        public BreakRecordData(string userId, int zone, int stage, Type type)
        {
            this.userId = userId;
            this.zone = zone;
            this.stage = stage;
            this.type = type;
        }

        public string userId { get; set; }

        public int zone { get; set; }

        public int stage { get; set; }

        public Type type { get; set; }

        public enum Type
        {
            NONE,
            ALL,
            MONTH,
            WEEK
        }

        public static void GetData(Action<BreakRecordData[]> callback)
        {
            // Chaining onto an empty delegate means responseCallback can still be invoked when the
            // caller passes null; the caller's callback runs after the no-op.
            Action<BreakRecordData[]> responseCallback = delegate(BreakRecordData[] obj) { };
            responseCallback += callback;

            var userId = UserData.UserId();

            // Both the literal "0" and null or empty count as no user, and the callback runs
            // synchronously with an empty array.
            if (userId == "0" || string.IsNullOrEmpty(userId))
            {
                responseCallback(new BreakRecordData[0]);
            }
            else
            {
                NetworkConnector.RAMScoreClient.ResponseDelegate response =
                delegate(NetworkData.Response responseData)
                {
                    // A null response stands for a failed request and becomes an empty array.
                    if (responseData == null)
                    {
                        responseCallback(new BreakRecordData[0]);
                    }
                    else
                    {
                        // The cast expects the client to pair GetBreakRecordRequest with
                        // GetBreakRecordResponse; any other response type throws
                        // InvalidCastException.
                        var data = (NetworkData.GetBreakRecordResponse) responseData;
                        
                        responseCallback(data.scoreDatas);                        
                    }
                };
                
                var request = new NetworkData.GetBreakRecordRequest(userId);
                
                // In this branch GetData returns before the callback runs, unlike the no-user
                // branch.
                NetworkConnector.RAMScoreClient.Instance().AddRequest(request, response);
            }

        }

        public static void GetNumber(Action<int> callback)
        {
            Action<int> responseCallback = delegate(int obj) { };
            responseCallback += callback;

            var userId = UserData.UserId();

            if (userId == "0" || string.IsNullOrEmpty(userId))
            {
                responseCallback(0);
            }
            else
            {
                NetworkConnector.RAMScoreClient.ResponseDelegate response =
                delegate(NetworkData.Response responseData)
                {
                    if (responseData == null)
                    {
                        responseCallback(0);
                    }
                    else
                    {
                        // The count comes straight from the server, so 0 is returned both for no
                        // records and for a failed request.
                        var data = (NetworkData.NumOfBreakRecordResponse)responseData;

                        responseCallback(data.number);
                    }
                };
                
                var request = new NetworkData.NumOfBreakRecordRequest(userId);
                
                NetworkConnector.RAMScoreClient.Instance().AddRequest(request, response);
            }
        }
    }
}
