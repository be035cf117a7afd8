/*
 * Abstract base adding the userId and accessToken that most requests here carry.
 */
namespace RequestLocal
{
	public abstract class UserRequest : BasicRequest
	{
		public readonly uint userId;
		public readonly string accessToken;

		public UserRequest()
		{
		}

		public UserRequest(
			uint userId,
			string accessToken
		)
		{
			this.userId = userId;
			this.accessToken = accessToken;
		}
	}
}
