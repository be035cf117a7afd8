/*
 * Represents one mission goal: a counter in goal[0], a target in val, an optional NOT flag that
 * inverts the result, and sprites plus a label that show progress. MissionControl raises the
 * counter through Add or sets it through Done, and polls CheckState, which both writes the label
 * and returns whether the goal is met for its type. Start resolves the subject and object icons
 * through GetSpriteName and runs CheckState once so the label is filled before the first poll.
 */
using UnityEngine;

public class MissionTarget : MonoBehaviour
{
    /// <summary>
    /// When set, MissionControl gives this goal no row and leaves it out of the overall result.
    /// </summary>
    public bool subTraget = false;

    public MISSION_TARGET type;
    public UISprite NOTpart;
    public UISprite partA;
    public UISprite partB;
    public UILabel number;
    /// <summary>
    /// XORed into most results, so a goal with NOT is met when its condition fails. STAR ignores
    /// it.
    /// </summary>
    public bool NOT;
    /// <summary>
    /// Holds the target count for most types. A value of -1 on COLLECTCHEST or COLLECTCOIN means
    /// the level's total. For LIMITEDTIME it holds the seconds left and is counted down in place.
    /// </summary>
    public float val;
    public MT_SUBTARGET msubject;
    public MT_SUBTARGET mobject;
    public MissionTarget parenttarget;

    /// <summary>
    /// Horizontal position of the cross that MissionControl.SortTarget places when this goal has a
    /// parent.
    /// </summary>
    public float crossoffset = 200f;
    public Constant.ITEMID itemidsub;
    public Constant.ITEMID itemidobj;
    /// <summary>
    /// goal[0] is the counter for every type. CONTROLMOVE also uses goal[1] to goal[3] as one flag
    /// per direction.
    /// </summary>
    int[] goal = new int[5];

    public void UpdateGrpaich()
    {
    }

