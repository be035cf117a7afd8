/*
 * Base for equipment records. It stores English, traditional Chinese and simplified Chinese
 * versions of each item's name and function text, plus cost and stage, all copied from an
 * EqDataJson row. On each read it returns the text for the language GameData reports. Subclasses
 * parse their own id from the same row.
 */
using UnityEngine;
using Plugins.Json;

public abstract class EquipmentData : Data {

	/// <summary>
	/// The language is checked on every read, so switching language takes effect without reloading.
	/// Any language other than CNS or CN gets the English text.
	/// </summary>
	public string name {
		get {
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
	/// Uses the same language mapping as name: CNS gives simplified Chinese, CN gives traditional
	/// Chinese, and everything else gives English.
	/// </summary>
	public string function {
		get {
			switch (GameData.GetLanguage ()) {
			case Constant.Language.CNS:
				return functionChiS;
			case Constant.Language.CN:
				return functionChi;
			case Constant.Language.EN:
			default:
				return functionEng;
			}
		}
	}

	public int cost { get; protected set;}

	public int stage { get; protected set; }

	protected string nameEng { get; set;}
	protected string nameChi { get; set;}
	protected string nameChiS { get; set;}
	protected string functionEng { get; set;}
	protected string functionChi { get; set;}
	protected string functionChiS { get; set;}

	protected EquipmentData(EqDataJson rawData){
		nameEng = rawData.name;
		nameChi = rawData.nameChi;
		nameChiS = rawData.nameChiS;
		cost = rawData.cost;
		stage = rawData.stage;
		functionEng = rawData.function;
		functionChi = rawData.functionChi;
		functionChiS = rawData.functionChiS;
	}

	/// <summary>
	/// The id stays a string here because each subclass parses it into its own enum type.
	/// </summary>
	public class EqDataJson {
		public string id { get; set; }
		public string name { get; set; }
		public string nameChi { get; set; }
		public string nameChiS { get; set; }
		public int cost {get;set;}
		public int stage {get;set;}
		public string function { get; set; }
		public string functionChi { get; set; }
		public string functionChiS { get; set; }
	}
}
