/*
 * Loads crafting recipes from a JSON text asset and turns each row into a read-only record: a
 * result item, a cost, and up to four material item ids with amounts. GetData loads the asset
 * synchronously through Resources, and Parse deserializes it into CompositeItemDataJson rows. The
 * private constructor converts the id strings of each row into Constant.ITEMID values. Rows whose
 * first material is unset are dropped, and the callback receives the filtered array before GetData
 * returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Plugins.Json;
using UnityEngine;

public class CompositeItemData:Data{

	private CompositeItemData(CompositeItemDataJson json){
		type = (Constant.ITEMID)Enum.Parse (typeof(Constant.ITEMID), json.id);
		cost = json.cost;
		// A material written as "--" is skipped, so its property keeps the enum's zero value. Any
		// other string must name an ITEMID member, or Enum.Parse throws. The amounts below are
		// copied whatever the material string was.
		if (json.material1 != "--")
			material1 = (Constant.ITEMID)Enum.Parse (typeof(Constant.ITEMID), json.material1);
		if (json.material2 != "--")
			material2 = (Constant.ITEMID)Enum.Parse (typeof(Constant.ITEMID), json.material2);
		if (json.material3 != "--")
			material3 = (Constant.ITEMID)Enum.Parse (typeof(Constant.ITEMID), json.material3);
		if (json.material4 != "--")
			material4 = (Constant.ITEMID)Enum.Parse (typeof(Constant.ITEMID), json.material4);
		material1_num = json.material1_num;
		material2_num = json.material2_num;
		material3_num = json.material3_num;
		material4_num = json.material4_num;
	}

	public Constant.ITEMID type{ get; private set;}
	public int cost{ get; private set;}
	public Constant.ITEMID material1{ get; private set;}
	public int material1_num{ get; private set;}
	public Constant.ITEMID material2{ get; private set;}
	public int material2_num{ get; private set;}
	public Constant.ITEMID material3{ get; private set;}
	public int material3_num{ get; private set;}
	public Constant.ITEMID material4{ get; private set;}
	public int material4_num{ get; private set;}

	/// <summary>
	/// Indexes are 1-based. Any index outside 1 to 4 falls back to material1, so 0 and 5 both
	/// return the first material.
	/// </summary>
	public Constant.ITEMID GetMaterialType(int index){
		switch (index) {
		case 1:
			return material1; 
		case 2:
			return material2;
		case 3:
			return material3;
		case 4:
			return material4; 
		default:
			return material1;
		}
	}

	/// <summary>
	/// Uses the same 1-based mapping and fallback as GetMaterialType, so an index of 7 returns
	/// material1_num.
	/// </summary>
	public int GetMaterialAmount(int index){
		switch (index) {
		case 1:
			return material1_num; 
		case 2:
			return material2_num;
		case 3:
			return material3_num;
		case 4:
			return material4_num; 
		default:
			return material1_num;
		}
	}

	public static void GetData(GetDataDelegate callback){
		// Combining the callback with an empty lambda means a null callback leaves def as the
		// no-op, so the Invoke below does not throw.
		GetDataDelegate def = (list) => {};
		def += callback;
		string filePath = StreamAssetsPath("ComposeItem");
		TextAsset textAsset = Resources.Load<TextAsset>(filePath);
		def.Invoke (Parse (textAsset.text));
	}

	private static IEnumerator WWWCall(WWW www, Action<string, string> callback){
		yield return www;
		callback (www.error, www.text);
	}

	private static CompositeItemData[] Parse(string json){
		CompositeItemDataJson[] data = JsonInterface.JsonToObject<CompositeItemDataJson[]> (json);
		List<CompositeItemData> recipes = new List<CompositeItemData> ();
		for (int i = 0; i < data.Length; i++) {
			CompositeItemData itemData = new CompositeItemData (data [i]);
			// A row whose material1 was "--" keeps the enum's zero value and is left out, so only
			// rows with a real first material become recipes.
			if (itemData.material1 != default(Constant.ITEMID))
				recipes.Add (itemData);
		}
		data = null;
		GC.Collect ();
		return recipes.ToArray ();
	}

	public class CompositeItemDataJson{
		public string id{ get; set;}
		public int cost{ get; set;}
		public string material1{ get; set;}
		public int material1_num{ get; set;}
		public string material2{ get; set;}
		public int material2_num{ get; set;}
		public string material3{ get; set;}
		public int material3_num{ get; set;}
		public string material4{ get; set;}
		public int material4_num{ get; set;}
	}
		
	public delegate void GetDataDelegate(CompositeItemData[] list);
}
