/*
 * Tracks game-event counters in PlayerPrefs and turns them into achievements. Each static event
 * method adds one to its counter or sets a per-player flag, then calls CheckAchievenemt, which
 * compares the stored counters and flags with fixed thresholds and calls UnLockAchievement for
 * those reached. UnLockAchievement stores a local "Achievement"+id flag and, when the social user
 * is signed in, reports 100 percent progress. An instance placed on a badge shows the localized
 * title and text for ach_id and hides its locked child once that flag is set.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;

public class Achievement : MonoBehaviour {
	public GameObject opened;
	public bool reload = false;
	public ACHIEVEMENTID ach_id;
	public UILabel titel;
	public UILabel des;

	/// <summary>
	/// Rescans all counters on every call, so it can be called any number of times;
	/// IsAchievementunlocked guards every branch, so an achievement already set is not reported
	/// again. Missing keys read as 0, which unlocks nothing.
	/// </summary>
	public static void CheckAchievenemt()
	{

		int count = PlayerPrefs.GetInt ("CompleteMaze" ,0);

		// Within an else-if chain at most one tier unlocks per call. Example: with CompleteMaze at
		// 25 and nothing unlocked, the first call unlocks ACH001 only; the next call skips it as
		// already unlocked and unlocks ACH002.
		if (count>= 10 && !IsAchievementunlocked(ACHIEVEMENTID.ACH001) )
		{
			UnLockAchievement(ACHIEVEMENTID.ACH001);

		}
		else
			if (count>= 20 && !IsAchievementunlocked(ACHIEVEMENTID.ACH002))
		{
			UnLockAchievement(ACHIEVEMENTID.ACH002);
			
		}
		else
			if (count>= 30 && !IsAchievementunlocked(ACHIEVEMENTID.ACH003))
		{
			UnLockAchievement(ACHIEVEMENTID.ACH003);
			
		}
		else
			if (count>= 50 && !IsAchievementunlocked(ACHIEVEMENTID.ACH004))
		{
			UnLockAchievement(ACHIEVEMENTID.ACH004);
			
		}
		else
			if (count>= 75 && !IsAchievementunlocked(ACHIEVEMENTID.ACH005))
		{
			UnLockAchievement(ACHIEVEMENTID.ACH005);
			
		}
		else
			if (count>= 100 && !IsAchievementunlocked(ACHIEVEMENTID.ACH006))
		{
			UnLockAchievement(ACHIEVEMENTID.ACH006);
			
		}
		else
			if (count>= 500 && !IsAchievementunlocked(ACHIEVEMENTID.ACH007))
		{
			UnLockAchievement(ACHIEVEMENTID.ACH007);
			
		}
		else
			if (count>= 1000 && !IsAchievementunlocked(ACHIEVEMENTID.ACH008))
		{
			UnLockAchievement(ACHIEVEMENTID.ACH008);
			
		}


		// Deaths use the same one-tier-per-call chain.
		count= PlayerPrefs.GetInt ("DieTime" ,0);
		
		if (count>= 50 && !IsAchievementunlocked(ACHIEVEMENTID.ACH009))
		{
			UnLockAchievement(ACHIEVEMENTID.ACH009);
			
		}
		else
			if (count>= 100 && !IsAchievementunlocked(ACHIEVEMENTID.ACH010))
		{
			UnLockAchievement(ACHIEVEMENTID.ACH010);
			
		}
		else
			if (count>= 200 && !IsAchievementunlocked(ACHIEVEMENTID.ACH011))
		{
			UnLockAchievement(ACHIEVEMENTID.ACH011);
			
		}
		
		count = PlayerPrefs.GetInt ("MixItem" ,0);
		
		#region skill and characters
		if (count>= 1 && !IsAchievementunlocked(ACHIEVEMENTID.ACH012))
		{
			UnLockAchievement(ACHIEVEMENTID.ACH012);
			
		}
		
		// These character checks are separate ifs, not a chain, so several can unlock in one call;
		// each needs its stored flag to equal exactly 1.
		if (PlayerPrefs.GetInt ("character" + (int)PLAYERID.CHA002 ,0) == 1 && !IsAchievementunlocked(ACHIEVEMENTID.ACH013) )
		{
			UnLockAchievement(ACHIEVEMENTID.ACH013);
			
		}
		if (PlayerPrefs.GetInt ("character" + (int)PLAYERID.CHA003 ,0) == 1 && !IsAchievementunlocked(ACHIEVEMENTID.ACH014))
		{
			UnLockAchievement(ACHIEVEMENTID.ACH014);
			
		}
		if (PlayerPrefs.GetInt ("character" + (int)PLAYERID.CHA004 ,0) == 1 && !IsAchievementunlocked(ACHIEVEMENTID.ACH015))
		{
			UnLockAchievement(ACHIEVEMENTID.ACH015);
			
		}
		if (PlayerPrefs.GetInt ("character" + (int)PLAYERID.CHA005 ,0) == 1 && !IsAchievementunlocked(ACHIEVEMENTID.ACH016))
		{
			UnLockAchievement(ACHIEVEMENTID.ACH016);
			
		}
		if (PlayerPrefs.GetInt ("character" + (int)PLAYERID.CHA006 ,0) == 1 && !IsAchievementunlocked(ACHIEVEMENTID.ACH017))
		{
			UnLockAchievement(ACHIEVEMENTID.ACH017);
			
		}
		
		// The skill checks form an else-if chain again, so only the first matching player whose
		// achievement is still locked unlocks per call.
		if (PlayerPrefs.GetInt ("SkillReachMax" + (int)PLAYERID.CHA001 ,0) == 1 && !IsAchievementunlocked(ACHIEVEMENTID.ACH018) )
		{
			UnLockAchievement(ACHIEVEMENTID.ACH018);
			
		}
		else if (PlayerPrefs.GetInt ("SkillReachMax" + (int)PLAYERID.CHA003 ,0) == 1 && !IsAchievementunlocked(ACHIEVEMENTID.ACH019))
		{
			UnLockAchievement(ACHIEVEMENTID.ACH019);
			
		}
		else 	if (PlayerPrefs.GetInt ("SkillReachMax" + (int)PLAYERID.CHA004 ,0) == 1 && !IsAchievementunlocked(ACHIEVEMENTID.ACH020))
		{
			UnLockAchievement(ACHIEVEMENTID.ACH020);
			
		}
		else	if (PlayerPrefs.GetInt ("SkillReachMax" + (int)PLAYERID.CHA005 ,0) == 1 && !IsAchievementunlocked(ACHIEVEMENTID.ACH021))
		{
			UnLockAchievement(ACHIEVEMENTID.ACH021);
			
		}

		#endregion
		count = PlayerPrefs.GetInt ("CollectAllCoin" ,0);
		
		if (count>= 5 && !IsAchievementunlocked(ACHIEVEMENTID.ACH022))
		{
			UnLockAchievement(ACHIEVEMENTID.ACH022);			
		}
		else if (count>= 25 && !IsAchievementunlocked(ACHIEVEMENTID.ACH023))
		{
			UnLockAchievement(ACHIEVEMENTID.ACH023);
			
		}
		else if (count>= 50 && !IsAchievementunlocked(ACHIEVEMENTID.ACH024))
		{
			UnLockAchievement(ACHIEVEMENTID.ACH024);
			
		}
		
		count = PlayerPrefs.GetInt ("Collect3Star" ,0);
		
		if (count>= 100 && !IsAchievementunlocked(ACHIEVEMENTID.ACH025))
		{
			UnLockAchievement(ACHIEVEMENTID.ACH025);
			
		}


		count = PlayerPrefs.GetInt ("TrapMonster" ,0);
		
		if (count>= 100 && !IsAchievementunlocked(ACHIEVEMENTID.ACH026))
		{
			UnLockAchievement(ACHIEVEMENTID.ACH026);
			
		}
		
		count = PlayerPrefs.GetInt ("FinialBoss" ,0);
		
		if (count>= 1 && !IsAchievementunlocked(ACHIEVEMENTID.ACH027))
		{
			UnLockAchievement(ACHIEVEMENTID.ACH027);
			
		}
		
		// Same pattern as the other chains: with FinishEndless at 12, one call unlocks ACH028 and
		// the next call unlocks ACH029.
		count = PlayerPrefs.GetInt ("FinishEndless" ,0);
		
		if (count>= 5 && !IsAchievementunlocked(ACHIEVEMENTID.ACH028))
		{
			UnLockAchievement(ACHIEVEMENTID.ACH028);
			
		}
		else if (count>= 10 && !IsAchievementunlocked(ACHIEVEMENTID.ACH029))
		{
			UnLockAchievement(ACHIEVEMENTID.ACH029);
			
		}
		else if (count>= 20 && !IsAchievementunlocked(ACHIEVEMENTID.ACH030))
		{
			UnLockAchievement(ACHIEVEMENTID.ACH030);
			
		}
		else if (count>= 30 && !IsAchievementunlocked(ACHIEVEMENTID.ACH031))
		{
			UnLockAchievement(ACHIEVEMENTID.ACH031);
			
		}
		else if (count>= 50 && !IsAchievementunlocked(ACHIEVEMENTID.ACH032))
		{
			UnLockAchievement(ACHIEVEMENTID.ACH032);
			
		}

		
	}
	/// <summary>
	/// Reads, increments and stores the counter before the scan, so CheckAchievenemt sees the new
	/// value; the other counter methods below keep this same order.
	/// </summary>
	public static void CompleteMaze()
	{
		int count = PlayerPrefs.GetInt ("CompleteMaze" ,0);
		PlayerPrefs.SetInt ("CompleteMaze" ,count+1);
		CheckAchievenemt ();

	}

	public static void Die()
	{
		int count = PlayerPrefs.GetInt ("DieTime" ,0);
		PlayerPrefs.SetInt ("DieTime" ,count+1);
		CheckAchievenemt ();

	}

	public static void MixItem()
	{
		int count = PlayerPrefs.GetInt ("MixItem" ,0);
		PlayerPrefs.SetInt ("MixItem" ,count+1);
		CheckAchievenemt ();

	}

	public static void ResuceFriend(PLAYERID pid_)
	{
		int id = (int)pid_;
		PlayerPrefs.SetInt ("ResuceFriend"+id ,1);
		CheckAchievenemt ();

	}

	/// <summary>
	/// Marks the given player's skill as maxed; the scan reads this flag only for CHA001, CHA003,
	/// CHA004 and CHA005.
	/// </summary>
	public static void SkillReachMax(PLAYERID pid_)
	{
		int id = (int)pid_;
		PlayerPrefs.SetInt ("SkillReachMax"+id ,1);
		CheckAchievenemt ();
		
	}

	public static void CollectAllCoin()
	{
		int count = PlayerPrefs.GetInt ("CollectAllCoin" ,0);
		PlayerPrefs.SetInt ("CollectAllCoin" ,count+1);
		CheckAchievenemt ();
		
	}

	public static void Collect3Star()
	{
		int count = PlayerPrefs.GetInt ("Collect3Star" ,0);
		PlayerPrefs.SetInt ("Collect3Star" ,count+1);
		CheckAchievenemt ();
		
	}

	public static void TrapMonster()
	{
		int count = PlayerPrefs.GetInt ("TrapMonster" ,0);
		PlayerPrefs.SetInt ("TrapMonster" ,count+1);
		CheckAchievenemt ();
		
	}

	public static void FinishEndless()
	{
		int count = PlayerPrefs.GetInt ("FinishEndless" ,0);
		PlayerPrefs.SetInt ("FinishEndless" ,count+1);
		CheckAchievenemt ();
		
	}

	public static void FinialBoss()
	{
		int count = PlayerPrefs.GetInt ("FinialBoss" ,0);
		PlayerPrefs.SetInt ("FinialBoss" ,count+1);
		CheckAchievenemt ();
		
	}

	/// <summary>
	/// Does nothing when already signed in; otherwise starts authentication and only logs the
	/// outcome, so a caller cannot wait on the result here.
	/// </summary>
	public static void Login()
	{
		
		if (Social.localUser.authenticated)
		{
			return;
		}
		
		Social.localUser.Authenticate((bool success)=>{
			
			if (success) {
				
				Debug.Log("Authentication success");			
				
			} else {		
				
				Debug.Log("Authentication failed");
			}});
	}
	/// <summary>
	/// The local flag is written first and regardless of sign-in, so the achievement counts as
	/// unlocked locally even when it is never reported. The platform id is "ACH" plus the enum
	/// value padded to three digits, e.g. 7 becomes "ACH007".
	/// </summary>
	public static void UnLockAchievement(ACHIEVEMENTID aid_)
	{
		int id = (int)aid_;

		PlayerPrefs.SetInt ("Achievement"+id ,1);

		if (Social.localUser.authenticated)
		{
			Debug.Log("ACH" + id.ToString("000"));
			try
			{
				// Reports full completion (100.0); the callback only logs, so a failed report
				// leaves the local flag set.
				Social.ReportProgress("ACH" + id.ToString("000"), 100.0, (result) => {
					if (result)
					{
						DebugText.Log("Successfully reported achievement progress");
					}
					else
					{
						DebugText.Log("Failed to report achievement");
					}
				});
			}finally
			{
				
			}
		}
	}

	void ProcessLoadedAchievements (IAchievement[] achievements)
	{

		for (int i = 0; i < achievements.Length; ++i)
		{
		}

	}
	/// <summary>
	/// Only a stored value of exactly 1 counts; the default 0 for a missing key means locked.
	/// </summary>
	public static bool IsAchievementunlocked(ACHIEVEMENTID aid_)
	{
		int id = (int)aid_;
		int stored = PlayerPrefs.GetInt ("Achievement" + id ,0);
		return stored == 1;
	}
	
	// Use this for initialization
	void Start () {
		// Finds the "badge/locked" child, fills title and description from elements 1 and 2 of the
		// localized texts when any are returned, and hides the locked child once the achievement
		// is unlocked.
		opened = this.gameObject.transform.FindChild ("badge/locked").gameObject;
		string[] texts = LangueControl.GetAchievement (ach_id);
		if (texts != null) {
			titel.text = texts[1];
			des.text = texts[2];
		}
		if (Achievement.IsAchievementunlocked(ach_id))
		{
			opened.SetActive(false);
		}
		
	}
	
	// Update is called once per frame
	void Update () {
	}
}
