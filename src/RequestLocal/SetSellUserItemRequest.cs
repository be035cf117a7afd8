/*
 * User request listing the user item ids to sell; the array reference is kept as passed, not
 * copied.
 */
namespace RequestLocal
{
	public class SetSellUserItemRequest : UserRequest
	{
		public readonly uint[] userItemIds;

		public SetSellUserItemRequest()
		{
		}

		public SetSellUserItemRequest(
			uint userId,
			string accessToken,
			uint[] userItemIds
		)
			: base
			(
				userId,
				accessToken
			)
		{
			this.userItemIds = userItemIds;
		}
	}
}
