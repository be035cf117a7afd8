/*
 * List of CompositeItemData; Default() gives error null and an empty items array, so items.Length
 * is 0 rather than a null dereference.
 */
namespace ResponseLocal
{
	public class GetCompositeItemListResponseData : BaseResponseData
	{
		public CompositeItemData[] items;

		public GetCompositeItemListResponseData()
		{
		}

		protected override void DefaultSetup()
		{
			base.DefaultSetup();
			items = new CompositeItemData[0];
		}

		public new static GetCompositeItemListResponseData Default()
		{
			GetCompositeItemListResponseData newData = new GetCompositeItemListResponseData();
			newData.DefaultSetup();
			return newData;
		}
	}
}
