/*
 * A bare UserRequest subclass: user id and access token, nothing more.
 */
namespace RequestLocal
{
	public class GetUserStageRequest : UserRequest
	{
		public GetUserStageRequest()
		{
		}

		public GetUserStageRequest(
			uint userId,
			string accessToken
		)
			: base(
				userId,
				accessToken
			)
		{
		}
	}
}
