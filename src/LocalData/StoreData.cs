/*
 * Builds the in-app store catalogue from a fixed table keyed by product number, sorts it for
 * display and starts purchases. GetData(int) turns a number into a product whose id is the prefix
 * plus that number, GetData(string) parses such an id back, and idIndex recovers the number from
 * id. Purchase saves the callback in a static field, then either fakes a successful purchase or
 * hands the id to InAppManager.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

namespace LocalData
{
	public class StoreData
	{
		/// <summary>
		/// Set by Purchase on every call; the debug path passes this stored delegate to the demo
		/// coroutine.
		/// </summary>
		public static Action<StoreData, bool> purchasecallback = null;

		private const string PREFIX = "inapp";

		public string id
		{
			get;
			set;
		}

		public int idIndex
		{
			get{
				// For id "inapp3", skipping the five prefix characters leaves "3", so this returns
				// 3; an id not in that form makes int.Parse throw.
				return int.Parse(id.Substring(PREFIX.Length));
			}
		}

		public int coin
		{
			get;
			set;
		}

		public string price
		{
			get;
			set;
		}

		public int discount
		{
			get;
			set;
		}

		public StoreData()
		{

		}

		public StoreData(string id, int coin, string price)
		{
			this.id = id;
			this.coin = coin;
			this.price = price;
		}

		public static StoreData GetData(string sz)
		{
			// Skips five characters, the length of the prefix, so "inapp12" parses to 12, which
			// GetData(int) then maps to null.
			string number = sz.Substring(5);
			int n = int.Parse(number);
			Debug.Log("StoreData:" + n);
			return GetData(n);
		}

		public static StoreData GetData(int id)
		{
			var result = new StoreData();
			result.id = PREFIX + id;
			float price = 0;
			switch(id)
			{
			case 1:
				result.coin = 1000;
				price = 0.99f;
				result.discount = 0;
				break;
			case 2:
				result.coin = 2000;
				price = 1.99f;
				result.discount = 0;
				break;
			case 3:
				result.coin = 6500;
				price = 4.99f;
				result.discount = 23;
				break;
			case 4:
				result.coin = 15000;
				price = 9.99f;
				result.discount = 33;
				break;
			case 5:
				result.coin = 37500;
				price = 19.99f;
				result.discount = 46;
				break;
			case 6:
				result.coin = 120000;
				price = 49.99f;
				result.discount = 50;
				break;
			case 7:
				result.coin = 300000;
				price = 99.99f;
				result.discount = 60;
				break;
			case 8:
				result.coin = 0;
				price = 1.99f;
				result.discount = 0;
				break;

			case 9:
				result.coin = 0;
				price = 0.99f;
				result.discount = 0;
				break;

			case 10:
				result.coin = 0;
				price = 0.99f;
				result.discount = 0;
				break;
			// Any number outside 1 to 10 yields null rather than a product.
			default:
				return null;
			}
			// The price is kept only as display text, so 4.99f becomes "US $4.99".
			result.price = string.Format("US ${0:0.00}", price);
			return result;
		}

		public static void GetData(Action<StoreData[]> callback)
		{
			// Combining the callback with an empty lambda lets def be invoked even when callback
			// is null.
			Action<StoreData[]> def = (obj) => {};
			def += callback;
			List<StoreData> arr = new List<StoreData>();
			// Only numbers 1 through 9 are listed.
			for(int n = 1; n <= 9; n++)
			{
				var data = StoreData.GetData(n);
				arr.Add(data);
			}
			// Products numbered above 7 come first, highest number first, then the coin packs by
			// ascending coin count, giving the order 9, 8, 1, 2, 3, 4, 5, 6, 7.
			arr.Sort((x, y) => {
				if(x.idIndex > 7 && y.idIndex > 7)
				{
					return -x.idIndex.CompareTo(y.idIndex);
				}
				else if(x.idIndex > 7)
				{
					return -1;
				}
				else if(y.idIndex > 7)
				{
					return 1;
				}
				else
				{
					return x.coin.CompareTo(y.coin);
				}
			});
			def(arr.ToArray());
			arr = null;
			GC.Collect();
		}

		public static void Purchase(StoreData data, Action<StoreData, bool> callback)
		{
			purchasecallback = callback;
			if(Debug.isDebugBuild)
			{
				CoroutineStarter.Instance().StartCoroutine(DemoPurchase(data, purchasecallback));
				return;
			}
			// Release builds pass only the product id to InAppManager.
			InAppManager.BuyGameItem(data.id);
		}

		static IEnumerator DemoPurchase(StoreData data, Action<StoreData, bool> callback)
		{
			// Waits a random 1 to 3 seconds, then always reports success.
			yield return new WaitForSeconds(UnityEngine.Random.Range(1f, 3f));
			callback(data, true);
		}

	}
}
