/*
 * Carries userId and accessToken directly on BasicRequest rather than through UserRequest, with
 * the same two fields.
 */
namespace RequestLocal
{
	public class SetAccessTokenRequest : BasicRequest
	{
		public readonly uint userId;
		public readonly string accessToken;

		public SetAccessTokenRequest()
		{
		}

		public SetAccessTokenRequest(
			uint userId, 
			string accessToken
		)
		{
			this.userId = userId;
			this.accessToken = accessToken;
		}
	}
}
