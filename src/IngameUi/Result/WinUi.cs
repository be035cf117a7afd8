using UnityEngine;
using Popup;

namespace IngameUi.Result
{
    /// <summary>
    /// Result screen of a won level, and the one place a won level is recorded: its done flag,
    /// stars and best time (which also count the achievements and start the map's walk to the next
    /// door) and the stage result with the items collected. Coins were credited as they were
    /// picked up, so the stage result adds none.
    /// </summary>
    public class WinUi : PopupDialog
    {
        [SerializeField] private UILabel l_time;
        [SerializeField] private UILabel l_best;
        [SerializeField] private UILabel l_coin;
        [SerializeField] private GameObject[] stars;

        /// <summary>
        /// After the last level of a zone the map is opened instead, since the next zone may still
        /// be locked.
        /// </summary>
        void ButtonNext(GameObject gO)
        {
            if (GameData.currentlv + 1 < 25)
            {
                LoseUi.PlayLevel(gameObject, GameData.currentZone, GameData.currentlv + 1);
            }
            else
            {
                LoseUi.LoadScene("Map");
            }
        }

        void ButtonRetry(GameObject gO)
        {
            LoseUi.PlayLevel(gameObject, GameData.currentZone, GameData.currentlv);
        }

        void ButtonMap(GameObject gO)
        {
            LoseUi.LoadScene("Map");
        }

        void ButtonHome(GameObject gO)
        {
            LoseUi.LoadScene("MainMenu");
        }

        /// <summary>
        /// best is the level's best time including this run, so it is what gets recorded; win is
        /// the pass flag of the records (MainGameUiHandler passes true from its Win status).
        /// </summary>
        static void Record(float best, int star, bool win)
        {
            GameData.UpdateResult(GameData.currentZone, GameData.currentlv, best, star, win);

            // Zone and stage are 1-based, as in the score upload.
            Connection.RAMClient.instance.SetGameResult(GameData.currentZone + 1, GameData.currentlv + 1, 0, star,
                                                        Mathf.RoundToInt(best),
                                                        Ingame.MainGameManager.instance.itemCollectedlst.ToArray(),
                                                        win, delegate(ResponseLocal.SetGameResultResponseData response) { });
        }

        public static WinUi Create(GameObject parent, float timeUse, float best, int coins, int star, bool win)
        {
            GameObject prefab = Resources.Load<GameObject>("UI/Result/result_win");
            GameObject go = NGUITools.AddChild(parent, prefab);
            WinUi ui = go.GetComponent<WinUi>();
            ui.l_time.text = string.Format("{0:0.00}s", timeUse);
            ui.l_best.text = string.Format("{0:0.00}s", best);
            ui.l_coin.text = string.Format("{0}", coins);
            for (int i = 0; i < ui.stars.Length; i++)
            {
                ui.stars[i].SetActive(i < star);
            }
            NormalizeDepths(ui);

            Record(best, star, win);
            return ui;
        }
    }
}
