/*
 * Loads the general item catalogue from the ItemListData text asset once and keeps it in a static
 * cache that later requests reuse until Clear empties it. GetItemList starts the RetrieveData
 * coroutine through CoroutineStarter. On a miss, RetrieveData reads and parses the asset, then
 * hands the cached array to the callback. The private constructor converts each row, parsing the
 * id into Constant.ITEMID and keeping three language versions of the name and function text for
 * the localized getters.
 */
using UnityEngine;
using System.Collections;
using Plugins.Json;
using System;

/// <summary>
/// 雑貨データ。
/// </summary>
[Serializable]
public class ItemListData : Data{

	/// <summary>
	/// The public parameterless constructor leaves every property at its default. Loaded entries
	/// come only from the private constructor.
	/// </summary>
	public ItemListData(){

	}

	private ItemListData(ItemListDataJson data){
		itemId = (Constant.ITEMID)Enum.Parse (typeof(Constant.ITEMID), data.id);
		nameEng = data.name;
		nameChi = data.nameChi;
		nameChiS = data.nameChiS;
		// The integer is cast without a check, so a value other than 1 or 2 gives an unnamed
		// Category value.
		category = (ItemListData.Category)data.categoryInt;
		functionEng = data.function;
		functionChi = data.functionChi;
		functionChiS = data.functionChiS;
		rare = data.rare;
		stage = data.stage;
		cost = data.cost;
		soldValue = data.soldValue;
		buyValue = data.buyValue;
		dropRate = (float)data.dropRate;
		// If updatedStr is null or not a date, the error is swallowed and updated stays at
		// default(DateTime).
		try{
			updated = DateTime.Parse(data.updatedStr);
		}catch{
			
		}
	}

	public string name {
		get{
			switch (GameData.GetLanguage ()) {
			case Constant.Language.CNS:
				return nameChiS;
			case Constant.Language.CN:
				return nameChi;
			case Constant.Language.EN:
			default:
				return nameEng;
			}
		}
	}

	/// <summary>
	/// The cases are ordered differently from name but map the same way. Any other language falls
	/// back to English.
	/// </summary>
	public string function {
		get{
			switch (GameData.GetLanguage ()) {
			case Constant.Language.CN:
				return functionChi;
			case Constant.Language.CNS:
				return functionChiS;
			case Constant.Language.EN:
			default:
				return functionEng;
			}
		}
	}

	public Constant.ITEMID itemId { get; private set; }

	public Category category { get; private set; }

	public int rare { get; private set; }

	public float dropRate { get; private set; }

	public int stage { get; private set; }

	public int cost { get; private set;}

	public int soldValue { get; private set; }

	public int buyValue { get; private set; }

	public DateTime updated{get; private set;}

	protected string nameEng { get; set;}
	protected string nameChi { get; set;}
	protected string nameChiS { get; set;}
	protected string functionEng { get; set;}
	protected string functionChi { get; set;}
	protected string functionChiS { get; set;}


	/// <summary>
	/// A null cache means not loaded, which is also the state after a failed parse or after Clear,
	/// so the next request reads the asset again.
	/// </summary>
	private static ItemListData[] items = null;

	/// <summary>
	/// If parsing throws, the error is logged and items stays null, so nothing partial is cached;
	/// the callback still runs with it.
	/// </summary>
	private static IEnumerator RetrieveData(GetItemListDelegate callback){
		// On a cache hit no yield is reached, so the callback runs during the StartCoroutine call
		// itself. On a miss it runs one frame later.
		if(items == null){
			string filePath = StreamAssetsPath("ItemListData");
			string str = "[]";
			var textAsset = Resources.Load<TextAsset> (filePath);
			str = textAsset.text;
			yield return null;
			try{
				var jsonData = JsonInterface.JsonToObject<ItemListDataJson[]> (str);
				items = new ItemListData[jsonData.Length];
				for (int i = 0; i < jsonData.Length; i++)
					items [i] = new ItemListData (jsonData [i]);
			}catch(Exception e){
				Debug.LogError (e);
				items = null;
			}
		}
		callback (items);
	}

	public static void GetItemList(GetItemListDelegate callback){
		// A null callback leaves def as the placeholder, so RetrieveData can invoke it
		// unconditionally.
		GetItemListDelegate def = (items) => {
			//do nothing, just a place holder
		};
		def += callback;
		CoroutineStarter.Instance ().StartCoroutine (RetrieveData (def));
	}

	/// <summary>
	/// Forces the next GetItemList to reload and reparse the asset.
	/// </summary>
	public static void Clear(){
		items = null;
	}
		
	private class ItemListDataJson {
		public string id { get; set; }
		public string name { get; set; }
		public string nameChi { get; set; }
		public string nameChiS { get; set; }
		public int categoryInt { get; set; }
		public string function { get; set; }
		public string functionChi { get; set; }
		public string functionChiS { get; set; }
		public int rare{ get; set; }
		public double dropRate{ get; set; }
		public int stage{ get; set; }
		public int cost{ get; set; }
		public int soldValue{ get; set; }
		public int buyValue{ get; set; }
		public string updatedStr{ get; set; }

	}

	/// <summary>
	/// The numbering matches the categoryInt values the constructor casts from.
	/// </summary>
	public enum Category : int {
		Material = 1,
		Consumable = 2,
	}

	public delegate void GetItemListDelegate(ItemListData[] items);
}
