/*
 * Request with no fields of its own beyond the user id and access token.
 */
namespace RequestLocal
{
	public class GetCompositeItemListRequest : UserRequest
	{
		public GetCompositeItemListRequest()
		{
		}

		public GetCompositeItemListRequest(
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
