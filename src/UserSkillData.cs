/*
 * Stores each character's skill level and experience as a JSON array in PlayerPrefs under
 * SAVE_KEY. GetData creates default entries when the key is missing and reads the array back,
 * invoking its callback synchronously. Save reads the array, replaces the entry with this
 * instance's playerId and writes it back. UpgradeAndSave loads the character's composite cost data
 * and the user's data, takes the next level's cost in coins, saves the user and only then raises
 * the level and saves the skill.
 */
using UnityEngine;

public class UserSkillData : Data
{
    private const string SAVE_KEY = "/getusercomposedskilllist";
    
    /// <summary>
    /// Identifies which stored entry this instance replaces in Save.
    /// </summary>
    public readonly PLAYERID playerId;
    
    public UserSkillData()
    {
    }
    
    public UserSkillData(PLAYERID playerId, int currentLevel, int totalExp)
    {
        this.playerId = playerId;
        this.currentLevel = currentLevel;
        this.totalExp = totalExp;
    }
    
    public int totalExp
    {
        get;
        private set;
    }
    
    public int currentLevel
    {
        get;
        private set;
    }
    
    public delegate void SaveDelegate(bool success);
    
    public void AddExpAndSave(int addValue, int levelMax, SaveDelegate callback)
    {
        // Experience is capped at levelMax: 90 plus 20 with a cap of 100 gives 100. The level is
        // not changed here.
        totalExp = Mathf.Min(totalExp + addValue, levelMax);
        Save(callback);
    }
    
    public void UpgradeAndSave(SaveDelegate callback)
    {
        SaveDelegate upgradeCallback = delegate (bool success)
        {
        };
        upgradeCallback += callback;
        
        // Level 4 is the ceiling; the callback gets false without loading anything.
        if (currentLevel == 4)
        {
            upgradeCallback(false);
            upgradeCallback -= callback;
            
            return;
        }
        
        CompositeSkillData compositeData = null;
        UserData userData = null;
        
        // Declared first and then reassigned so the delegate can call itself; each pass loads one
        // missing piece and re-enters until both are present.
        System.Action iterativeCallback = delegate
        {
        };
        iterativeCallback = delegate
        {
            if (compositeData == null)
            {
                CompositeSkillData.GetData(
                    delegate(CompositeSkillData[] list)
                    {
                        compositeData = System.Array.Find(list, delegate(CompositeSkillData temp)
                        { return temp.playerId == playerId; });
                        // A character with no composite entry cannot be upgraded.
                        if (compositeData == null)
                        {
                            upgradeCallback(false);
                            return;
                        }
                        
                        iterativeCallback();
                    });
                
                return;
            }
                
            if (userData == null)
            {
                // UserData is cleared first so the coin check uses freshly loaded data.
                UserData.Clear();
                UserData.GetData(
                    delegate(UserData user)
                    {
                        userData = user;
                        
                        iterativeCallback();
                    });
                
                return;
            }
            
            // The cost is that of the next level: at level 2, GetCost(3) is used, and 500 coins
            // against a cost of 300 leaves 200.
            if (userData.coin >= compositeData.GetCost(currentLevel + 1))
            {
                userData.coin = (uint) Mathf.Max(0.0f, userData.coin - compositeData.GetCost(currentLevel + 1));
                
                userData.Save(delegate (bool userDataSuccess)
                {
                    if (userDataSuccess)
                    {
                        // The level rises only after the coin deduction is saved; a failed user
                        // save leaves the level and the stored skill unchanged.
                        currentLevel = Mathf.Min(4, currentLevel + 1);
                        Save(upgradeCallback);
                    }
                    else
                    {
                        upgradeCallback(false);
                    }
                });
            }
            else
            {
                upgradeCallback(false);
            }
        };
        
        iterativeCallback();
    }
    
    private void Save(SaveDelegate callback)
    {
        SaveDelegate saveCallback = delegate(bool success)
        {
        };
        // Appends a no-op to the caller's delegate, so callback can be invoked even when the
        // caller passed null.
        callback += saveCallback;
        
        GetData(delegate(UserSkillData[] skillDatas)
        {
            // The stored array, not this instance, decides whether the character exists; a
            // playerId missing from it gives false and nothing is written.
            int index = System.Array.FindIndex(skillDatas, delegate(UserSkillData temp)
            { return (temp.playerId == playerId); });
            
            if (index != -1)
            {
                // The whole array is rewritten with this instance in place of the stored entry.
                skillDatas[index] = this;
                PlayerPrefs.SetString(SAVE_KEY, Plugins.Json.JsonInterface.ObjectToJson(skillDatas));
                PlayerPrefs.Save();
                callback(true);
                callback -= saveCallback;
            }
            else
            {
                callback(false);
                callback -= saveCallback;
            }
        });
    }
    
    public delegate void GetDataDelegate(UserSkillData[] skillDatas);
    
    public static void GetData(GetDataDelegate callback)
    {
        if (!PlayerPrefs.HasKey(SAVE_KEY))
        {
            var list = new System.Collections.Generic.List<UserSkillData>();
            
            // The loop covers enum values from CHA001 while the int value stays below 9, skipping
            // CHA002 and CHA006; CHA001 starts at level 1 and all others at 0.
            for (PLAYERID player = PLAYERID.CHA001; (int)player < 9; player++)
            {
                if ((player == PLAYERID.CHA002) || (player == PLAYERID.CHA006))
                {
                    continue;
                }
                
                var skillData = new UserSkillData(
                    player,
                    (player == PLAYERID.CHA001) ? 1 : 0,
                    0);
                list.Add(skillData);
            }
            
            PlayerPrefs.SetString(SAVE_KEY, Plugins.Json.JsonInterface.ObjectToJson(list));
            PlayerPrefs.Save();
        }
        
        string skillDataListValue = PlayerPrefs.GetString(SAVE_KEY);
        
        UserSkillData[] skillDatas;
        
        try
        {
            // If parsing fails, a default list is built in memory only and is not written back;
            // unlike the seeding loop, it includes CHA002 and CHA006.
            skillDatas = Plugins.Json.JsonInterface.JsonToObject<UserSkillData[]>(skillDataListValue);
        }
        catch
        {
            var list = new System.Collections.Generic.List<UserSkillData>();
            
            for (PLAYERID player = PLAYERID.CHA001; (int)player < 9; player++)
            {
                var skillData = new UserSkillData(
                    player,
                    (player == PLAYERID.CHA001) ? 1 : 0,
                    0);
                list.Add(skillData);
            }
            
            skillDatas = list.ToArray();
        }
        
        GetDataDelegate getDataCallback = delegate (UserSkillData[] datas)
        {
        };
        
        getDataCallback += callback;
        // Invoked before GetData returns, so callers get the data synchronously.
        getDataCallback(skillDatas);
        getDataCallback -= callback;
    }
}
