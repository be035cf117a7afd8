/*
 * Represents items the user owns and keeps a static cache of them. GetItemDatas fills the cache
 * from RAMClient.GetUserItems once and then serves it until Clear resets it. DeleteItem and
 * SellItems clear the cache, load a fresh list, remove entries, write the remaining list as JSON
 * to PlayerPrefs under SAVE_KEY and clear the cache again. SellItems runs a chain of callbacks:
 * item price list, then user data, then owned items, then adding coins, saving the user and
 * finally saving the items.
 */
using System.Collections.Generic;
using UnityEngine;

public class UserItemData : Data
{
    private const string SAVE_KEY = "/getuseritems";

    public readonly uint id;
    public readonly Constant.ITEMID itemType;
    public readonly System.DateTime createDate;
    /// <summary>
    /// Shared by all static methods; null means not loaded, and any non-null array is served as is.
    /// </summary>
    private static UserItemData[] items;
    
    public UserItemData()
    {
    }
    
    /// <summary>
    /// type must match a Constant.ITEMID member name and dateTime must be parseable by
    /// DateTime.Parse, otherwise the constructor throws.
    /// </summary>
    public UserItemData(uint id, string type, string dateTime)
    {
        this.id = id;
        itemType = (Constant.ITEMID) System.Enum.Parse(typeof (Constant.ITEMID), type);
        createDate = System.DateTime.Parse(dateTime);
    }
    
    public delegate void GetItemDatasDelegate(UserItemData[] items);
    
    public bool isNew
    {
        get
        {
            // Compared against UtcNow: an item created 23 hours ago is new, one created 25 hours
            // ago is not.
            return ((System.DateTime.UtcNow - createDate).TotalDays < 1);
        }
    }
    
    public static void GetItemDatas(GetItemDatasDelegate callback)
    {
        GetItemDatasDelegate getItemDataCallback = delegate(UserItemData[] items)
        {
        };
        getItemDataCallback += callback;
        // With a filled cache the callback runs synchronously; otherwise it runs when the server
        // responds and the cache is filled.
        if (items == null)
        {
            Connection.RAMClient.instance.GetUserItems(
                new Connection.RAMClient.GetUserItemsResponse(
                    delegate(ResponseLocal.GetUserItemsResponseData response)
                    {
                        items = response.items;
                        getItemDataCallback(items);
                    }));
        }
        else
        {
            getItemDataCallback(items);
        }
    }
    
    public delegate void AddItemDataDelegate(bool success);
    
    public static void AddItemData(Constant.ITEMID itemId, AddItemDataDelegate callback)
    {
        AddItemDataDelegate addUserItemDataCallback = delegate(bool success)
        {
        };
        addUserItemDataCallback += callback;
        // Passes the server's success flag straight through; the cache is not cleared here.
        Connection.RAMClient.instance.SetBonusItem(
            itemId,
            new Connection.RAMClient.SetBonusItemResponse(
                delegate(ResponseLocal.SetBonusItemResponseData response)
                {
                    addUserItemDataCallback(response.success);
                }));
    }
    
    public delegate void DeleteItemDelegate(bool success);
    
    public static void DeleteItem(Constant.ITEMID itemId, DeleteItemDelegate callback)
    {
        DeleteItemDelegate deleteItemDataCallback = delegate(bool success)
        {
        };
        deleteItemDataCallback += callback;
        GetItemDatasDelegate getUserItemDataCallback = delegate(UserItemData[] items)
        {
            List<UserItemData> remainingItems = new List<UserItemData>(items);
            // FindIndex returns the first match, so only one item of that type is removed even if
            // several exist.
            int index = remainingItems.FindIndex(delegate(UserItemData temp)
            {
                return (temp.itemType == itemId);
            });
            if (index >= 0)
            {
                remainingItems.RemoveAt(index);
                PlayerPrefs.SetString(SAVE_KEY, Plugins.Json.JsonInterface.ObjectToJson(remainingItems));
                PlayerPrefs.Save();
                // Clearing after the write makes the next GetItemDatas reload instead of serving
                // the old list.
                Clear();
                deleteItemDataCallback(true);
            }
            else
            {
                deleteItemDataCallback(false);
            }
        };
        // Clearing before the lookup forces a fresh list, so the removal works on current data.
        Clear();
        GetItemDatas(getUserItemDataCallback);
    }
    
    public delegate void SellItemsDelegate(bool success);
    
    public static void SellItems(Constant.ITEMID[] itemIds, SellItemsDelegate callback)
    {
        SellItemsDelegate sellItemDataCallback = delegate(bool success)
        {
        };
        sellItemDataCallback += callback;
        // Captured by the lambdas below and filled by earlier steps of the chain before
        // getUserItemDataCallback reads them.
        ItemListData[] itemData = null;
        UserData userData = null;
        GetItemDatasDelegate getUserItemDataCallback = delegate(UserItemData[] items)
        {
            List<UserItemData> remainingItems = new List<UserItemData>(items);
            // Each id removes one matching item, so duplicates in itemIds need as many owned
            // items: selling [A, A] with one A fails on the second lookup.
            foreach (Constant.ITEMID id in itemIds)
            {
                int index = remainingItems.FindIndex(delegate(UserItemData temp)
                {
                    return (temp.itemType == id);
                });
                if (index >= 0)
                {
                    // Adds the soldValue of the price-list entry with the same itemId: 100 coins
                    // plus a soldValue of 30 gives 130, held in memory until the save.
                    userData.coin += (uint)System.Array.Find(itemData, delegate(ItemListData temp)
                    { return (temp.itemId == id); }).soldValue;
                    remainingItems.RemoveAt(index);
                }
                else
                {
                    // user don't have this item;
                    UserData.Clear();
                    sellItemDataCallback(false);
                    return;
                }
            }
            userData.Save(delegate(bool userSaveSuccess)
            {
                // save user data and in the success callback save the item 
                if (userSaveSuccess)
                {
                    // Items are written only after the user's coins were saved; if that save
                    // fails, the item list stays as it was.
                    PlayerPrefs.SetString(SAVE_KEY, Plugins.Json.JsonInterface.ObjectToJson(remainingItems));
                    PlayerPrefs.Save();
                    Clear();
                }

                UserData.Clear();
                sellItemDataCallback(userSaveSuccess);
            });
        };
        UserData.GetUserDataDelegate getUserDataCallback = delegate(UserData user)
        {
            userData = user;

            Clear();
            GetItemDatas(getUserItemDataCallback);
        };
        
        // The chain starts with the price list, then reloads user data from a cleared UserData,
        // then reloads items from a cleared cache.
        ItemListData.GetItemList(
            delegate(ItemListData[] items)
            {
                itemData = items;

                UserData.Clear();
                UserData.GetData(getUserDataCallback);
            });
    }

    public static void Clear()
    {
        // Only drops the in-memory cache; nothing stored in PlayerPrefs is touched.
        items = null;
    }
}
