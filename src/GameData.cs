/*
 * Stores player progress and settings in PlayerPrefs through static members: story and gift flags,
 * equipped and unlocked outfit slots, character unlocks, per-level stars and best times, a
 * regenerating heart counter, and the UI language with its translation table. Levels are grouped
 * 25 to a zone and saved under a combined index zone*25+level. GetDataFromZone copies one zone
 * into the static lvstar, lvdone and besttime arrays, which stay null until it runs (init calls
 * it) and which UpdateResult reloads. Hearts are cached in a static field, written by UpdateHeart
 * with a hashed timestamp, and reread by GetHeart whenever that cache is reset. Many setters do
 * not call PlayerPrefs.Save themselves.
 */
using UnityEngine;

public class GameData : MonoBehaviour
{
    /// <summary>
    /// Same fields as TIME_PATTERN in reverse order; it is used only to build the hash input, so
    /// the stored timestamp and the hashed string differ.
    /// </summary>
    private const string TIME_PATTERN_HASH = "ffffssmmHHddMMyyyy";
    private const string TIME_PATTERN = "yyyyMMddHHmmssffff";
    /// <summary>
    /// Moment the next heart is due, filled by GetHeart; it only holds a loaded value once heart is
    /// no longer int.MinValue.
    /// </summary>
    private static System.DateTime heartTime = new System.DateTime();
    public static int[] lvstar;
    public static bool[] lvdone;
    public static int[] besttime;
    public static int totalstar;
    public static int currentlv = 0;
    public static bool isFadeIn = true;
    /// <summary>
    /// int.MinValue marks the heart cache as not loaded; UpdateHeart sets it back to this so the
    /// next GetHeart rereads PlayerPrefs.
    /// </summary>
    static int heart = int.MinValue;
    /// <summary>
    /// Backed directly by PlayerPrefs, so every assignment is flushed to disk; an absent key reads
    /// as zone 0.
    /// </summary>
    public static int currentZone
    {
        get { return PlayerPrefs.GetInt("currentZone", 0); }
        set
        {
            PlayerPrefs.SetInt("currentZone", value);
            PlayerPrefs.Save();
        }
    }

    public static void SetReadStory()
    {
        PlayerPrefs.SetInt("ReadStory", 1);
    }

    public static void ResetReadStory()
    {
        PlayerPrefs.SetInt("ReadStory", 0);
    }

    public static int IsReadStory()
    {
        return PlayerPrefs.GetInt("ReadStory", 0);
    }

    public static void SetStateGift(int lv)
    {
        PlayerPrefs.SetInt("StateGift" + lv, 1);
    }

    public static int GetStateGift(int lv)
    {
        return PlayerPrefs.GetInt("StateGift" + lv, 0);
    }

    public static void ResetFristOpenChest()
    {
        PlayerPrefs.SetInt("isFristOpenChest", 0);
    }

    public static void FristOpenChest()
    {
        PlayerPrefs.SetInt("isFristOpenChest", 1);
    }

    /// <summary>
    /// True while the flag is absent or 0, that is, until FristOpenChest has stored 1.
    /// </summary>
    public static bool isFristOpenChest()
    {
        int check = PlayerPrefs.GetInt("isFristOpenChest", 0);
        return check == 0;
    }

    /// <summary>
    /// Keys use the enum's integer value, e.g. player 2 reads Player_2_HeadSlot; an unset slot
    /// comes back as enum value 0.
    /// </summary>
    public static EQ_HEAD GetHeadSlot(PLAYERID pid)
    {
        int pid_ = (int)pid;
        return (EQ_HEAD)PlayerPrefs.GetInt("Player_" + pid_ + "_HeadSlot", 0);
    }

    public static EQ_CLOTH GetClotSlot(PLAYERID pid)
    {
        int pid_ = (int)pid;
        return (EQ_CLOTH)PlayerPrefs.GetInt("Player_" + pid_ + "_ClothSlot", 0);
    }

