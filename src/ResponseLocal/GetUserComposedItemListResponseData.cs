/*
 * Response listing UserComposedItemData; through the DefaultSetup chain, Default() clears error in
 * the base and then sets items to an empty array.
 */
namespace ResponseLocal
{
	public class GetUserComposedItemListResponseData : BaseResponseData
	{
		public UserComposedItemData[] items;

		public GetUserComposedItemListResponseData()
		{
		}

		protected override void DefaultSetup()
		{
			base.DefaultSetup();
			items = new UserComposedItemData[0];
		}

		public new static GetUserComposedItemListResponseData Default()
		{
			GetUserComposedItemListResponseData newData = new GetUserComposedItemListResponseData();
			newData.DefaultSetup();
			return newData;
		}
	}
}
