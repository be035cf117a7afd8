/*
 * Inherits success and error unchanged; Default() uses the BaseSetterResponseData setup, so
 * success is false.
 */
namespace ResponseLocal
{
	public class SetUserDataResponseData : BaseSetterResponseData
	{
		public SetUserDataResponseData()
		{
		}

		public new static SetUserDataResponseData Default()
		{
			SetUserDataResponseData newData = new SetUserDataResponseData();
			newData.DefaultSetup();
			return newData;
		}
	}
}