    public static void SetHeadSlot(PLAYERID pid, EQ_HEAD hd_)
    {
        int pid_ = (int)pid;
        int hd = (int)hd_;
        PlayerPrefs.SetInt("Player_" + pid_ + "_HeadSlot", hd);
    }

    public static void SetClotSlot(PLAYERID pid, EQ_CLOTH cloth_)
    {
        int pid_ = (int)pid;
        int cloth = (int)cloth_;
        PlayerPrefs.SetInt("Player_" + pid_ + "_ClothSlot", cloth);
    }

    public static void UnlockHeadSlot(EQ_HEAD hd)
    {
        GetUnlockedHeadSlot(obj =>
        {
            // BinarySearch needs a sorted array, and the list is sorted before each save below; a
            // negative result means not yet unlocked, so unlocking twice leaves the list
            // unchanged.
            if (System.Array.BinarySearch(obj, hd) < 0)
            {
                System.Collections.Generic.List<EQ_HEAD> unlocked = new System.Collections.Generic.List<EQ_HEAD>(obj);
                unlocked.Add(hd);
                unlocked.Sort();
                string json = Plugins.Json.JsonInterface.ObjectToJson(unlocked, false);
                PlayerPrefs.SetString("UnlockedHeadSlot", json);
                PlayerPrefs.Save();
            }
        });
    }

    public static void GetUnlockedHeadSlot(System.Action<EQ_HEAD[]> callback)
    {
        // Starting from an empty delegate lets a null callback be combined without a check; the
        // callback runs before this method returns.
        System.Action<EQ_HEAD[]> _callback = obj => {};
        _callback += callback;

        string json = PlayerPrefs.GetString("UnlockedHeadSlot", "[]");
        EQ_HEAD[] value = Plugins.Json.JsonInterface.JsonToObject<EQ_HEAD[]>(json);
        _callback(value);
    }

    public static bool isUnlockHeadSlot(EQ_HEAD hd)
    {
        bool ok = false;
        // Reading ok after the call works because GetUnlockedHeadSlot invokes the lambda
        // synchronously.
        GetUnlockedHeadSlot(obj =>
        {
            if (System.Array.Exists(obj, temp => temp == hd))
            {
                ok = true;
            }
        });
        return ok;
    }

    public static bool isUnlockClothSlot(EQ_CLOTH cloth)
    {
        bool ok = false;
        GetUnlockedClothSlot(obj =>
        {
            if (System.Array.Exists(obj, temp => temp == cloth))
            {
                ok = true;
            }
        });
        return ok;
    }

    /// <summary>
    /// Same sorted-list scheme as UnlockHeadSlot, under the UnlockedClothSlot key.
    /// </summary>
    public static void UnlockClothSlot(EQ_CLOTH cloth)
    {

        GetUnlockedClothSlot(obj =>
        {
            if (System.Array.BinarySearch(obj, cloth) < 0)
            {
                System.Collections.Generic.List<EQ_CLOTH> unlocked = new System.Collections.Generic.List<EQ_CLOTH>(obj);
                unlocked.Add(cloth);
                unlocked.Sort();
                string json = Plugins.Json.JsonInterface.ObjectToJson(unlocked, false);
                PlayerPrefs.SetString("UnlockedClothSlot", json);
                PlayerPrefs.Save();
            }
        });
    }

