using UnityEngine;
using Popup;

namespace IngameUi.Result
{
    /// <summary>
    /// Result screen of a lost level. MainGameUiHandler has already spent the heart the loss costs,
    /// so playing again only needs a heart left, as starting from the map does.
    /// </summary>
    public class LoseUi : PopupDialog
    {
        void ButtonRetry(GameObject gO)
        {
            PlayLevel(gameObject, GameData.currentZone, GameData.currentlv);
        }

        void ButtonMap(GameObject gO)
        {
            LoadScene("Map");
        }

        void ButtonHome(GameObject gO)
        {
            LoadScene("MainMenu");
        }

        /// <summary>
        /// Starts a level under the map's rules: a backpack over its size opens the backpack, no
        /// heart left opens the no-life popup, otherwise the level is set and MainGame loads.
        /// </summary>
        internal static void PlayLevel(GameObject parent, int zone, int lv)
        {
            UserData.GetData(delegate(UserData user) {
                UserItemData.GetItemDatas(delegate(UserItemData[] items) {
                    if (UserData.BackpackSlotUsing(items) > user.backPackSize)
                    {
                        PractiscMorePopup.Create(parent, GameData.GetTranslate("Your backpack is full.  Please clear you backpack first."),
                                                 delegate(PopupDialog dialog) {
                            Destroy(dialog.gameObject);

                            BackpackModule.Backpack.Create(parent, BackpackModule.Backpack.Page.Item, delegate(BackpackModule.Backpack bp) {
                                Destroy(bp.gameObject);
                                UserData.Clear();
                                UserItemData.Clear();
                            });
                        });
                        return;
                    }

                    int heart = 0;
                    int second = 0;
                    GameData.GetHeart(out heart, out second);
                    if (heart > 0)
                    {
                        GameData.UpdateCurrentlv(zone, lv);
                        LoadScene("MainGame");
                    }
                    else
                    {
                        NoLifePopup.Create(parent, delegate(PopupDialog dialog) {
                            Destroy(dialog.gameObject);
                        });
                    }
                });
            });
        }

        internal static void LoadScene(string name)
        {
            MotionManager.Clear();
            Application.LoadLevel(name);
        }

        public static LoseUi Create(GameObject parent)
        {
            GameObject prefab = Resources.Load<GameObject>("UI/Result/result_lose");
            GameObject go = NGUITools.AddChild(parent, prefab);
            LoseUi ui = go.GetComponent<LoseUi>();
            NormalizeDepths(ui);
            return ui;
        }
    }
}
