/*
 * Holds a fixed catalogue of error codes with user-facing messages, plus a JSON round trip.
 * ToString serializes an Error to JSON and FromString parses it back, giving null instead of
 * throwing on bad input. IsEqualTo then compares such parsed errors against the static constants.
 */
using Plugins.Json;

namespace Constant
{
	public class Error
	{
		#region Constant

		/// <summary>
		/// Codes run from 0 to 14 in declaration order, and each is distinct, which IsEqualTo
		/// depends on.
		/// </summary>
		public static readonly Error ERROR_UNKNOWN = new Error(0, "Unknow Error");
		public static readonly Error ERROR_FORCE_LOGOUT = new Error(1, "Critical error. Force to logout.");
		public static readonly Error ERROR_FAIL_REACH_SERVER_LIST = new Error(2, "Cannot retrieve server list.");
		public static readonly Error ERROR_FAIL_REACH_USER = new Error(3, "Cannot retrieve user data.");
		public static readonly Error ERROR_BAD_REQUEST = new Error(4, "Bad request.");
		public static readonly Error ERROR_REQUEST_TIMEOUT = new Error(5, "Request timeout.");
		public static readonly Error ERROR_NO_USER_WRONG_PASSWORD = new Error(6, "User not exist or password incorrect.");
		public static readonly Error ERROR_USERNAME_PATTERN = new Error(7, "Only contain letter and 0-9.");
		public static readonly Error ERROR_USERNAME_LENGTH = new Error(8, "Username must longer than 5.");
		public static readonly Error ERROR_USER_EXIST = new Error(9, "Username already exist.");
		public static readonly Error ERROR_NOT_LOGIN = new Error(10, "Please login first.");
		public static readonly Error ERROR_SERVER_UNAVAILABLE = new Error(11, "Server is unavaible.");
		public static readonly Error ERROR_INVALID_ACCESS = new Error(12, "Invalid access.");
		public static readonly Error ERROR_MONEY_NOT_ENOUGH = new Error(13, "Not enough money");
		public static readonly Error ERROR_MATERIAL_NOT_ENOUGH = new Error(14, "Not enough material");

		#endregion

		/// <summary>
		/// The only field IsEqualTo looks at.
		/// </summary>
		public readonly uint code;

		public readonly string description;


		public Error()
		{
		}

		public Error
		(
			uint code,
			string description
		)
		{
			this.code = code;
			this.description = description;
		}

		public override string ToString()
		{
			return JsonInterface.ObjectToJson(this);
		}

		/// <summary>
		/// Compares codes only, so two errors with code 5 match even if their descriptions differ;
		/// error must not be null.
		/// </summary>
		public bool IsEqualTo(Error error)
		{
			return code == error.code;
		}

		/// <summary>
		/// Any parse exception yields null, so callers must null-check the result.
		/// </summary>
		public static Error FromString(string input)
		{
			try
			{
				return JsonInterface.JsonToObject<Error>(input);
			}
			catch
			{
				return null;
			}
		}
	}
}
