/*
 * Hashes and encrypts requests for sending and checks them on receipt. GenerateSendString stamps
 * the time and a sequence number, hashes the JSON with hash blank, stores that hash, then encrypts
 * the re-serialized JSON. ToRequest reverses these steps and uses Validate to recompute the hash
 * the same way.
 */
using System;

namespace RequestLocal
{
	public class BasicRequest
	{
		public DateTime timestamp;
		public uint sequence;
		public string hash;

		/// <summary>
		/// Static, so one sequence counter is shared by every request type in the process.
		/// </summary>
		static uint requestSequence = 0;

		public string GenerateSendString()
		{
			// The hash covers the JSON taken with hash blank; Validate blanks it the same way, so
			// both sides hash the same text.
			hash = string.Empty;
            timestamp = DateTime.UtcNow;
			++requestSequence;
			sequence = requestSequence;

			string json = Plugins.Json.JsonInterface.ObjectToJson(this);
            string hashed = Cryptography.Hash.ToHash(json);
			hash = hashed;
			
			json = Plugins.Json.JsonInterface.ObjectToJson(this);

			string sendString = Cryptography.EnDeCryption.EncryptWithBase64(json);
			return sendString;
		}

		public bool ExpireDate()
		{
			// True once more than two minutes have passed since the stamp, for example 2.5 minutes
			// after sending; ToRequest does not check this.
			return (DateTime.UtcNow - timestamp).TotalMinutes > 2.0;
		}

		bool Validate()
		{
			string oldHashedString = hash;
			hash = string.Empty;

			string json = Plugins.Json.JsonInterface.ObjectToJson(this);
			string newHashedString = Cryptography.Hash.ToHash(json);

			bool matched = oldHashedString.Equals(newHashedString);

			hash = oldHashedString;
			return matched;
		}

		public static T ToRequest<T>(string from)
			where T : BasicRequest
		{
			try
			{
				string json = Cryptography.EnDeCryption.DecryptBase64(from);

				T request = Plugins.Json.JsonInterface.JsonToObject<T>(json);

				// A request changed after hashing yields a different hash and comes back as null,
				// as does any decrypt or parse error.
				if (request.Validate())
				{
					return request;
				}
				else
				{
					return null;
				}
			}
			catch (Exception e)
			{
				UnityEngine.Debug.LogError(e);
				return null;
			}

		}
	}
}
