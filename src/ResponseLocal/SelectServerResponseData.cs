/*
 * Response with a server ip string; Default() sets ip to empty rather than null, and error to
 * null.
 */
namespace ResponseLocal
{
	public class SelectServerResponseData : BaseResponseData
	{
		public string ip;

		public SelectServerResponseData()
		{
		}

		protected override void DefaultSetup()
		{
			base.DefaultSetup();
			ip = string.Empty;
		}

		public new static SelectServerResponseData Default()
		{
			SelectServerResponseData newData = new SelectServerResponseData();
			newData.DefaultSetup();
			return newData;
		}
	}
}
