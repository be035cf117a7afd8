/*
 * Signs in to the social platform on start with the default completion banner turned on; on
 * success it loads achievements, logs their count and ids, and reports full progress for three
 * fixed ids. Results go only to DebugText.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;

public class SocialExample : MonoBehaviour {
	// Use this for initialization
	void Start () {
		
		GameCenterPlatform.ShowDefaultAchievementCompletionBanner(true);
		Social.localUser.Authenticate(ProcessAuthentication);
	}
	
	void ProcessAuthentication (bool success) {	

		if (success) {
			DebugText.Log ("Authenticated, checking achievements");
			Social.LoadAchievements(ProcessLoadedAchievements);
		
		} else {
		
			DebugText.Log("Failed to authenticate");
		}
	}
	
	void ProcessLoadedAchievements (IAchievement[] achievements) {
		// An empty list is logged as an error, but the reports below still run.
		if (achievements.Length == 0){
			DebugText.Log ("Error: no achievements found");
		}
		else
		{
			DebugText.Log ("Got " + achievements.Length + " achievements");
		}

		for (int i = 0; i < achievements.Length; ++i)
		{
			DebugText.Log("achievements:" + achievements[i].id);
		}

		// Each of the three reports is a separate call with its own callback, so the log gets one
		// success or failure line per id.
		Social.ReportProgress("ACH002", 100.0, (result) =>
		           {
			if (result)
			{
				DebugText.Log("Successfully reported achievement progress");
			}
			else
			{
				DebugText.Log("Failed to report achievement");
			}
		});

		Social.ReportProgress("ACH001", 100.0, (result) =>
         {
			if (result)
			{
				DebugText.Log("Successfully reported achievement progress");
			}
			else
			{
				DebugText.Log("Failed to report achievement");
			}
		});

		Social.ReportProgress("ACH099", 100.0, (result) =>
		           {
			if (result)
			{
				DebugText.Log("Successfully reported achievement progress");
			}
			else
			{
				DebugText.Log("Failed to report achievement");
			}
		});
	}
}
