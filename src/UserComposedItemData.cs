/*
 * Each instance records one composed item. The user's list of them is kept in a static cache,
 * filled from Connection.RAMClient on the first request and reused until Clear.
 */
using System;

public class UserComposedItemData:Data{
	private Constant.ITEMID _itemId;
	/// <summary>
	/// A name that matches no Constant.ITEMID member is ignored, and the previous id is kept.
	/// </summary>
	public string itemId{ get{ return _itemId.ToString();} set{ try{_itemId = (Constant.ITEMID)Enum.Parse(typeof(Constant.ITEMID), value);}catch{}}}
	private static UserComposedItemData[] items;

	public UserComposedItemData(){

	}

	public UserComposedItemData(Constant.ITEMID itemId){
		_itemId = itemId;
	}

	public Constant.ITEMID GetItemId(){
		return _itemId;
	}

	public static void GetComposedItemList(GetComposedItemListDelegate callback){
		GetComposedItemListDelegate def = (UserComposedItemData[] items) => {
			//do nothing, a place holder
		};
		// Appending the no-op makes the delegate non-null even when callback is null, so both
		// invocations below can run.
		callback += def;
		// On a cache miss the callback runs whenever the client's response arrives. On a hit it
		// runs before this method returns.
		if (items == null) {
			Connection.RAMClient.instance.GetUserComposedItemList (
				(ResponseLocal.GetUserComposedItemListResponseData response) => {
					items = response.items;
					callback (items);
					callback -= def;
				}
			);
		} else {
			callback (items);
			callback -= def;
		}
	}

	/// <summary>
	/// The next GetComposedItemList then asks the client again.
	/// </summary>
	public static void Clear(){
		items = null;
	}

	public delegate void GetComposedItemListDelegate(UserComposedItemData[] items);
}