    public static void GetUnlockedClothSlot(System.Action<EQ_CLOTH[]> callback)
    {
        System.Action<EQ_CLOTH[]> _callback = obj => { };
        _callback += callback;

        string json = PlayerPrefs.GetString("UnlockedClothSlot", "[]");
        EQ_CLOTH[] value = Plugins.Json.JsonInterface.JsonToObject<EQ_CLOTH[]>(json);
        _callback(value);
    }
    public static void AddPlayerExp(PLAYERID pid, int lv, int exp)
    {
        CompositeSkillData.GetData(list =>
        {
            CompositeSkillData compositeData = System.Array.Find(list, temp => temp.playerId == pid);
            UserSkillData.GetData(skillDatas =>
            {
                UserSkillData skillData = System.Array.Find(skillDatas, temp => temp.playerId == pid);
                // Exp is added only when lv equals the character's saved level, and the threshold
                // is the exp for the next level, e.g. at level 3 it passes GetExpNeeded(4).
                if (lv == skillData.currentLevel)
                {
                    print("exp needed: " + compositeData.GetExpNeeded(skillData.currentLevel + 1));
                    skillData.AddExpAndSave(exp, compositeData.GetExpNeeded(skillData.currentLevel + 1), success =>
                    {
                        print("save: " + success);
                    });
                }
            });
        });
    }
    public static void GetPlayerLevel(PLAYERID pid, System.Action<int> callback)
    {
        // A null callback returns before any skill data is loaded.
        if (callback == null) return;
        UserSkillData.GetData(skillDatas =>
        {
            UserSkillData skillData = System.Array.Find(skillDatas, temp => temp.playerId == pid);
            callback(skillData.currentLevel);
        });
    }
    public static int GetEventState(POPUPEVENT s)
    {
        int id = (int)s;
        return PlayerPrefs.GetInt("EVENTID" + id, 0);
    }
    public static void SetEventState(POPUPEVENT s, int state)
    {
        int id = (int)s;
        PlayerPrefs.SetInt("EVENTID" + id, state);
    }

    public static void init()
    {
        // Runs once per session: marks character 1 unlocked, then loads the saved zone's level
        // arrays.
        if (inited) return;
        int firstTimeOpenChar = 1;
        PlayerPrefs.SetInt("character" + firstTimeOpenChar, 1);
        PlayerPrefs.Save();
        // Assigning through the setter rewrites the stored zone (0 if absent) and flushes it.
        currentZone = PlayerPrefs.GetInt("currentZone");
        GetDataFromZone(currentZone);
        inited = true;
    }

    /// <summary>
    /// Spends one heart: from full, the next heart becomes due in 5 minutes; otherwise the
    /// remaining countdown from GetHeart is kept. The locals heart and heartTime shadow the static
    /// fields, the count stops at 0, and the result is 0.
    /// </summary>
    public static int UseHeart()
    {
        int heart = 0;
        int heartTime = 0;
        GetHeart(out heart, out heartTime);
        System.DateTime dateTime = System.DateTime.Now;
        if (heart == Constant.Heart.HEART_MAX)
        {
            dateTime = dateTime.AddMinutes(5);
        }
        else
        {
            dateTime = dateTime.AddSeconds(heartTime);
        }
        heart = Mathf.Max(0, heart - 1);
        UpdateHeart(heart, dateTime);
        return 0;
    }

    /// <summary>
    /// Adds hearts capped at HEART_MAX while keeping the current countdown; e.g. 3 hearts plus 10
    /// gives Min(13, HEART_MAX). When already full nothing is written and the amount has no effect.
    /// </summary>
    public static int AddHeart(int amount)
    {
        int heart = 0;
        int heartTime = 0;
        GetHeart(out heart, out heartTime);
        System.DateTime dateTime = System.DateTime.Now;

        if (heart == Constant.Heart.HEART_MAX)
        {
            //no edit, heart still full
        }
        else
        {
            dateTime = dateTime.AddSeconds(heartTime);
            heart = Mathf.Min(heart + amount, Constant.Heart.HEART_MAX);
            UpdateHeart(heart, dateTime);
        }
        return 0;
    }

