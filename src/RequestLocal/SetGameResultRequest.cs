/*
 * Game result for a user: coins, stars, time used, win flag and game id, plus the collected items
 * tallied per item.
 */
using System.Collections.Generic;
using Constant;

namespace RequestLocal
{
	public class SetGameResultRequest : UserRequest
	{
		public readonly uint coin;
		public readonly Dictionary<string, uint> items;
		public readonly bool win;
		public readonly string gameId;
		public readonly uint star;
		public readonly uint timeUsed;

		public SetGameResultRequest()
		{
		}

		public SetGameResultRequest(
			uint userId,
			string accessToken,
			string gameId,
			uint coin,
			uint star,
			uint timeUsed,
			ITEMID[] collected,
			bool win
		)
			: base
			(
				userId,
				accessToken
			)
		{
			this.timeUsed = timeUsed;
			this.coin = coin;
			this.star = star;
			this.win = win;
			this.gameId = gameId;

			// Counts repeats by enum name: collecting X, Y, X gives {"X": 2, "Y": 1}. An empty
			// array gives an empty map, and collected must not be null.
			items = new Dictionary<string, uint>();
			foreach (ITEMID item in collected)
			{
				if (!items.ContainsKey(item.ToString()))
					items.Add(item.ToString(), 0);
				items[item.ToString()]++;
			}
		}
	}
}
