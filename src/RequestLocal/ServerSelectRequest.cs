/*
 * Request carrying the chosen serverId alongside the user id and access token.
 */
namespace RequestLocal
{
	public class ServerSelectRequest : UserRequest
	{
		public readonly uint serverId;
		public ServerSelectRequest(){}
		public ServerSelectRequest(
			uint userId, 
			string accessToken,
			uint serverId
		):base(
			userId, 
			accessToken
		)
		{
			this.serverId = serverId;
		}
	}
}
