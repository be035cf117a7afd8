/*
 * Response listing ServerData; Default() gives servers as an empty array and error null.
 */
namespace ResponseLocal
{
	public class ServerListResponseData : BaseResponseData
	{
		public ServerData[] servers;

		public ServerListResponseData()
		{
		}

		protected override void DefaultSetup()
		{
			base.DefaultSetup();
			servers = new ServerData[0];
		}

		public new static ServerListResponseData Default()
		{
			ServerListResponseData newData = new ServerListResponseData();
			newData.DefaultSetup();
			return newData;
		}
	}
}