    /// <summary>
    /// Saves the count and the due time as a JSON pair of the invariant-culture timestamp and a
    /// hash of its reversed-pattern string, which GetHeart recomputes to check it. Returns 0 on
    /// success, 1 if any step throws.
    /// </summary>
    static int UpdateHeart(int _heart, System.DateTime _dateTime)
    {
        try
        {
            string key = "currentHeart";
            string keyTime = "currentHeartTime";
            PlayerPrefs.SetInt(key, _heart);
            string[] values = { _dateTime.ToString(TIME_PATTERN, System.Globalization.CultureInfo.InvariantCulture), Cryptography.Hash.ToHash(_dateTime.ToString(TIME_PATTERN_HASH)) };
            string valueTime = Plugins.Json.JsonInterface.ObjectToJson(values, false);
            PlayerPrefs.SetString(keyTime, valueTime);
            PlayerPrefs.Save();
            // Clearing the cache makes the next GetHeart reload what was just saved.
            heart = int.MinValue;
            return 0;
        }
        catch
        {
            return 1;
        }
    }

    /// <summary>
    /// Levels run 0 to 24 per zone; past level 24 the zone advances and the level wraps, e.g. zone
    /// 1 level 24 becomes zone 2 level 0.
    /// </summary>
    public static void NextLv()
    {
        currentlv++;
        if (currentlv >= 25)
        {
            currentZone++;
            currentlv = 0;
        }
        PlayerPrefs.SetInt("currentlv", currentlv);
        PlayerPrefs.SetInt("currentZone", currentZone);
    }

    public static int UpdateCurrentlv(int zone_, int currentlv_)
    {
        currentZone = zone_;
        currentlv = currentlv_;
        PlayerPrefs.SetInt("currentlv", currentlv);
        PlayerPrefs.SetInt("currentZone", currentZone);
        return 0;
    }

    /// <summary>
    /// A character counts as locked until its character key holds 1; init sets it for character 1.
    /// </summary>
    public static bool Islocked(PLAYERID pid)
    {
        int i_pid = (int)pid;
        int check = PlayerPrefs.GetInt("character" + i_pid, 0);
        return check == 0;
    }

    /// <summary>
    /// Unlocking also calls UpgradeAndSave on the character's skill record; IsCharUnlock judges
    /// unlock from that record's currentLevel, not from this key.
    /// </summary>
    public static void SetCharUnlock(PLAYERID pid, bool opened)
    {
        int i_pid = (int)pid;
        if (opened)
        {
            PlayerPrefs.SetInt("character" + i_pid, 1);
            UserSkillData.GetData(skillDatas =>
            {
                UserSkillData skillData = System.Array.Find(skillDatas, temp => temp.playerId == pid);
                skillData.UpgradeAndSave(success =>
                {
                });
            });

        }

        else
            PlayerPrefs.SetInt("character" + i_pid, 0);
    }

    public static void IsCharUnlock(PLAYERID pid, System.Action<bool> callback)
    {
        if (callback == null) return;
        UserSkillData.GetData(skillDatas =>
        {
            UserSkillData skillData = System.Array.Find(skillDatas, temp => temp.playerId == pid);
            callback(skillData.currentLevel > 0);
        });
    }


