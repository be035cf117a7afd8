/*
 * Loads leaderboard entries for one zone and stage over a chosen period. The three getters differ
 * only in the Type they put in LeaderboardRequest. Server entries arrive as Local objects with a
 * double bestTime and are converted by ConvertToGlobal into LearderboardData with a float time. A
 * null response gives an empty array, but a response whose data is null gives the caller null.
 */
using System;
using NetworkConnector;
using NetworkData;
using UnityEngine;

namespace LocalData
{
	public class LearderboardData
	{
		/// <summary>
		/// The period value sent in every LeaderboardRequest; each getter hard-codes one member.
		/// </summary>
		public enum Type
		{
			ALL,
			MONTH,
			WEEK
		}
		
		public LearderboardData()
		{
		}
		
		public string displayName;
		public float bestTime;

		
		public class Local
		{
			
			public Local()
			{
				
			}
			
			public Local(LearderboardData data)
			{
				this.bestTime = data.bestTime;
				this.displayName = data.displayName;
			}
			
			public double bestTime;

			public string displayName;

			public LearderboardData ToGlobal ()
			{
				LearderboardData result = new LearderboardData ();
				// Narrowing to float keeps only about seven significant digits of the time.
				result.bestTime = (float)bestTime;
				result.displayName = displayName;

				return result;
			}

			public static LearderboardData[] ConvertToGlobal (Local[] datas)
			{
				// Null input passes through as null rather than becoming an empty array.
				if (datas == null) {
					return null;
				}

				LearderboardData[] result = new LearderboardData[datas.Length];
                for(int i = 0; i < datas.Length; i++)
                {
					result[i] = datas[i].ToGlobal();
                }
				return result;
			}
		}

		public static void GetAllTime (int zoneId, int stageId, Action<LearderboardData[]> callback)
		{
			Action<LearderboardData[]> responseCallback = delegate(LearderboardData[] obj)
			{
			};

			responseCallback += callback;
				
			// ALL selects the all-time board; GetMonth and GetWeek are identical apart from this
			// value.
			LeaderboardRequest request = new LeaderboardRequest (Type.ALL, zoneId, stageId);

			RAMScoreClient.ResponseDelegate response = delegate(Response response_)
			{
                if (response_ == null)
                {
                    responseCallback(new LearderboardData[0]);
                }
				else
				{
					LeaderboardResponse data_response = (LeaderboardResponse)response_;
					
					// ConvertToGlobal can return null here when data is null, so callers must
					// handle both an empty array and null.
					responseCallback(Local.ConvertToGlobal(data_response.data));
				}

			};
				
			RAMScoreClient.Instance().AddRequest(request, response);
		}

		public static void GetMonth (int zoneId, int stageId, Action<LearderboardData[]> callback)
		{
			Action<LearderboardData[]> responseCallback = delegate(LearderboardData[] obj)
			{
			};
			
			responseCallback += callback;
			
			// Same flow as GetAllTime, with MONTH as the period.
			LeaderboardRequest request = new LeaderboardRequest (Type.MONTH, zoneId, stageId);
			
			RAMScoreClient.ResponseDelegate response = delegate (Response response_)
			{
                if (response_ == null)
                {
                    responseCallback(new LearderboardData[0]);
                }
				else
				{
					LeaderboardResponse data_response = (LeaderboardResponse)response_;
					
					responseCallback(Local.ConvertToGlobal(data_response.data));
				}
			};
			
			RAMScoreClient.Instance().AddRequest(request, response);
		}

		public static void GetWeek (int zoneId, int stageId, Action<LearderboardData[]> callback)
		{
			Action<LearderboardData[]> responseCallback = delegate(LearderboardData[] obj)
			{
			};
			
			responseCallback += callback;
			
			// Same flow as GetAllTime, with WEEK as the period.
			LeaderboardRequest request = new LeaderboardRequest (Type.WEEK, zoneId, stageId);
			
			RAMScoreClient.ResponseDelegate response = delegate (Response response_)
			{
                if (response_ == null)
                {
                    responseCallback(new LearderboardData[0]);
                }
				else
				{
					LeaderboardResponse data_response = (LeaderboardResponse)response_;
					
					responseCallback(Local.ConvertToGlobal(data_response.data));
				}

			};
			
			RAMScoreClient.Instance().AddRequest(request, response);
		}
	}
}
