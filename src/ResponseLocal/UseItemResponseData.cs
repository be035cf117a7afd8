/*
 * Setter response without extra fields; Default() returns success false and error null.
 */
namespace ResponseLocal
{
	public class UseItemResponseData : BaseSetterResponseData
	{
		public UseItemResponseData()
		{
		}

		public new static UseItemResponseData Default()
		{
			UseItemResponseData newData = new UseItemResponseData();
			newData.DefaultSetup();
			return newData;
		}
	}
}
