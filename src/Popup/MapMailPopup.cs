/*
 * Shows a mailbox list of record-break notices and friend-invite rewards. When the open animation
 * finishes, LoadData fetches break records and invite data asynchronously, calling itself again
 * after each result arrives. Once both are present, it merges the new entries with the list saved
 * in PlayerPrefs and grants rewards for each invite count not yet rewarded. It then trims the list
 * to 50 and builds one MapMailPopupElement row per entry. Finally it marks every entry read and
 * saves the list together with the highest invite count rewarded so far.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Plugins.Json;
using UnityEngine;
using LocalData;

namespace Popup
{
    public class MapMailPopup : PopupDialog
    {
        public enum PopupType
        {
            Ask,
            Message
        }

        /// <summary>
        /// PlayerPrefs key for the JSON list of Element entries that is kept between openings.
        /// </summary>
        const string SAVE = "map map save";

        /// <summary>
        /// PlayerPrefs key for the highest totalInvited value already rewarded, so each invite
        /// milestone pays out once.
        /// </summary>
        const string BEFORE_INVITE = "before invite";

        [SerializeField] private UIGrid grid;
        [SerializeField] private UIAnchor anchor;
        [SerializeField] private UIScrollView scrollView;

        /// <summary>
        /// While null, breakData and inviteData tell LoadData which fetch to run next.
        /// </summary>
        BreakRecordData[] breakData;
        InviteData inviteData;

        void ButtonClose(GameObject gO)
        {
            Dismiss();
        }

        /// <summary>
        /// When logged in to Facebook, this opens the request popup in Message mode; otherwise it
        /// shows a translated prompt to connect. Each child popup destroys its own object on
        /// dismiss.
        /// </summary>
        void ButtonSelectAll(GameObject go)
        {
            if (Plugins.FBConnect.FBInterface.IsLogin())
            {
                FbRequestPopup.Create(gameObject, FbRequestPopup.PopupType.Message, delegate(PopupDialog fBrequestDialog)
                {
                    Destroy(fBrequestDialog.gameObject);
                });
            }
            else
            {
                PractiscMorePopup.Create(gameObject, GameData.GetTranslate("Connect to Facebook to use this function."), delegate(PopupDialog popDialog)
                    {
                        Destroy(popDialog.gameObject);
                    });
            }
        }

        public static MapMailPopup Create(GameObject parent, DialogDidDismissDelegate dismissCallback)
        {
            GameObject load = Resources.Load<GameObject>("UI/Popup/popup_mapmail");
            GameObject clone = NGUITools.AddChild(parent, load);
            MapMailPopup dialog = clone.GetComponent<MapMailPopup>();
            NormalizeDepths(dialog);
            dialog.dismissCallback += dismissCallback;
            return dialog;
        }

        public override void AnimationFinish()
        {
            // The base call runs first. If the popup is already being dismissed, loading is
            // skipped, so no rewards are granted and no saved state changes.
            base.AnimationFinish();

            if (dismiss)
                return;

            LoadData();
        }

        void LoadData()
        {
            // Each call performs one stage. The first fetches records, the second fetches invites,
            // and the third builds the list. If grid is null (a destroyed Unity object compares
            // equal to null), nothing is built or saved.
            if (breakData == null)
            {
                LocalData.BreakRecordData.GetData(delegate(LocalData.BreakRecordData[] records)
                    {
                        breakData = records;
                        LoadData();
                    });
            }
            else if (inviteData == null)
            {
                LocalData.InviteData.GetInvited(delegate(LocalData.InviteData invited)
                    {
                        inviteData = invited;
                        LoadData();
                    });
            }
            else if (grid != null)
            {
                // The "[]" default yields an empty list the first time the popup opens.
                string saved = PlayerPrefs.GetString(SAVE, "[]");
                List<Element> entries = JsonInterface.JsonToObject<List<Element>>(saved);
                foreach (var record in breakData)
                {
                    Element element = new Element(record);
                    // Inserting each record at index 0 reverses the records and puts them before
                    // the saved entries: records [A, B] give B, A, followed by the old list.
                    entries.Insert(0, element);
                }

                // Only counts above the stored value are processed. With a stored 3 and a total of
                // 6, i runs over 4, 5 and 6, adding three invite rows that grant 50 coins, one
                // extra max heart and one heart.
                if (inviteData.totalInvited > PlayerPrefs.GetInt(BEFORE_INVITE, 0))
                {
                    for (int i = PlayerPrefs.GetInt(BEFORE_INVITE, 0) + 1; i <= inviteData.totalInvited; ++i)
                    {
                        // The number field holds the total count, not i, so every row added in one
                        // pass carries the same number.
                        Element element = new Element(inviteData);
                        entries.Insert(0, element);
                        // Counts 1, 5, 10, 15 and 20 raise the heart maximum. Counts 4, 9, 14 and
                        // 19 give 50, 100, 150 and 200 coins. Any other count up to 20 gives one
                        // heart. Above 20 nothing is granted and the row's message stays empty.
                        switch (i)
                        {
                        // Extra Max Heart x1
                            case 10:
                            case 15:
                            case 20:
                            case 1:
                            case 5:
                                Constant.Heart.AddMaxHeart();
                                element.message = GameData.GetTranslate("invited number of friend") + "\n" + 
                                    string.Format("{0}", GameData.GetTranslate("you can carry an extran heart"));
                                break;
                            case 4:
                                // The coins are added and saved once UserData arrives, while the
                                // row's message is set immediately. Save gets no callback.
                                UserData.GetData(delegate(UserData user)
                                    {
                                        user.coin += 50;
                                        user.Save(null);
                                    });
                                element.message = GameData.GetTranslate("invited number of friend") + "\n" + 
                                    string.Format("{0}", string.Format(GameData.GetTranslate("You received {0} coins"), 50));
                                break;
                            case 9:
                                UserData.GetData(delegate(UserData user)
                                    {
                                        user.coin += 100;
                                        user.Save(null);
                                    });
                                element.message = GameData.GetTranslate("invited number of friend") + "\n" + 
                                    string.Format("{0}", string.Format(GameData.GetTranslate("You received {0} coins"), 100));
                                break;
                            case 14:
                                UserData.GetData(delegate(UserData user)
                                    {
                                        user.coin += 150;
                                        user.Save(null);
                                    });
                                element.message = GameData.GetTranslate("invited number of friend") + "\n" + 
                                    string.Format("{0}", string.Format(GameData.GetTranslate("You received {0} coins"), 150));
                                break;
                            case 19:
                                UserData.GetData(delegate(UserData user)
                                    {
                                        user.coin += 200;
                                        user.Save(null);
                                    });
                                element.message = GameData.GetTranslate("invited number of friend") + "\n" + 
                                    string.Format("{0}", string.Format(GameData.GetTranslate("You received {0} coins"), 200));
                                break;
                            default:
                                if (i <= 20)
                                {
                                    GameData.AddHeart(1);
                                    element.message = GameData.GetTranslate("invited number of friend") + "\n" + 
                                        string.Format("{0}", string.Format(GameData.GetTranslate("You received heart x {0}"), 1));
                                }
                                break;
                        }
                    }
                }

                // Entries beyond the first 50, the oldest ones at the end, are dropped. A list of
                // 53 entries loses indices 52, 51 and 50.
                for (int i = entries.Count - 1; i >= 50; --i)
                {
                    entries.RemoveAt(i);
                }

                for (int i = 0; i < entries.Count; ++i)
                {
                    string message = string.Empty;
                    // Entries of type GIFT fall through every case and show an empty message.
                    switch (entries[i].type)
                    {
                        case Element.Type.SELF_RECORD:
                            message = GameData.GetTranslate("you break a new record");
                            break;
                        case Element.Type.WORLD_ALL_RECORD:
                            message = string.Format(GameData.GetTranslate("you break a world record"), GameData.GetTranslate("ALL TIME"));
                            break;
                        case Element.Type.WORLD_MONTH_RECORD:
                            message = string.Format(GameData.GetTranslate("you break a world record"), GameData.GetTranslate("30 DAYS"));
                            break;
                        case Element.Type.WORLD_WEEK_RECORD:
                            message = string.Format(GameData.GetTranslate("you break a world record"), GameData.GetTranslate("7 DAYS"));
                            break;
                        case Element.Type.INVITE:
                            message = entries[i].message;
                            break;
                    }
                    // Each row gets the entry's read flag before the flags are cleared below, so
                    // new entries show the new icon on this opening only.
                    MapMailPopupElement element = MapMailPopupElement.Create(grid.gameObject, message, entries[i].read);
                    // Attaching the scroll view lets a drag that starts on a row scroll the list.
                    element.GetComponent<UIDragScrollView>().scrollView = scrollView;
                }

                // All entries are marked read, so on the next opening they load from PlayerPrefs
                // without the new icon.
                entries.ForEach(delegate(Element entry)
                    {
                        entry.read = true;
                    });

                PlayerPrefs.SetString(SAVE, JsonInterface.ObjectToJson(entries, false));
                // Max stops the stored count from going down: with a stored 6 and a reported 5, it
                // stays 6, so counts 6 and below are not rewarded again.
                PlayerPrefs.SetInt(BEFORE_INVITE, Mathf.Max(inviteData.totalInvited, PlayerPrefs.GetInt(BEFORE_INVITE)));
                PlayerPrefs.Save();

                // The grid lays out the new rows on its next update, and the anchor is enabled
                // only once the list is filled.
                grid.repositionNow = true;
                anchor.enabled = true;
            }
        }

        /// <summary>
        /// Entries are saved to and loaded from PlayerPrefs as JSON. With the default constructor,
        /// type is SELF_RECORD, the first enum value, and read is true.
        /// </summary>
        public class Element
        {
            public enum Type
            {
                SELF_RECORD,
                WORLD_ALL_RECORD,
                WORLD_MONTH_RECORD,
                WORLD_WEEK_RECORD,
                GIFT,
                INVITE
            }

            public Type type;
            public int number;
            public string message = string.Empty;
            public bool read = true;

            public Element()
            {
            
            }

            public Element(BreakRecordData data)
            {
                // ALL, MONTH and WEEK map to world-record types; any other record type becomes
                // SELF_RECORD.
                switch (data.type)
                {
                    case BreakRecordData.Type.ALL:
                        type = Type.WORLD_ALL_RECORD;
                        break;
                    case BreakRecordData.Type.MONTH:
                        type = Type.WORLD_MONTH_RECORD;
                        break;
                    case BreakRecordData.Type.WEEK:
                        type = Type.WORLD_WEEK_RECORD;
                        break;
                    default:
                        type = Type.SELF_RECORD;
                        break;
                }
                read = false;
            }

            /// <summary>
            /// Invite entries start unread and store the total invite count at the time they were
            /// created.
            /// </summary>
            public Element(InviteData data)
            {
                type = Type.INVITE;
                number = data.totalInvited;
                read = false;
            }
        }
    }
}
