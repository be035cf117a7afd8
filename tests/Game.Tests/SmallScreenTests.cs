/*
 * Tests small components, each built by hand on a fresh GameObject. These cover UiLanguage labels
 * and LangueControl lookups in each language, MajorAudio's single listener and saved mute, the
 * Gameover scene change, hotkeyRAM, UiTestScene start-up, DebugItem and SpriteDragger. The
 * language and MazeGenerator.hotkeyactive are static, so the constructor turns hotkeys on and
 * Dispose puts back English and hotkeys for the next test. Debug.Output and Engine.LevelLoaded are
 * swapped or extended inside try blocks, and finally puts them back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BackpackModule;
using Constant;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Language and sound, and the small screens: Gameover, hotkeyRAM, UiTestScene, DebugItem, SpriteDragger, cc.</summary>
    public class SmallScreenTests : GameTest
    {
        public SmallScreenTests()
        {
            MazeGenerator.hotkeyactive = true;
        }

        public override void Dispose()
        {
            GameData.SetLanguage(Language.EN);
            MazeGenerator.hotkeyactive = true;
            base.Dispose();
        }

        static string Line(string path, int index)
        {
            // Lines are split on '\n' and any trailing '\r' is removed, so files with either line
            // ending compare equal. The index is zero-based, and an index past the end throws.
            return Resources.Load<TextAsset>(path).text.Split('\n')[index].TrimEnd('\r');
        }

        static UILabel Translated(string key, bool runtimeUpdate)
        {
            // The object is created inactive so that key and runtimeUpdate are set before the
            // component's enable-time code runs. Activation then fills the UILabel that is
            // returned.
            var go = new GameObject(key);
            go.SetActive(false);
            UiLanguage lang = go.AddComponent<UiLanguage>();
            lang.key = key;
            lang.runtimeUpdate = runtimeUpdate;
            go.SetActive(true);
            return go.GetComponent<UILabel>();
        }

        [Fact]
        public void LabelsAndStoryTextsFollowTheChosenLanguage()
        {
            UILabel live = Translated("GrassLand", true);
            UILabel once = Translated("IceCave", false);
            Assert.Equal("Grassland", live.text);
            Assert.Equal("Ice Cave", once.text);
            // The second index is zero-based: 4 yields the text for stage 5.
            Assert.Equal("Stage 5: reach the exit.", LangueControl.GetTargetContent(0, 4));
            Assert.Equal(Line("StoryText/StoryData_EN", 1), LangueControl.GetStoryLine(1));
            Assert.Equal("Tap the skill button to use your character's skill.", LangueControl.GetTutorial((int)POPUPEVENT.EVENT_USESKILL));
            Assert.Equal(Line("StoryText/BossTalk/BossTalk_1_EN", 1), LangueControl.GetBossContent(0, 1));
            Assert.Equal(Line("StoryText/Recuse_Text/CHA003RECUSE_EN", 2), LangueControl.GetCaveContent(PLAYERID.CHA003, 2));
            // An achievement line is split on commas into the array that GetAchievement returns.
            Assert.Equal(Line("StoryText/Achievement/Achievement_EN", 1).Split(','), LangueControl.GetAchievement(ACHIEVEMENTID.ACH002));
            Assert.Equal("Bonus", LangueControl.GetBounsTitle());

            // Past the last line or without a file: boss, cave and achievement give null, the others empty text.
            Assert.Null(LangueControl.GetBossContent(0, 99));
            Assert.Null(LangueControl.GetCaveContent(PLAYERID.CHA008, 0));
            Assert.Equal(string.Empty, LangueControl.GetStoryLine(99));
            Assert.Equal(string.Empty, LangueControl.GetTargetContent(4, 0));

            // After one frame the runtimeUpdate label shows Chinese, while the other keeps English
            // until it is disabled and enabled again.
            GameData.SetLanguage(Language.CNS);
            Frames(1);
            Assert.Equal("草原", live.text);
            Assert.Equal("Ice Cave", once.text);
            once.gameObject.SetActive(false);
            once.gameObject.SetActive(true);
            Assert.Equal("冰风洞窟", once.text);
            Assert.Equal("第5关：到达出口。", LangueControl.GetTargetContent(0, 4));
            Assert.Equal(Line("StoryText/StoryData_CNS", 0), LangueControl.GetStoryLine(0));
            Assert.Equal("奖品", LangueControl.GetBounsTitle());
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void MajorAudioKeepsOneListenerAcrossScenesAndSavesMute()
        {
            var target = new GameObject("player");
            target.transform.position = new Vector3(3, 0, 4);
            MajorAudio.SetFollowing(target.transform);
            Frames(1);
            GameObject audio = GameObject.Find("Major Audio");
            // One frame after SetFollowing, the audio object sits at the target's position.
            Assert.Equal(target.transform.position, audio.transform.position);
            Assert.Single(UnityEngine.Object.FindObjectsOfType<AudioListener>());

            // A scene with its own listener keeps that one; a scene without gets this one back.
            Action<string> scene = name =>
            {
                // Only Map gets a camera with its own AudioListener; MainMenu gets none.
                if (name == "Map") new GameObject("Camera", typeof(AudioListener));
            };
            Engine.LevelLoaded += scene;
            try
            {
                Application.LoadLevel("Map");
                Frames(2);
                // On Map the audio object gives up its listener, so there is exactly one in the
                // scene; back on MainMenu it has its listener again.
                Assert.Null(audio.GetComponent<AudioListener>());
                Assert.Single(UnityEngine.Object.FindObjectsOfType<AudioListener>());
                Application.LoadLevel("MainMenu");
                Frames(2);
                Assert.NotNull(audio.GetComponent<AudioListener>());
                Assert.Single(UnityEngine.Object.FindObjectsOfType<AudioListener>());
            }
            finally
            {
                Engine.LevelLoaded -= scene;
            }

            MajorAudio.isMute = true;
            Assert.Equal(0f, AudioListener.volume);
            // Muting sets the volume to 0 and saves 1 under the PlayerPrefs key "mute"; unmuting
            // restores a volume of 1.
            Assert.Equal(1, PlayerPrefs.GetInt("mute"));
            MajorAudio.isMute = false;
            Assert.Equal(1f, AudioListener.volume);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void GameoverGoesToTheSecondSceneAndTheCanvasPaymentGrantsNothing()
        {
            // Engine.Levels needs a second entry, so Map is loaded if there is none; the click
            // then loads level index 1.
            if (Engine.Levels.Count < 2) Application.LoadLevel("Map");
            Frames(1);
            new GameObject("gameover").AddComponent<Gameover>();
            GUI.Click("GameOver");
            Frames(1);
            Assert.Equal(1, Application.loadedLevel);
            Assert.Equal(Engine.Levels[1], Application.loadedLevelName);

            var log = new List<string>();
            Action<string> output = Debug.Output;
            // Log lines are captured into the list; the finally block puts the previous output
            // back even if a call throws.
            Debug.Output = log.Add;
            try
            {
                FB.Login("", null);
                new GameObject("pay").AddComponent<cc>();
                GUI.Click("sdsfdsfs");
                Frames(2);
            }
            finally
            {
                Debug.Output = output;
            }
            // The log must hold "Payment error" and never "Payment complete", and the saved user
            // keeps 0 coins and no items.
            Assert.Contains("Payment error", log);
            Assert.DoesNotContain("Payment complete", log);
            UserData user = null;
            UserData.GetData(u => user = u);
            Assert.Equal(0u, user.coin);
            UserItemData.GetItemDatas(items => Assert.Empty(items));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void HotkeySendsItsMessageUnlessHotkeysAreOffOrATutorialRuns()
        {
            var root = new GameObject("root");
            bool closed = false;
            Backpack pack = Backpack.Create(root, Backpack.Page.Item, bp => closed = true);
            Frames(3);
            var keys = new GameObject("hotkeys");
            hotkeyRAM key = keys.AddComponent<hotkeyRAM>();
            // The hotkey sends "ButtonClose" to the backpack on Escape. bp is the first PageItem,
            // inactive ones included.
            key.target = pack.gameObject;
            key.functionName = "ButtonClose";
            key.key1 = KeyCode.Escape;
            key.bp = pack.GetComponentsInChildren<PageItem>(true)[0];
            Frames(1);

            // Escape is held for one frame and released, then five frames let any close finish.
            Action press = () =>
            {
                Input.SetKey(KeyCode.Escape, true);
                Frames(1);
                Input.SetKey(KeyCode.Escape, false);
                Frames(5);
            };
            // The first press has hotkeys off and the second runs during a tutorial. Neither may
            // close the backpack; only the third press does.
            MazeGenerator.hotkeyactive = false;
            press();
            key.bp.isTutorial = true;
            MazeGenerator.hotkeyactive = true;
            press();
            Assert.False(closed);
            key.bp.isTutorial = false;
            press();
            Assert.True(closed);
            // After the message is sent, sendobj is the hotkeys object itself.
            Assert.Same(keys, key.sendobj);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void UiTestSceneClearsSavedDataAndOpensTheBackpackWithTheShopTutorial()
        {
            // The flag is set first so that clearData's wipe can be seen as the key disappearing.
            PlayerPrefs.SetInt("maptutorial", 1);
            var go = new GameObject("test");
            // The object is inactive while parent and clearData are set, so start-up reads both.
            go.SetActive(false);
            UiTestScene scene = go.AddComponent<UiTestScene>();
            scene.parent = new GameObject("parent");
            scene.clearData = true;
            go.SetActive(true);
            Frames(10);
            Assert.False(PlayerPrefs.HasKey("maptutorial"));
            Backpack pack = scene.parent.GetComponentInChildren<Backpack>();
            Assert.True(pack.GetComponentsInChildren<PageItem>(true)[0].isShopTutorial);
            pack.ButtonClose();
            Frames(5);
            // Destroyed Unity objects compare equal to null, so this confirms ButtonClose
            // destroyed the backpack.
            Assert.True(pack == null);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void DebugItemFollowsItsItemAndSpriteDraggerDragsItself()
        {
            var go = new GameObject("debug");
            DebugItem item = go.AddComponent<DebugItem>();
            item.itemsp = go.AddComponent<SpriteRenderer>();
            item.itemid_ = ITEMID.IT005;
            Frames(1);
            // One frame later olditemid_ has caught up with itemid_, while the sprite stays null.
            Assert.Equal(ITEMID.IT005, item.olditemid_);
            Assert.Null(item.itemsp.sprite);

            var dragged = new GameObject("sprite");
            SpriteDragger dragger = dragged.AddComponent<SpriteDragger>();
            dragger.dui = new GameObject("drag").AddComponent<UIDragObject>();
            Frames(1);
            // The drag object's target becomes the dragger's own transform.
            Assert.Same(dragged.transform, dragger.dui.target);
            Assert.Empty(Engine.Errors);
        }
    }
}
