/*
 * Holds one stage result and uploads it through the score client, reporting the server's success
 * flag, or false when no response arrives.
 */
using System;
using LocalData;
using NetworkData;
using NetworkConnector;

namespace LocalData
{
	public class UploadScoreData
	{
		public string userId;
		public int zoneId;
		public int stageId;
		/// <summary>
		/// Defaults to float.MaxValue, widened to double, until a time is set.
		/// </summary>
		public double timeUsed = float.MaxValue;

		public UploadScoreData()
		{

		}

		public void UploadScore(Action<bool> callback)
		{
			Action<bool> def = (obj) => {};
			def += callback;
			NetworkData.UploadScoreRequest request = new NetworkData.UploadScoreRequest(this);
			NetworkConnector.RAMScoreClient.Instance().AddRequest (request, (response) => {
				if(response == null)
				{
					def.Invoke(false);
				}
				else
				{
					var data = (NetworkData.UploadScoreResponse)response;
					def(data.success);
				}
			});
		}
	}
}
