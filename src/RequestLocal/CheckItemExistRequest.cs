/*
 * Request naming one ITEMID on top of the user id and access token from UserRequest.
 */
namespace RequestLocal
{
	public class CheckItemExistRequest : UserRequest
	{
		public readonly Constant.ITEMID itemId;
		public CheckItemExistRequest(){}

		public CheckItemExistRequest(
			uint userId, 
			string accessToken,
			Constant.ITEMID itemId
		):base(
			userId,
			accessToken
		)
		{
			this.itemId = itemId;
		}
	}

}
