/*
 * Setter response with no fields of its own; Default() yields success false and error null.
 */
namespace ResponseLocal
{
	public class CreateUserResponseData : BaseSetterResponseData
	{
		public CreateUserResponseData()
		{
		}


		public new static CreateUserResponseData Default()
		{
			CreateUserResponseData newData = new CreateUserResponseData();
			newData.DefaultSetup();
			return newData;
		}
	}
}
