/*
 * Response with an exist flag; Default() sets exist false and error null, as
 * CheckItemExistResponseData does.
 */
namespace ResponseLocal
{
	public class UserExistResponseData : BaseResponseData
	{
		public bool exist;

		public UserExistResponseData()
		{
		}

		protected override void DefaultSetup()
		{
			base.DefaultSetup();
			exist = false;
		}


		public new static UserExistResponseData Default()
		{
			UserExistResponseData newData = new UserExistResponseData();
			newData.DefaultSetup();
			return newData;
		}
	}
}
