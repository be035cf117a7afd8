/*
 * Fetches the current user's stored score for one zone and stage. The server sends a Local record
 * with a double bestTime, and ToPublic converts it to ScoreData with a float time. The callback
 * gets null both when the request fails and when no score exists.
 */
using System;
using NetworkConnector;
using NetworkData;
using UnityEngine;

namespace LocalData
{
	public class ScoreData
	{
		public ScoreData ()
		{
		}

		public string scoreId;
		public string userId;
		public int zoneId;
		public int stageId;
		public float bestTime;
		public DateTime lastUpdate;

		public class Local
		{

			public Local ()
			{
				
			}

			public Local (ScoreData data)
			{
				this.scoreId = data.scoreId;
				this.userId = data.userId;
				this.zoneId = data.zoneId;
				this.stageId = data.stageId;
				this.bestTime = data.bestTime;
				this.lastUpdate = data.lastUpdate;
			}
			
			public string scoreId;
			public string userId;
			public int zoneId;
			public int stageId;
			/// <summary>
			/// Double on the server side; ToPublic narrows it to float.
			/// </summary>
			public double bestTime;
			public DateTime lastUpdate;

			public ScoreData ToPublic ()
			{
				ScoreData result = new ScoreData ();
				result.scoreId = scoreId;
				result.userId = userId;
				result.zoneId = zoneId;
				result.stageId = stageId;
				result.bestTime = (float)bestTime;
				result.lastUpdate = lastUpdate;
				return result;
			}
		}

		public static void GetScore (int zoneId, int stageId, System.Action<ScoreData> callback)
		{
			Action<ScoreData> responseCallback = delegate(ScoreData obj)
			{
			};
			
			responseCallback += callback;

			// The user id is read when the request is built; no check for an empty or "0" id is
			// made here.
			GetScoreRequest request = new GetScoreRequest (UserData.UserId (), zoneId, stageId);

			RAMScoreClient.Instance().AddRequest(request, delegate( Response response)
			                       {
				    if (response == null) {
					
						// Null here means the request failed, which is indistinguishable to the
						// caller from the "no score" null below.
						responseCallback(null);
				    return;
			        }
					
					GetScoreResponse data_response = (GetScoreResponse)response;

					// A response can arrive without a score, which means the user has none for
					// this stage.
					if(data_response.scoreData != null)
					{
						responseCallback(data_response.scoreData.ToPublic());
					}
					else
					{
						responseCallback(null);
					}

			});
		}
	}
}
