/*
 * Login result with a success flag, user_id and accessToken; Default() yields false, 0 and an
 * empty token, with error null.
 */
namespace ResponseLocal
{
	public class LoginResponseData : BaseSetterResponseData
	{
		public uint user_id;
		public string accessToken;

		public LoginResponseData()
		{
		}

		protected override void DefaultSetup()
		{
			base.DefaultSetup();
			user_id = 0;
			accessToken = string.Empty;
		}


		public new static LoginResponseData Default()
		{
			LoginResponseData newData = new LoginResponseData();
			newData.DefaultSetup();
			return newData;
		}
	}
}
