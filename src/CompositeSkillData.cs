/*
 * Holds, for each player character, the experience, cost and up to four material requirements of
 * each of four levels. GetData reads a JSON text asset with one row per character and level.
 * ConvertPrivateToPublic folds those rows into one CompositeSkillData per character, filling that
 * character's level slots as rows arrive. Callers then query a level through the getters, which
 * index the fixed levels 1 to 4 and a zero-based material slot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Plugins.Json;
using UnityEngine;
using System.Reflection;

public class CompositeSkillData:Data{

	/// <summary>
	/// Mirrors one JSON row, with amounts held as strings. ConvertPrivateToPublic reads the
	/// material fields by name through reflection, so the materialNId and materialNAmount naming
	/// has to be kept.
	/// </summary>
	private class CompositeSkillDataPrivate{
		public string characterId{ get; set;}
		public int lv{ get; set;}
		public int exp{ get; set;}
		public int cost{ get; set;}
		public string material1Id{ get; set;}
		public string material1Amount{ get; set;}
		public string material2Id{ get; set;}
		public string material2Amount{ get; set;}
		public string material3Id{ get; set;}
		public string material3Amount{ get; set;}
		public string material4Id{ get; set;}
		public string material4Amount{ get; set;}
	}


	private class Mat{
		public Constant.ITEMID itemId;
		public int amount;
	}

	private class Lv{
		public int exp;
		public int cost;
		/// <summary>
		/// Four slots are allocated up front, so ConvertPrivateToPublic can write any slot from 0
		/// to 3 without creating it. Unfilled slots keep the enum's zero value and amount 0.
		/// </summary>
		public Mat[] material = new Mat[]{new Mat(),new Mat(),new Mat(),new Mat()};
	}

	public PLAYERID playerId{ get; private set;}
	private Dictionary<int, Lv> allLv;

	/// <summary>
	/// Only levels 1 to 4 exist from construction, so any other level number makes the dictionary
	/// indexer throw KeyNotFoundException.
	/// </summary>
	public CompositeSkillData(){
		allLv = new Dictionary<int, Lv>{
			{1, new Lv()},
			{2, new Lv()},
			{3, new Lv()},
			{4, new Lv()},
		};
	}

	/// <summary>
	/// Sums the exp of levels 1 through min(level, 4). With exp 10, 20, 30 and 40, level 2 gives
	/// 30, level 9 gives 100, and level 0 or less gives 0.
	/// </summary>
	public int GetExpNeeded(int level){
		int result = 0;
		for (int i = 1; i <= Mathf.Min (level, 4); i++)
			result += allLv [i].exp;
		return result;
	}

	public int GetTotalExp(){
		int result = 0;

		foreach (KeyValuePair<int, Lv> pair in allLv)
			result += pair.Value.exp;

		return result;
	}

	public int GetCost(int lv){
		return allLv [lv].cost;
	}

	/// <summary>
	/// materialIndex is zero-based (0 to 3), unlike the 1-based index of CompositeItemData.
	/// </summary>
	public Constant.ITEMID GetMaterialId(int lv, int materialIndex){
		return allLv [lv].material [materialIndex].itemId;
	}

	public int GetMaterialAmount(int lv, int materialIndex){
		return allLv [lv].material [materialIndex].amount;
	}

	private static CompositeSkillData[] ConvertPrivateToPublic(CompositeSkillDataPrivate[] privateList){
		List<CompositeSkillData> result = new List<CompositeSkillData> ();

		foreach (CompositeSkillDataPrivate data in privateList) {
			// Rows are grouped by character by comparing the row's id string with the enum name of
			// each character already created. Rows for one character may therefore come in any
			// order.
			CompositeSkillData skill = result.Find (temp => temp.playerId.ToString() == data.characterId);
			if (skill == null) {
				skill = new CompositeSkillData ();
				skill.playerId = (PLAYERID)Enum.Parse (typeof(PLAYERID), data.characterId);
				result.Add (skill);
			}
			skill.allLv [data.lv].exp = data.exp;
			skill.allLv [data.lv].cost = data.cost;
			for (int i = 1; i <= 4; i++) {
				PropertyInfo propId = typeof(CompositeSkillDataPrivate).GetProperty (string.Format ("material{0}Id", i), BindingFlags.Instance | BindingFlags.Public);
				PropertyInfo propAmt = typeof(CompositeSkillDataPrivate).GetProperty (string.Format ("material{0}Amount", i), BindingFlags.Instance | BindingFlags.Public);
				string strItemId = (string)propId.GetValue (data, null);
				// The amount is parsed even when the slot is "--", so every amount column must
				// hold a valid integer or int.Parse throws.
				int amount = int.Parse((string)propAmt.GetValue (data, null));
				// Slot i maps to array index i - 1. A "--" slot is left unchanged and keeps
				// whatever it held before.
				if (strItemId != "--") {
					skill.allLv [data.lv].material [i - 1].itemId = (Constant.ITEMID)Enum.Parse (typeof(Constant.ITEMID), strItemId);
					skill.allLv [data.lv].material [i - 1].amount = amount;
				}
			}
			
		}

		return result.ToArray ();
	}

	private static IEnumerator DataGet(WWW www, GetDataDelegate callback){
		yield return www;
		CompositeSkillDataPrivate[] privateSkills = JsonInterface.JsonToObject<CompositeSkillDataPrivate[]> (www.text);
		CompositeSkillData[] result = ConvertPrivateToPublic (privateSkills);
		callback (result);
	}

	public static void GetData(GetDataDelegate callback){
		GetDataDelegate def = (list) => {};
		def += callback;
		string filePath = StreamAssetsPath("ComposeSkill");
		TextAsset textAsset = Resources.Load<TextAsset>(filePath);
		CompositeSkillDataPrivate[] privateSkills = JsonInterface.JsonToObject<CompositeSkillDataPrivate[]> (textAsset.text);
		CompositeSkillData[] result = ConvertPrivateToPublic (privateSkills);
		def (result);
	}

	public delegate void GetDataDelegate(CompositeSkillData[] list);

}
