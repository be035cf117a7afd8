/*
 * Holds the player's profile and keeps one instance in a static cache. GetData fills that cache
 * from a JSON string stored in PlayerPrefs or, on first run, builds a default profile, stores it
 * there and caches it. Clear empties the cache, so the next call reads PlayerPrefs again. Save
 * sends the instance to Connection.RAMClient. The three equipped item slots live in a lazily
 * created array, exposed both as ITEMID values and as the string properties item1 to item3.
 */
using UnityEngine;
using System.Collections.Generic;
using Plugins.Json;
using System.Text;
using System;

[Serializable]
public class UserData :Data{
	public string userId;
	public string displayName;
	public string fbId;
	public int backPackSize;
	public uint coin;
	public string email;
	public uint currentZone;
	public uint currentStage;
	private DateTime lastUpdate;
	private static UserData user;

	/// <summary>
	/// The string properties map slots 0 to 2 by enum name. A name that matches no ITEMID member
	/// stores ITEM_NONE instead of throwing.
	/// </summary>
	public string item1{ get{ return items[0].ToString();} set{ try{items[0] = (Constant.ITEMID)Enum.Parse(typeof(Constant.ITEMID), value);}catch{items[0] = Constant.ITEMID.ITEM_NONE;}}}
	public string item2{ get{ return items[1].ToString();} set{ try{items[1] = (Constant.ITEMID)Enum.Parse(typeof(Constant.ITEMID), value);}catch{items[1] = Constant.ITEMID.ITEM_NONE;}}}
	public string item3{ get{ return items[2].ToString();} set{ try{items[2] = (Constant.ITEMID)Enum.Parse(typeof(Constant.ITEMID), value);}catch{items[2] = Constant.ITEMID.ITEM_NONE;}}}

	private Constant.ITEMID[] _items{ get; set;}
	/// <summary>
	/// The array is created on first access, so the item1 to item3 setters work even when
	/// deserialization calls them before anything else.
	/// </summary>
	public Constant.ITEMID[] items{ 
		get{ 
			if (_items == null)
				_items = new Constant.ITEMID[3];
			return _items; 
		} 
	}
	/// <summary>
	/// Written with TIME_PATTERN. If the text does not parse, TryParse sets lastUpdate to
	/// default(DateTime).
	/// </summary>
	public string updatedStr{ get { return lastUpdate.ToString(TIME_PATTERN); } set { DateTime.TryParse(value, out lastUpdate); } }

	public DateTime LastUpdate(){
		return lastUpdate;
	}

	public void Save(SaveDelegate callback){
		SaveDelegate def = (success) => {};
		// Appending the no-op keeps the delegate non-null, so the response handler can invoke it
		// even when callback is null.
		callback += def;
		Connection.RAMClient.instance.SetUserData (
			this, 
			(ResponseLocal.SetUserDataResponseData response) => {
				callback(response.success);
				callback -= def;
			}
		);
	}

	public bool Save(){
		bool ok = false;
		Connection.RAMClient.instance.SetUserData (
			this, 
			(ResponseLocal.SetUserDataResponseData response) => {
				ok = response.success;
			}
		);
		return ok;
	}

	public static void GetData(GetUserDataDelegate callback){
		GetUserDataDelegate def = (user) => {
			//do nothing, a place holder.
		};
		// Appending the no-op keeps the delegate non-null when callback is null.
		callback += def;
		if (user == null) {
			// A stored profile takes precedence over the defaults below. The defaults are written
			// back so the next run loads them from PlayerPrefs.
			if (PlayerPrefs.HasKey("/getuserdata")) {
				string userDataStr = PlayerPrefs.GetString("/getuserdata");
				user = JsonInterface.JsonToObject<UserData>(userDataStr);
			}else {
				UserData newUser = new UserData ();
				newUser.userId = LocalData.UserData.UserId ();
				newUser.displayName = "Test 1";
				newUser.fbId = null;
				newUser.backPackSize = 20;
				newUser.coin = 0;
				newUser.email = null;
				newUser.currentZone = 1;
				newUser.currentStage = 0;
				newUser.items [0] = Constant.ITEMID.ITEM_EMPTY;
				newUser.items [1] = Constant.ITEMID.ITEM_EMPTY;
				newUser.items [2] = Constant.ITEMID.ITEM_EMPTY;
				newUser.updatedStr = Data.CurrentTimeString ();
				PlayerPrefs.SetString ("/getuserdata", newUser.ObjectToJson ());
				PlayerPrefs.Save();
				user = newUser;
			}

			callback (user);
		} else {
			callback (user);
			callback -= def;
		}
	}

	/// <summary>
	/// Counts backpack slots. Each entry of allItems is one unit, and only itemType is read. A new
	/// slot starts at amount 0, and each further entry of the same type increments it while it is
	/// below 20, so one slot takes 21 entries. For example, 25 entries of one type give 2 slots,
	/// and two types with 3 entries each also give 2.
	/// </summary>
	public static int BackpackSlotUsing(UserItemData[] allItems){

		List<SlotCount> slotCounter = new List<SlotCount>();

		foreach(UserItemData item in allItems){
			SlotCount counter = slotCounter.Find(temp => temp.itemId == item.itemType && temp.amount < 20);
			if(counter == null){
				counter = new SlotCount(item.itemType);
				slotCounter.Add(counter);
			}else{
				counter.amount++;
			}
		}

		int result = slotCounter.Count;

		slotCounter.Clear();
		slotCounter = null;
		GC.Collect ();

		return result;
	}

	private class SlotCount{
		public Constant.ITEMID itemId;
		public int amount;

		public SlotCount(Constant.ITEMID itemId){
			this.itemId = itemId;
		}
	}

	/// <summary>
	/// The next GetData then reloads the profile from PlayerPrefs.
	/// </summary>
	public static void Clear(){
		user = null;
	}

	public delegate void GetUserDataDelegate(UserData user);
	public delegate void SaveDelegate(bool success);
}
