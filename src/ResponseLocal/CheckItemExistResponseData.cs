/*
 * Response saying whether an item exists; Default() gives exist false and error null.
 */
namespace ResponseLocal
{
	public class CheckItemExistResponseData : BaseResponseData
	{
		public bool exist;

		public CheckItemExistResponseData()
		{
		}

		protected override void DefaultSetup()
		{
			base.DefaultSetup();
			exist = false;
		}


		public new static CheckItemExistResponseData Default()
		{
			CheckItemExistResponseData newData = new CheckItemExistResponseData();
			newData.DefaultSetup();
			return newData;
		}
	}

}
