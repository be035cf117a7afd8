/*
 * Loads head equipment entries from the EQ_HEAD text asset inside a coroutine and hands the caller
 * one EqHeadData per JSON row, each tagged with its EQ_HEAD id. EquipmentData fills the shared
 * fields.
 */
using UnityEngine;
using System.Collections;
using Plugins.Json;
using System;

public class EqHeadData : EquipmentData {

	public EQ_HEAD id {get; private set;}

	private EqHeadData(EqDataJson rawData) : base(rawData){
		id = (EQ_HEAD)Enum.Parse (typeof(EQ_HEAD), rawData.id);
	}

	/// <summary>
	/// The asset is read before the yield and parsed on the next frame. An id that names no EQ_HEAD
	/// member makes Enum.Parse throw before the callback runs.
	/// </summary>
	private static IEnumerator LoadData(string filePath, Action<EqHeadData[]> callback){
		string str = "[]";
		var textAsset = Resources.Load<TextAsset>(filePath);
		str = textAsset.text;
		yield return null;
		EqDataJson[] rawDatas = JsonInterface.JsonToObject<EqDataJson[]> (str);
		EqHeadData[] result = new EqHeadData[rawDatas.Length];
		for (int i = 0; i < rawDatas.Length; i++) {
			result [i] = new EqHeadData (rawDatas [i]);
		}
		callback (result);
	}

	public static void GetData(Action<EqHeadData[]> callback){
		// A null callback leaves def as the empty lambda, so LoadData can invoke it
		// unconditionally.
		Action<EqHeadData[]> def = (obj) => {};
		def += callback;
		CoroutineStarter.Instance().StartCoroutine(LoadData(StreamAssetsPath ("EQ_HEAD"), def));
	}
}