    public bool CheckState(float dt)
    {
        bool ret = true;
        bool notret = false;

        if (type == MISSION_TARGET.KILLBOSS)
        {
            // Counter types show the count capped at val and are met once the count reaches val.
            // With val 3 and a count of 5, the label reads 3/3 and the result is true, or false
            // when NOT is set.
            if (goal[0] > val)
                number.text = val + "/" + val;
            else
                number.text = goal[0] + "/" + val;

            // ^ binds more loosely than >=, so this reads (goal[0] >= val) XOR NOT.
            return goal[0] >= val ^ NOT;
        }

        if (type == MISSION_TARGET.USESKILL)
        {
            if (goal[0] > val)
                number.text = val + "/" + val;
            else
                number.text = goal[0] + "/" + val;

            return goal[0] >= val ^ NOT;
        }

        if (type == MISSION_TARGET.JUMPTHOUGHWALL)
        {
            if (goal[0] > val)
                number.text = val + "/" + val;
            else
                number.text = goal[0] + "/" + val;

            return goal[0] >= val ^ NOT;
        }

        if (type == MISSION_TARGET.USEITEM)
        {
            if (goal[0] > val)
                number.text = val + "/" + val;
            else
                number.text = goal[0] + "/" + val;

            return goal[0] >= val ^ NOT;
        }

        if (type == MISSION_TARGET.TRAPMONSTER)
        {
            if (goal[0] > val)
                number.text = val + "/" + val;
            else
                number.text = goal[0] + "/" + val;

            return goal[0] >= val ^ NOT;
        }

        if (type == MISSION_TARGET.TAKEEFFECT)
        {
            if (goal[0] > val)
                number.text = val + "/" + val;
            else
                number.text = goal[0] + "/" + val;

            return goal[0] >= val ^ NOT;
        }

        if (type == MISSION_TARGET.STAR)
        {
            // STAR reads the star total from MainGameManager instead of goal[0], and NOT does not
            // apply to it.
            if (Ingame.MainGameManager.instance.star <= val)
                number.text = Ingame.MainGameManager.instance.star + "/" + val;
            else
                number.text = val + "/" + val;

            return Ingame.MainGameManager.instance.star >= val;
        }
        if (type == MISSION_TARGET.COLLECTCHEST)
        {
            // With val -1, the target is the maze's total chest count, so a maze with 8 chests
            // shows count/8.
            if (val == -1)
            {
                number.text = goal[0] + "/" + MazeGenerator.instance.mazeinfo.totalchest;

                return goal[0] >= MazeGenerator.instance.mazeinfo.totalchest ^ NOT;
            }
            else
            {

                if (goal[0] > val)
                    number.text = val + "/" + val;
                else
                    number.text = goal[0] + "/" + val;

                return goal[0] >= val ^ NOT;
            }
        }

        // TRACEING shows Yes when the count is nonzero, or, when NOT is set, when the count is
        // zero. Otherwise it shows No and is not met.
        if (type == MISSION_TARGET.TRACEING)
        {
            if (NOT == true && goal[0] == 0)
            {
                number.text = "Yes";
                return true;
            }
            else if (NOT == false && goal[0] > 0)
            {
                number.text = "Yes";
                return true;
            }
            else
            {
                number.text = "No";
                return false;
            }
        }
        else if (type == MISSION_TARGET.TRACE)
        {
            if (goal[0] > val)
                number.text = val + "/" + val;
            else
                number.text = goal[0] + "/" + val;

            // TRACE is met as soon as the count is above zero; val only caps the label.
            if (goal[0] > 0)
                return ret ^ NOT;
            else
                return notret ^ NOT;
        }
        else if (type == MISSION_TARGET.LIMITEDTIME)
        {
            // The timer runs only while there is no parent or the parent is met. Polling with dt 0
            // never moves it.
            if (parenttarget == null || parenttarget.CheckState(0))
            {
                val -= dt;
            }


            // Clamped at zero so the label never shows a negative time. At zero this branch falls
            // through to the final return, which gives false, or true with NOT.
            if (val < 0)
                val = 0;

            // A time of 12.345 seconds left shows as 12.3s.
            number.text = val.ToString("0.0") + "s";

            if (val > 0)
                return ret ^ NOT;
        }
        else if (type == MISSION_TARGET.CONTROLMOVE)
        {
            if (PlayerControl.instance.mainplayer == null)
                return false;

            // Angles of 45 or below, or 315 and above, mark goal[0]. 45 itself lands in the first
            // bucket because the branches are tried in order.
            if (PlayerControl.instance.mainplayer.angle <= 45 || PlayerControl.instance.mainplayer.angle >= 315)
                goal[0] = 1;
            else if (PlayerControl.instance.mainplayer.angle >= 45 && PlayerControl.instance.mainplayer.angle <= 135)
                goal[1] = 1;
            else if (PlayerControl.instance.mainplayer.angle >= 135 && PlayerControl.instance.mainplayer.angle <= 225)
                goal[2] = 1;
            else if (PlayerControl.instance.mainplayer.angle >= 225 && PlayerControl.instance.mainplayer.angle <= 315)
                goal[3] = 1;

            // One recorded direction is enough. The flags are not cleared in this branch, so the
            // goal stays met on later polls, and the 1/1 label is written only on success.
            if (goal[0] == 1 || goal[1] == 1 || goal[2] == 1 || goal[3] == 1)
            {
                number.text = "1/1";

                return ret ^ NOT;
            }
            else
            {
                return notret ^ NOT;
            }
        }
        else if (type == MISSION_TARGET.COLLECTCOIN)
        {
            // With val -1, the target is MainGameManager.totalCoin. An unmet count falls through
            // to the final return.
            if (val == -1)
            {
                if (goal[0] > Ingame.MainGameManager.instance.totalCoin)
                    number.text = Ingame.MainGameManager.instance.totalCoin + "/" + Ingame.MainGameManager.instance.totalCoin;
                else
                    number.text = goal[0] + "/" + Ingame.MainGameManager.instance.totalCoin;

                if (goal[0] >= Ingame.MainGameManager.instance.totalCoin)
                    return ret ^ NOT;
            }
            else
            {
                if (goal[0] > val)
                    number.text = val + "/" + val;
                else
                    number.text = goal[0] + "/" + val;

                if (goal[0] >= val)
                    return ret ^ NOT;
            }
        }
        else if (type == MISSION_TARGET.ACTIVETRAP)
        {
            if (goal[0] > val)
                number.text = val + "/" + val;
            else
                number.text = goal[0] + "/" + val;

            if (goal[0] >= val)
                return ret ^ NOT;
            else
                return notret ^ NOT;
        }

        // Reached by types with no branch of their own and by unmet LIMITEDTIME and COLLECTCOIN
        // goals, giving false, or true when NOT is set.
        return notret ^ NOT;
    }

