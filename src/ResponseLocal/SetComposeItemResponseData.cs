/*
 * Carries only the inherited success and error; Default() starts them at false and null.
 */
namespace ResponseLocal
{
	public class SetComposeItemResponseData : BaseSetterResponseData
	{
		public SetComposeItemResponseData()
		{
		}

		public new static SetComposeItemResponseData Default()
		{
			SetComposeItemResponseData newData = new SetComposeItemResponseData();
			newData.DefaultSetup();
			return newData;
		}
	}
}
