namespace RequestLocal
{
	public class LoginRequest : BasicRequest
	{
		public readonly string username;
		public readonly string password;

		public LoginRequest(){}

		public LoginRequest(string username, string password)
		{
			this.username = username;
			this.password = GeneratePassword(username, password);
		}

		private string GeneratePassword(string username, string password)
		{
			return Cryptography.Hash.ToHash(username + password);
		}
	}
}
