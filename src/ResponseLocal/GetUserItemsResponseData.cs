/*
 * Response listing UserItemData; Default() sets error null and items to a zero-length array.
 */
namespace ResponseLocal
{
	public class GetUserItemsResponseData : BaseResponseData
	{
		public UserItemData[] items;

		public GetUserItemsResponseData()
		{
		}

		protected override void DefaultSetup()
		{
			base.DefaultSetup();
			items = new UserItemData[0];
		}

		public new static GetUserItemsResponseData Default()
		{
			GetUserItemsResponseData newData = new GetUserItemsResponseData();
			newData.DefaultSetup();
			return newData;
		}
	}
}
