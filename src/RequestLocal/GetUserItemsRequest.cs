/*
 * Identifies the user by id and access token only, adding no fields.
 */
namespace RequestLocal
{
	public class GetUserItemsRequest : UserRequest
	{
		public GetUserItemsRequest()
		{
		}

		public GetUserItemsRequest(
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