    /// <summary>
    /// load current heart from player prefs, and current heart time
    /// you only can get heart time if heart is not full
    /// </summary>
    public static int GetHeart(out int _heart, out int _heartTime)
    {
        // Load only when the cache is empty; with no saved heart at all, the player starts full
        // and due now.
        if (heart == int.MinValue)
        {
            if (PlayerPrefs.HasKey("currentHeart"))
            {
                heart = PlayerPrefs.GetInt("currentHeart");
                string valueTime = PlayerPrefs.GetString("currentHeartTime");
                string[] values = Plugins.Json.JsonInterface.JsonToObject<string[]>(valueTime);
    
                // A timestamp that fails to parse or whose hash does not match is replaced by now
                // plus 5 minutes, restarting the countdown.
                if (System.DateTime.TryParseExact(values[0], TIME_PATTERN, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out heartTime))
                {
                    if (Cryptography.Hash.ToHash(heartTime.ToString(TIME_PATTERN_HASH)) != values[1])
                    {                        
                        print("wrong hash");
                        print(heartTime + "---" + heartTime.ToString(TIME_PATTERN_HASH));
                        heartTime = System.DateTime.Now.AddMinutes(5);                          
                    }
                }
                else
                {
                    print("wrong parse");
                    heartTime = System.DateTime.Now.AddMinutes(5);
                }
            }
            else
            {
                heart = Constant.Heart.HEART_MAX;
                heartTime = System.DateTime.Now;
            }
        }

        // A positive span means the due moment has already passed.
        System.TimeSpan timeSpan = System.DateTime.Now - heartTime;
        if (heart == Constant.Heart.HEART_MAX)
        {
            _heart = heart;
            _heartTime = 0;
        }
        else
        {
            int elapsedSeconds = Mathf.FloorToInt((float)timeSpan.TotalSeconds);
            if (elapsedSeconds > 0)
            {
                // Elapsed seconds over 60*HEART_MAX, rounded up, so any positive elapsed time
                // gives at least one heart, e.g. 1 second past due gives 1. The clamp cuts the
                // gain to what fits under HEART_MAX, and the due time moves 5 minutes per heart
                // actually added.
                int addHeart = Mathf.CeilToInt(elapsedSeconds / (60f * Constant.Heart.HEART_MAX));
                print("add heart: " + addHeart);
                int newHeart = Mathf.Clamp(heart + addHeart, 0, Constant.Heart.HEART_MAX);
                addHeart = newHeart - heart;
                heartTime = heartTime.AddMinutes(addHeart * 5);
                UpdateHeart(newHeart, heartTime);
                // UpdateHeart cleared the cache, so this call reloads the saved state and settles
                // again, either full or with a due time still ahead.
                GetHeart(out _heart, out _heartTime);
            }
            else
            {
                _heart = heart;
                // Reports seconds left until the next heart, e.g. a due time 90.5 s ahead floors
                // to -91 and reports 91.
                _heartTime = -elapsedSeconds;
            }
        }

        return 0;
    }

    /// <summary>
    /// Reads PlayerPrefs, not the static currentlv, so it reflects only what NextLv or
    /// UpdateCurrentlv last stored.
    /// </summary>
    public static void GetCurrentlv(out int currentZone_, out int currentLV_)
    {
        currentZone_ = PlayerPrefs.GetInt("currentZone", 0);
        currentLV_ = PlayerPrefs.GetInt("currentlv", 0);
    }

    /// <summary>
    /// Zones above 4 wrap to 0, and the wrapped value is saved through the setter.
    /// </summary>
    public static int GetCurrentZone()
    {
        if (currentZone > 4) currentZone = 0;
        return currentZone;
    }

    /// <summary>
    /// lv is the combined index zone*25+level used in the save keys; a missing key reads 0, meaning
    /// not done.
    /// </summary>
    public static bool isLVDone(int lv)
    {
        return PlayerPrefs.GetInt("lvdoneserverdata" + lv) == 1;
    }

    /// <summary>
    /// Reallocates the three arrays on each call; entry i holds level i of the zone from key index
    /// zoneid*25+i, e.g. zone 2 level 3 reads index 53. Unplayed levels read as 0 stars, not done,
    /// best time 0.
    /// </summary>
    public static int GetDataFromZone(int zoneid)
    {
        int lvcount = 25;
        lvstar = new int[25];
        lvdone = new bool[25];
        besttime = new int[25];
        for (int i = 0; i < lvcount; i++)
        {

            int index = zoneid * lvcount + i;
            lvstar[i] = PlayerPrefs.GetInt("lvstarserverdata" + index);
            lvdone[i] = PlayerPrefs.GetInt("lvdoneserverdata" + index) == 1;
            besttime[i] = PlayerPrefs.GetInt("besttimeserverdata" + index);
        }
        return 0;
    }

