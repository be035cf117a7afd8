/*
 * Returns localized text by picking one line from a text asset in Resources. Each method maps
 * GameData.GetLanguage to a code (CN, CNS, otherwise EN), builds the asset path from it, and reads
 * lines until the zero-based line count reaches the requested index. A missing asset or an index
 * past the last line, negative ones included, yields null or an empty string depending on the
 * method. Nothing is cached, so every call loads the asset again.
 */
using UnityEngine;
using System.IO;

public class LangueControl : MonoBehaviour {

	/// <summary>
	/// Returns a fixed title per language without reading an asset; any other language gets Bonus.
	/// </summary>
	public static string GetBounsTitle(){
		Constant.Language language = GameData.GetLanguage();
		if(language == Constant.Language.CNS) return "奖品";
		else if(language == Constant.Language.CN) return "獎品";
		return "Bonus";
	}

	public static string GetBossContent(int zone,int lv){
		string languageCode = "EN";
		Constant.Language language = GameData.GetLanguage();
		if(language == Constant.Language.CN) languageCode = "CN";
		else if(language == Constant.Language.CNS) languageCode = "CNS";
		
		StringReader reader = null;
		// Boss files are numbered from 1, so zone 0 in English reads
		// StoryText/BossTalk/BossTalk_1_EN; lv picks the line, and null comes back if it is
		// absent.
		int bossID = zone + 1;
		string text_asset_path = "StoryText/BossTalk/BossTalk_" + bossID + "_" + languageCode;
		TextAsset data = (TextAsset)Resources.Load(text_asset_path, typeof(TextAsset));
		if(data == null){
			Debug.Log("missiontext.txt not found or not readable");
			return null;
		}
		int index =0;
		reader = new StringReader(data.text);
		if( data == null || reader == null )
		{
			Debug.Log("missiontext.txt not found or not readable");
		}
		else{
			string line;
			while (  (  line = reader.ReadLine() ) != null ){
				if(index == lv) 
					return line;
				else{ 
					index ++;
				}
			}
		}
		return null;
	}	

	public static string GetCaveContent(PLAYERID npcid_,int lv){
		string languageCode = "EN";
		Constant.Language language = GameData.GetLanguage();
		if(language == Constant.Language.CN) languageCode = "CN";
		else if(language == Constant.Language.CNS) languageCode = "CNS";
		
		StringReader reader = null;
		string npcid = npcid_.ToString();
		// The enum name is joined straight to RECUSE_, e.g. a value named X in CN loads
		// StoryText/Recuse_Text/XRECUSE_CN.
		string text_asset_path = "StoryText/Recuse_Text/" + npcid + "RECUSE_" + languageCode;
		TextAsset data = (TextAsset)Resources.Load(text_asset_path, typeof(TextAsset));
		if(data == null){
			Debug.Log("missiontext.txt not found or not readable");
			return null;
		}
		int index =0;
		reader = new StringReader(data.text);
		if( data == null || reader == null )
		{
			Debug.Log("missiontext.txt not found or not readable");
		}
		else{
			string line;
			while (  (  line = reader.ReadLine() ) != null ){
				if(index == lv) 
					return line;
				else{ 
					index ++;
				}
			}
		}
		return null;
	}
	
	// for mission text
	public static string GetTargetContent(int zone,int lv){
		
		string languageCode = "EN";
		Constant.Language language = GameData.GetLanguage();
		if(language == Constant.Language.CN) languageCode = "CN";
		else if(language == Constant.Language.CNS) languageCode = "CNS";
		
		StringReader reader = null;
		// The zone is shifted to 1-based at the end of the name, e.g. zone 0 in English loads
		// MissionData_EN_1; a missing line gives an empty string, not null.
		TextAsset data = (TextAsset)Resources.Load("prefabs/TargetSystem/GameData/MissionData_" + languageCode + "_" + (zone + 1), typeof(TextAsset));
		if(data == null){
			Debug.Log("missiontext.txt not found or not readable");
			return string.Empty;
		}
		int index =0;
		reader = new StringReader(data.text);
		if( data == null || reader == null )
		{
			Debug.Log("missiontext.txt not found or not readable");
		}
		else{
			string line;
			while (  (  line = reader.ReadLine() ) != null ){
				if(index == lv) 
					return line;
				else{ 
					index ++;
				}
			}
		}
		return string.Empty;
	}
	// for tutorial
	public static string GetTutorial(int lv){
		
		Constant.Language language = GameData.GetLanguage();
		string languageCode = "EN";
		if(language == Constant.Language.CN) languageCode = "CN";
		else if(language == Constant.Language.CNS) languageCode = "CNS";
		
		StringReader reader = null;
		// One tutorial file per language, with lv used directly as the line index and no zone
		// offset.
		TextAsset data = (TextAsset)Resources.Load("StoryText/Tutorial_Data_" + languageCode, typeof(TextAsset));
		if(data == null){
			Debug.Log("Tutorial_Data_EN.txt not found or not readable");
			return string.Empty;
		}
		int index =0;
		reader = new StringReader(data.text);
		if( data == null || reader == null )
		{
			Debug.Log("Tutorial_Data_EN.txt not found or not readable");
		}
		else{
			string line;
			while (  (  line = reader.ReadLine() ) != null ){
				if(index == lv) 
					return line;
				else{ 
					index ++;
				}
			}
		}
		return string.Empty;
	}
	public static string[] GetAchievement(ACHIEVEMENTID aid){
		int lineIndex = (int)aid - 1;
		
		StringReader reader = null;
		Constant.Language language = GameData.GetLanguage();
		string languageCode = "EN";
		if(language == Constant.Language.CN) languageCode = "CN";
		else if(language == Constant.Language.CNS) languageCode = "CNS";
		
		TextAsset data = (TextAsset)Resources.Load("StoryText/Achievement/Achievement_" + languageCode, typeof(TextAsset));
		if(data == null){
			Debug.Log("missiontext.txt not found or not readable");
			return null;
		}
		int index =0;
		reader = new StringReader(data.text);
		if( data == null || reader == null )
		{
			Debug.Log("missiontext.txt not found or not readable");
		}
		else{
			string line;
			while (  (  line = reader.ReadLine() ) != null ){
				if(index == lineIndex){
					return line.Split(new char[]{','});
				}else{ 
					index ++;
				}
			}
		}
		return null;
	}
	public static string GetStoryLine(int lv){
		
		StringReader reader = null;
		Constant.Language language = GameData.GetLanguage();
		string languageCode = "EN";
		if(language == Constant.Language.CN) languageCode = "CN";
		else if(language == Constant.Language.CNS) languageCode = "CNS";
		
		// One story file per language; lv is the line index, and past the end an empty string is
		// returned.
		TextAsset data = (TextAsset)Resources.Load("StoryText/StoryData_" + languageCode, typeof(TextAsset));
		if(data == null){
			Debug.Log("missiontext.txt not found or not readable");
			return string.Empty;
		}
		int index =0;
		reader = new StringReader(data.text);
		if( data == null || reader == null )
		{
			Debug.Log("missiontext.txt not found or not readable");
		}
		else{
			string line;
			while (  (  line = reader.ReadLine() ) != null ){
				if(index == lv) 
					return line;
				else{ 
					index ++;
				}
			}
		}
		return string.Empty;
	}
}
