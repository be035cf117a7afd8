/*
 * A UserRequest with no extra fields; both constructors defer to the base.
 */
namespace RequestLocal
{
	public class GetUserDataRequest : UserRequest
	{
		public GetUserDataRequest(){}

		public GetUserDataRequest(
			uint userId, 
			string accessToken
		):base(
			userId,
			accessToken
		)
		{}
	}
}
