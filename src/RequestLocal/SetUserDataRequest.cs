/*
 * User request carrying a whole UserData object alongside the credentials.
 */
namespace RequestLocal
{
	public class SetUserDataRequest : UserRequest
	{
		public readonly UserData user;

		public SetUserDataRequest(){}

		public SetUserDataRequest(
			uint userId,
			string accessToken,
			UserData user
		)
			: base(
			userId,
			accessToken
		)
		{
			this.user = user;
		}
	}
}
