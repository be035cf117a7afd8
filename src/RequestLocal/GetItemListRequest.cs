/*
 * Carries only the user id and access token inherited from UserRequest.
 */
namespace RequestLocal
{
	public class GetItemListRequest : UserRequest
	{
		public GetItemListRequest()
		{
		}

		public GetItemListRequest(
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
