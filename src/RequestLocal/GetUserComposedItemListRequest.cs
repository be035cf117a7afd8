/*
 * Adds no fields to UserRequest; both constructors only pass through to it.
 */
namespace RequestLocal
{
	public class GetUserComposedItemListRequest : UserRequest
	{
		public GetUserComposedItemListRequest()
		{
		}

		public GetUserComposedItemListRequest(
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