    /// <summary>
    /// On a pass, marks the level done, keeps the higher star count and the lower time, then
    /// reloads the arrays for currentZone; a failed run changes nothing.
    /// </summary>
    public static int UpdateResult(int zone, int level, float time, int star, bool ispass)
    {
        if (ispass)
        {
            int index = zone * 25 + level;
            // Checked before the done flag is written, so the walk animation is flagged only while
            // lvdone[currentlv] is still false.
            if (lvdone[currentlv] == false) MapControl.walkanim = true;
            Achievement.CompleteMaze();
            if (star == 3) Achievement.Collect3Star();
            int hstar = PlayerPrefs.GetInt("lvstarserverdata" + index, 0);
            int htime = PlayerPrefs.GetInt("besttimeserverdata" + index, 0);
            PlayerPrefs.SetInt("lvdoneserverdata" + index, 1);
            if (hstar < star)
            {
                PlayerPrefs.SetInt("lvstarserverdata" + index, star);
            }
            // A stored 0 means no time yet; the float is truncated when saved, e.g. 12.9 becomes
            // 12.
            if (htime == 0 || time < htime)
            {
                PlayerPrefs.SetInt("besttimeserverdata" + index, (int)time);
            }
            GetDataFromZone(currentZone);
        }
        return 0;
    }

    /// <summary>
    /// Sums the existing star keys of the zone's 25 indices and leaves the sum in the static
    /// totalstar as well.
    /// </summary>
    public static int GetZoneStar(int zone, out int star_)
    {
        totalstar = 0;
        for (int i = zone * 25; i < zone * 25 + 25; i++)
        {
            string key = "lvstarserverdata" + i;
            if (PlayerPrefs.HasKey(key))
            {
                totalstar += PlayerPrefs.GetInt(key, 0);
            }
        }
        star_ = totalstar;
        return 0;
    }

    /// <summary>
    /// Covers zones 0, 1 and 2 only; totalstar ends up holding zone 2's sum.
    /// </summary>
    public static int GetTotalStar(out int star_)
    {
        star_ = 0;
        for (int i = 0; i < 3; i++)
        {
            int star = 0;
            GetZoneStar(i, out star);
            star_ += star;
        }
        return 0;
    }

    public static Constant.Language GetLanguage()
    {
        // With no saved choice, English is used.
        int i_language = PlayerPrefs.GetInt("language", (int)Constant.Language.EN);
        return (Constant.Language)i_language;
    }

    /// <summary>
    /// Clearing the cache makes the next GetTranslate rebuild the table for the new language.
    /// </summary>
    public static void SetLanguage(Constant.Language language)
    {
        PlayerPrefs.SetInt("language", (int)language);
        PlayerPrefs.Save();
        translate = null;
    }
    static System.Collections.Generic.Dictionary<string, string> translate = null;

    /// <summary>
    /// Builds the table lazily from a JSON array of rows: column 0 is the key, and columns 1, 2 and
    /// 3 hold the default, CN and CNS text. A later row with the same key overwrites an earlier
    /// one, and an unknown key returns an empty string through the caught lookup exception.
    /// </summary>
    public static string GetTranslate(string key)
    {
        if (translate == null)
        {
            TextAsset textAsset = Resources.Load<TextAsset>("Language/translate");
            //parse string to dictionary
            string[][] data = Plugins.Json.JsonInterface.JsonToObject<string[][]>(textAsset.text);
            translate = new System.Collections.Generic.Dictionary<string, string>();
            //get index of language
            int index = 0;
            switch (GetLanguage())
            {
                case Constant.Language.CNS:
                    index = 3;
                    break;
                case Constant.Language.CN:
                    index = 2;
                    break;
                default:
                    index = 1;
                    break;
            }
            foreach (string[] row in data)
            {
                translate[row[0]] = row[index];
            }
            // Only the dictionary is kept, so the asset is unloaded once parsed.
            Resources.UnloadAsset(textAsset);
            data = null;
        }
        try
        {
            return translate[key];
        }
        catch
        {
            return string.Empty;
        }
    }

    private static bool inited = false;
    private static System.Action<EQ_HEAD[]> lu;
    private static System.Action<EQ_CLOTH[]> lw;
}
