/*
 * Loads cloth equipment entries from the EQ_CLOTH text asset inside a coroutine and hands the
 * caller one EqClothData per JSON row, each tagged with its EQ_CLOTH id. EquipmentData fills the
 * shared name, cost and text fields.
 */
using UnityEngine;
using System.Collections;
using Plugins.Json;
using System;

public class EqClothData : EquipmentData {

	public EQ_CLOTH id { get; private set; }

	private EqClothData(EqDataJson rawData) : base(rawData){
		id = (EQ_CLOTH)Enum.Parse (typeof(EQ_CLOTH), rawData.id);
	}

	/// <summary>
	/// The asset is read before the first yield and parsed one frame later. An id that names no
	/// EQ_CLOTH member makes Enum.Parse throw, and the callback is then not reached.
	/// </summary>
	private static IEnumerator LoadData(string filePath, Action<EqClothData[]> callback){
		string str = "[]";
		var textAsset = Resources.Load<TextAsset>(filePath);
		str = textAsset.text;
		yield return null;
		EqDataJson[] rawDatas = JsonInterface.JsonToObject<EqDataJson[]> (str);
		EqClothData[] result = new EqClothData[rawDatas.Length];
		for (int i = 0; i < rawDatas.Length; i++) {
			result [i] = new EqClothData (rawDatas [i]);
		}
		callback (result);
	}

	public static void GetData(Action<EqClothData[]> callback){
		// A null callback leaves def as the empty lambda, so the final invocation in LoadData does
		// not throw.
		Action<EqClothData[]> def = (obj) => {};
		def += callback;
		CoroutineStarter.Instance().StartCoroutine(LoadData(StreamAssetsPath ("EQ_CLOTH"), def));
	}
}