    public void Add(int amount)
    {
        Debug.Log("Add");
        // Negative amounts lower the count. No cap is applied here; the label clamps instead.
        goal[0]+= amount;
    }

    /// <summary>
    /// Both branches overwrite the count with progress. Done sets the progress, it does not accumulate.
    /// </summary>
    public void Done(int progress)
    {
        if (type == MISSION_TARGET.TRACE)
            goal[0] = progress;
        else
            goal[0] = progress;
    }

    /// <summary>
    /// Returns an atlas sprite name for icon subjects. Item-based subjects instead spawn the item
    /// prefab beside the given sprite and return an empty name.
    /// </summary>
    string GetSpriteName(MT_SUBTARGET target, UISprite sprite)
    {
        if (target == MT_SUBTARGET.MTS_ITEMS)
        {
            return "target_item";
        }

        if (target == MT_SUBTARGET.MTS_BOSSHEAD1)
        {
            return "target_boss_1";
        }

        if (target == MT_SUBTARGET.MTS_BOSSHEAD2)
        {
            return "target_boss_2";
        }

        if (target == MT_SUBTARGET.MTS_TRAP030)
        {
            return "target_char_1_skill_3";
        }

        if (target == MT_SUBTARGET.MTS_TRAP035)
        {
            return "target_bee";
        }

        if (target == MT_SUBTARGET.MTS_SKILLC4)
        {
            return "target_char_4_skill_2";
        }

        if (target == MT_SUBTARGET.MTS_TRAP011)
        {
            return "target_door_2";
        }

        if (target == MT_SUBTARGET.MTS_SKILLC5)
        {
            return "char_5_skill_1";
        }

        if (target == MT_SUBTARGET.MTS_TRAP023)
        {
            return "target_char_3_skill_2";
        }

        if (target == MT_SUBTARGET.MTS_TRAP025)
        {
            return "target_char_3_skill_3";
        }

        if (target == MT_SUBTARGET.MTS_TRAP029)
        {
            return "target_char_1_skill_2";
        }

        if (target == MT_SUBTARGET.MTS_NPC006A)
        {
            return "target_npc_6";
        }

        if (target == MT_SUBTARGET.MTS_NPC007A)
        {
            return "target_npc_7";
        }

        if (target == MT_SUBTARGET.MTS_NPC008A)
        {
            return "target_npc_8";
        }

        if (target == MT_SUBTARGET.MTS_NPC009A)
        {
            return "target_npc_9";
        }

        if (target == MT_SUBTARGET.MTS_NPC010A)
        {
            return "target_npc_10";
        }

        if (target == MT_SUBTARGET.MTS_ALARM)
        {
            return "target_alarm";
        }

        if (target == MT_SUBTARGET.MTS_NPC001A)
        {
            return "target_npc_1";
        }
        if (target == MT_SUBTARGET.MTS_NPC002A)
        {
            return "target_npc_2";
        }
        if (target == MT_SUBTARGET.MTS_NPC003A)
        {
            return "target_npc_3";
        }
        if (target == MT_SUBTARGET.MTS_NPC004A)
        {
            return "target_npc_4";
        }
        if (target == MT_SUBTARGET.MTS_NPC005A)
        {
            return "target_npc_5";
        }

        if (target == MT_SUBTARGET.MTS_PLAYER001)
        {
            return "target_char_1";
        }
        if (target == MT_SUBTARGET.MTS_PLAYER002)
        {
            return "target_char_2";
        }
        if (target == MT_SUBTARGET.MTS_PLAYER003)
        {
            return "target_char_3";
        }
        if (target == MT_SUBTARGET.MTS_PLAYER004)
        {
            return "target_char_4";
        }
        if (target == MT_SUBTARGET.MTS_PLAYER005)
        {
            return "target_char_5";
        }

        if (target == MT_SUBTARGET.MTS_TRAP007)
        {
            return "target_char_1_skill_1";
        }
        if (target == MT_SUBTARGET.MTS_TRAP029)
        {
            return "target_char_1_skill_2";
        }

        if (target == MT_SUBTARGET.MTS_CONTORL)
        {
            return "target_move";
        }

        if (target == MT_SUBTARGET.MTS_COIN)
        {
            return "target_coin";
        }
        if (target == MT_SUBTARGET.MTS_CLOCK)
        {
            return "target_time";
        }
        if (target == MT_SUBTARGET.MTS_CHEST)
        {
            return "target_chest";
        }
        if (target == MT_SUBTARGET.MTS_STAR)
        {
            return "target_star";
        }

        if (target == MT_SUBTARGET.MTS_TRAP004)
        {
            return "target_char_3_skill_1";
        }
        if (target == MT_SUBTARGET.MTS_DEFENCE)
        {
            int itemid = 3;
            // Item prefabs are found by three-digit id, so item 3 loads prefabs/item/IT003. The
            // copy sits 50 units to the right at half scale, under the sprite's parent.
            string path = "prefabs/item/IT" + itemid.ToString("D3");
            GameObject slot = (GameObject)GameObject.Instantiate(Resources.Load(path));
            slot.transform.parent = sprite.transform.parent;
            slot.transform.localPosition = sprite.transform.localPosition + new Vector3(50f, 0f, 0f);
            slot.transform.localScale = new Vector3(.5f, .5f, .5f);
            // MTS_DEFENCE keeps the original sprite object, which the caller then gives an empty
            // name.
            return string.Empty;
        }

        if (target == MT_SUBTARGET.MTS_ITEMSUB)
        {
            if (itemidsub != Constant.ITEMID.ITEM_NONE)
            {

                // Subtracting and adding 1 leaves the value unchanged, so the prefab number equals
                // the ITEMID value.
                int itemid = (int)itemidsub - 1 + 1;

                string path = "prefabs/item/IT" + itemid.ToString("D3");

                GameObject slot = (GameObject)GameObject.Instantiate(Resources.Load(path));
                slot.transform.parent = sprite.transform.parent;
                slot.transform.localPosition = sprite.transform.localPosition + new Vector3(50f, 0f, 0f);
                slot.transform.localScale = new Vector3(.5f, .5f, .5f);

                // The placeholder sprite is removed because the item prefab takes its place. This
                // branch then continues down to return string.Empty.
                DestroyObject(sprite.gameObject);
            }

        }

        if (target == MT_SUBTARGET.MTS_ITEMOBJ)
        {
            if (itemidobj != Constant.ITEMID.ITEM_NONE)
            {

                int itemid = (int)itemidobj - 1 + 1;

                string path = "prefabs/item/IT" + itemid.ToString("D3");

                GameObject slot = (GameObject)GameObject.Instantiate(Resources.Load(path));
                slot.transform.parent = sprite.transform.parent;
                slot.transform.localPosition = sprite.transform.localPosition + new Vector3(50f, 0f, 0f);
                slot.transform.localScale = new Vector3(.5f, .5f, .5f);

                DestroyObject(sprite.gameObject);
            }
        }

        if (target == MT_SUBTARGET.MTS_TRAP008)
        {
            return "target_door_1";
        }
        if (target == MT_SUBTARGET.MTS_OB100)
        {
            int itemid = 100;
            string path = "prefabs/item/IT" + itemid.ToString("D3");
            GameObject slot = (GameObject)GameObject.Instantiate(Resources.Load(path));
            slot.transform.parent = sprite.transform.parent;
            slot.transform.localPosition = sprite.transform.localPosition + new Vector3(50f, 0f, 0f);
            slot.transform.localScale = new Vector3(.5f, .5f, .5f);
            DestroyObject(sprite.gameObject);
        }

        return string.Empty;
    }
    // Use this for initialization
    void Start()
    {
        // Runs once, in Start; the icons are not refreshed if msubject or mobject change later.
        partA.spriteName = GetSpriteName(msubject, partA);
        partB.spriteName = GetSpriteName(mobject, partB);

        if (NOTpart)
        {
            if (NOT)
                NOTpart.spriteName = "target_no";
            else
                NOTpart.spriteName = string.Empty;
        }

        // Passing 0 fills the label without spending time on a LIMITEDTIME goal.
        CheckState(0f);
    }
}
