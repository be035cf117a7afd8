/*
 * Request for a new account; the password field holds the hash of the username followed by the
 * password, not the raw password.
 */
using System.CodeDom;
using Plugins.Json;

namespace RequestLocal
{
	public class CreateUserRequest : BasicRequest
	{
		public readonly string username;
		public readonly string password;

		public CreateUserRequest(string username, string password)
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
