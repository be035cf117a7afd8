/*
 * Setter response with no extra fields; Default() gives success false and a null error.
 */
namespace ResponseLocal
{
	public class SetBonusItemResponseData : BaseSetterResponseData
	{
		public SetBonusItemResponseData()
		{
		}

		public new static SetBonusItemResponseData Default()
		{
			SetBonusItemResponseData newData = new SetBonusItemResponseData();
			newData.DefaultSetup();
			return newData;
		}
	}
}
