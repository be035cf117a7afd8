using UnityEngine;

namespace Popup
{
    /// <summary>
    /// Options: the language and the sound. Each choice is saved at once; closing calls back.
    /// </summary>
    public class OptionPopup : PopupDialog
    {
        [SerializeField] private GameObject btnSoundOn;
        [SerializeField] private GameObject btnSoundOff;
        /// <summary>
        /// Selection marks of the language buttons, in EN, CN, CNS order.
        /// </summary>
        [SerializeField] private GameObject[] languageMarks;

        void ButtonClose(GameObject gO)
        {
            Dismiss();
        }

        void ButtonSoundOn(GameObject gO)
        {
            MajorAudio.isMute = true;
            ShowSettings();
        }

        void ButtonSoundOff(GameObject gO)
        {
            MajorAudio.isMute = false;
            ShowSettings();
        }

        void ButtonEnglish(GameObject gO)
        {
            SelectLanguage(Constant.Language.EN);
        }

        void ButtonChinese(GameObject gO)
        {
            SelectLanguage(Constant.Language.CN);
        }

        void ButtonChineseSimplified(GameObject gO)
        {
            SelectLanguage(Constant.Language.CNS);
        }

        void SelectLanguage(Constant.Language language)
        {
            GameData.SetLanguage(language);
            ShowSettings();
        }

        /// <summary>
        /// As in the backpack, the sound button shown is the one that changes the current state.
        /// </summary>
        void ShowSettings()
        {
            btnSoundOn.SetActive(!MajorAudio.isMute);
            btnSoundOff.SetActive(MajorAudio.isMute);

            Constant.Language language = GameData.GetLanguage();
            for (int i = 0; i < languageMarks.Length; i++)
            {
                languageMarks[i].SetActive((int)language == (int)Constant.Language.EN + i);
            }
        }

        public static OptionPopup Create(GameObject parent, DialogDidDismissDelegate dismissCallback)
        {
            GameObject prefab = Resources.Load<GameObject>("UI/Popup/popup_option");
            GameObject go = NGUITools.AddChild(parent, prefab);
            OptionPopup popup = go.GetComponent<OptionPopup>();
            popup.ShowSettings();
            popup.dismissCallback += dismissCallback;
            NormalizeDepths(popup);
            return popup;
        }
    }
}
