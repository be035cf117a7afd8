/*
 * Response listing ItemListData; its Default() holds zero items and no error, with items not null.
 */
namespace ResponseLocal
{
	public class GetItemListResponseData : BaseResponseData
	{
		public ItemListData[] items;

		public GetItemListResponseData()
		{
		}

		protected override void DefaultSetup()
		{
			base.DefaultSetup();
			items = new ItemListData[0];
		}

		public new static GetItemListResponseData Default()
		{
			GetItemListResponseData newData = new GetItemListResponseData();
			newData.DefaultSetup();
			return newData;
		}
	}
}
