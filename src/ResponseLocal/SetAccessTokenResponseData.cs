/*
 * Setter response with only success and error; Default() reports success false and no error.
 */
namespace ResponseLocal
{
	public class SetAccessTokenResponseData : BaseSetterResponseData
	{
		public SetAccessTokenResponseData()
		{
		}


		public new static SetAccessTokenResponseData Default()
		{
			SetAccessTokenResponseData newData = new SetAccessTokenResponseData();
			newData.DefaultSetup();
			return newData;
		}
	}
}
