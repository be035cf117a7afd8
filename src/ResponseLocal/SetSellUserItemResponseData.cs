/*
 * Setter response holding success and error only; Default() sets them to false and null.
 */
namespace ResponseLocal
{
	public class SetSellUserItemResponseData : BaseSetterResponseData
	{
		public SetSellUserItemResponseData()
		{
		}

		public new static SetSellUserItemResponseData Default()
		{
			SetSellUserItemResponseData newData = new SetSellUserItemResponseData();
			newData.DefaultSetup();
			return newData;
		}
	}
}
