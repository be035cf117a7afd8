/*
 * User request naming a single ITEMID; the parameterless constructor leaves itemId at its enum
 * default.
 */
namespace RequestLocal
{
	public class SetBonusItemRequest : UserRequest
	{
		public readonly Constant.ITEMID itemId;

		public SetBonusItemRequest()
		{
		}

		public SetBonusItemRequest(
			uint userId,
			string accessToken,
			Constant.ITEMID itemId
		)
			: base
			(
				userId,
				accessToken
			)
		{
			this.itemId = itemId;
		}
	}
}
