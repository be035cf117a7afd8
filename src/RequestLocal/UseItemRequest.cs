/*
 * User request naming the ITEMID to use, beside the user id and access token.
 */
namespace RequestLocal
{
	public class UseItemRequest : UserRequest
	{
		public readonly Constant.ITEMID itemId;

		public UseItemRequest()
		{
		}

		public UseItemRequest(
			uint userId,
			string accessToken,
			Constant.ITEMID itemId
		)
			: base(
				userId,
				accessToken
			)
		{
			this.itemId = itemId;
		}
	}
}
