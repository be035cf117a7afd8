using UnityEngine;

namespace IngameUi.Result
{
    /// <summary>
    /// Result screen of a level lost on its mission (the time limit ran out); it shows the mission
    /// and has the buttons of LoseUi.
    /// </summary>
    public class LoseMissionFailUi : LoseUi
    {
        [SerializeField] private UILabel l_mission;

        public static new LoseMissionFailUi Create(GameObject parent)
        {
            GameObject prefab = Resources.Load<GameObject>("UI/Result/result_losemission");
            GameObject go = NGUITools.AddChild(parent, prefab);
            LoseMissionFailUi ui = go.GetComponent<LoseMissionFailUi>();
            ui.l_mission.text = LangueControl.GetTargetContent(GameData.currentZone, GameData.currentlv);
            NormalizeDepths(ui);
            return ui;
        }
    }
}
