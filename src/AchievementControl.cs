/*
 * Syncs local achievement flags with the social platform when the object wakes, then runs the
 * local threshold scan.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;




public class AchievementControl : MonoBehaviour {

	void ProcessLoadedAchievements (IAchievement[] achievements)
	{
		
		// Walks ids ACH000 to ACH032: an id found in the loaded list is unlocked locally if it is
		// not yet, and a locally unlocked id missing from the list is reported again through
		// UnLockAchievement.
		for (int i = 0; i < 33; ++i)
		{

			string id = "ACH" + i.ToString("000");
			int found = 0;
			for (int j=0;j<achievements.Length;j++)
			{
				if ( achievements[j].id.Equals(id) )
				{
					found++;

					if (!Achievement.IsAchievementunlocked((ACHIEVEMENTID)i))
					{
						Achievement.UnLockAchievement((ACHIEVEMENTID)i);
					}
					break;
				}
				
			}

			if (found == 0 && Achievement.IsAchievementunlocked((ACHIEVEMENTID)i))
			{
				Achievement.UnLockAchievement((ACHIEVEMENTID)i);
			}
			
		}
		
	}
	// Use this for initialization
	void Awake () {
		if (Social.localUser.authenticated)
		{
			Social.LoadAchievements(ProcessLoadedAchievements);
		}else
		{
			Social.localUser.Authenticate((bool success)=>{
			if (success) {
				
				Social.LoadAchievements(ProcessLoadedAchievements);
				
			} else {		
				Debug.Log("Authentication failed");
			}});
		}



		// Runs right after starting the requests, without waiting for their callbacks.
		Achievement.CheckAchievenemt ();
	}

	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
