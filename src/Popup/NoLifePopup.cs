/*
 * Works like NoLifeExtPopup but uses a different prefab and adds a countdown label, refreshed
 * every frame from the seconds that GameData.GetHeart reports.
 */
using UnityEngine;

namespace Popup
{
    public class NoLifePopup : NoLifeExtPopup
    {
        [SerializeField] private UILabel lTime;

        void LateUpdate()
        {
            int heart, second;
            GameData.GetHeart(out heart, out second);

            // Whole seconds are shown as minutes and seconds: 125 becomes "02:05".
            lTime.text = string.Format("{0:00}:{1:00}", Mathf.FloorToInt(second / 60), second % 60);
        }

        public static Popup.NoLifePopup Create(GameObject parent, DialogDidDismissDelegate dismissCallback)
        {
            GameObject load = Resources.Load<GameObject>("UI/Popup/popup_nolife");
            GameObject clone = NGUITools.AddChild(parent, load);
            Popup.NoLifePopup dialog = clone.GetComponent<Popup.NoLifePopup>();
            NormalizeDepths(dialog);
            dialog.dismissCallback += dismissCallback;
            return dialog;
        }
    }
}
