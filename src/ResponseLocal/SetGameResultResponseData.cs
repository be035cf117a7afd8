/*
 * Setter response adding nothing; its Default() runs the inherited DefaultSetup, so success is
 * false.
 */
namespace ResponseLocal
{
	public class SetGameResultResponseData : BaseSetterResponseData
	{
		public SetGameResultResponseData()
		{
		}

		public new static SetGameResultResponseData Default()
		{
			SetGameResultResponseData newData = new SetGameResultResponseData();
			newData.DefaultSetup();
			return newData;
		}
	}
}
