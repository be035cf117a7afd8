using UnityEngine;

/// <summary>
/// The level popup of the map. MapControl.showpopup fills it and writes the mission text itself;
/// the popup's Play and close buttons call MapControl.Play and MapControl.ClosePopUP, which check
/// the backpack and the hearts before loading the level.
/// </summary>
public class Map_PopUp : MonoBehaviour
{
    public UILabel zonetext;
    public UILabel stagetext;
    public UILabel besttimetext;
    public GameObject[] star = new GameObject[3];

    int zoneNum_;
    int stageNum_;
    int bestTime_;

    public int zoneNum
    {
        get { return zoneNum_; }
        set
        {
            zoneNum_ = value;
            zonetext.text = zoneNum_.ToString();
        }
    }

    /// <summary>
    /// The running stage number, 25 per zone, as the leaderboard shows it.
    /// </summary>
    public int stageNum
    {
        get { return stageNum_; }
        set
        {
            stageNum_ = value;
            stagetext.text = string.Format("{0} {1}", GameData.GetTranslate("STAGE"), stageNum_);
        }
    }

    /// <summary>
    /// Seconds; 0 means the level has no best time yet and shows "---".
    /// </summary>
    public int bestTime
    {
        get { return bestTime_; }
        set
        {
            bestTime_ = value;
            besttimetext.text = bestTime_ > 0 ? string.Format("{0:0.00}s", bestTime_) : "---";
        }
    }

    /// <summary>
    /// The popup is reused for every door, so the stars above the count are turned off again.
    /// </summary>
    public void SetStar(int starnum)
    {
        for (int i = 0; i < star.Length; i++)
        {
            star[i].SetActive(i < starnum);
        }
    }
}
