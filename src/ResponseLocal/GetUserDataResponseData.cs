/*
 * Response wrapping one UserData; unlike the list responses, Default() leaves user null, so
 * callers must check it.
 */
namespace ResponseLocal
{
	public class GetUserDataResponseData : BaseResponseData
	{
		public UserData user;

		public GetUserDataResponseData()
		{
		}

		protected override void DefaultSetup()
		{
			base.DefaultSetup();
			user = null;
		}

		public new static GetUserDataResponseData Default()
		{
			GetUserDataResponseData newData = new GetUserDataResponseData();
			newData.DefaultSetup();
			return newData;
		}
	}
}
