/*
 * User request naming an ITEMID and an unsigned amount; the parameterless constructor leaves both
 * at their defaults, zero for amount.
 */
namespace RequestLocal
{
	public class SetComposeItemRequest : UserRequest
	{
		public readonly Constant.ITEMID itemId;
		public readonly uint amount;

		public SetComposeItemRequest()
		{
		}

		public SetComposeItemRequest(
			uint userId,
			string accessToken,
			Constant.ITEMID itemId,
			uint amount
		)
			: base
			(
				userId,
				accessToken
			)
		{
			this.itemId   = itemId;
			this.amount = amount;
		}
	}
}
