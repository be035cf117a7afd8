using System.Linq;
using Constant;
using Ingame;
using IngameUi.Result;
using Plugins.Json;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The MainGame scene's jobs: building and starting the level, moving the player, pickups,
    /// items, missions, the result screens, the backpack, and what pauses the maze.
    /// </summary>
    public class MainGameTests : GameTest
    {
        const float Dt = MazeScene.Dt;

        MazeScene s;
        MinMapControl minimap;

        /// <summary>
        /// The MainGame scene with its HUD, as MazeScene builds it, plus the HUD parts these jobs
        /// touch: the goal panel's button and a UIPanel on the HUD root (the quit popup opens on
        /// one). slots fill the user's item slots; the zone's results are read first, as the map
        /// does.
        /// </summary>
        void Play(int level = 0, params ITEMID[] slots)
        {
            UserData.GetData(u => {
                for (int i = 0; i < slots.Length; i++) u.items[i] = slots[i];
                u.Save(null);
            });
            GameData.GetDataFromZone(0);
            s = MazeScene.Build(0, level, 1, true);
            s.UiRoot.AddComponent<UIPanel>();
            s.Targetpanel.AddComponent<BoxCollider>();
            s.Targetpanel.AddComponent<TargetPanel>();

            minimap = s.Minimap;
            Frames(1, Dt);
        }

        static UserData User()
        {
            UserData.Clear();
            UserData result = null;
            UserData.GetData(u => result = u);
            return result;
        }

        static void Give(params ITEMID[] ids)
        {
            foreach (ITEMID id in ids) UserItemData.AddItemData(id, null);
        }

        static int Count(ITEMID id)
        {
            UserItemData.Clear();
            UserItemData[] items = null;
            UserItemData.GetItemDatas(i => items = i);
            return items.Count(i => i.itemType == id);
        }

        MainGameItemButton Button(ITEMID id)
        {
            Transform t = s.PanelItemButton.transform.Find(MainGameItemButton.NAME_PREFIX + id);
            return t == null ? null : t.GetComponent<MainGameItemButton>();
        }

        static string Num(MainGameItemButton button)
        {
            return button.GetComponentInChildren<UILabel>().text;
        }

        static void Click(Component screen, string path)
        {
            UICamera.Click(screen.transform.Find(path).gameObject);
            Frames(1, Dt);
        }

        // Puts the player on the spot and lets the triggers run.
        void Step(Vector3 position, int frames = 2)
        {
            s.Player.transform.position = new Vector3(position.x, 0, position.z);
            Frames(frames, Dt);
        }

        static float Along(Vector3 v, Vector3 axis)
        {
            return v.x * axis.x + v.y * axis.y + v.z * axis.z;
        }

        // On an obstacle's far side from its cell's centre, clear of the coin laid there (unless
        // walls there push the player back toward it).
        static Vector3 Beside(MazeObstacle mo)
        {
            Vector3 d = mo.transform.position - mo.trapgrid.transform.position;
            return mo.transform.position + new Vector3(d.x, 0, d.z) * 0.8f;
        }

        // Lets a long time pass in big frames, with fixed steps as long as the frames.
        static void Wait(float seconds)
        {
            Time.fixedDeltaTime = 4f;
            Frames(Mathf.CeilToInt(seconds / 4f), 4f);
        }

        public override void Dispose()
        {
            Time.fixedDeltaTime = 0.02f;
            base.Dispose();
        }

        void Hold(KeyCode key, int frames)
        {
            Input.SetKey(key, true);
            Frames(frames, Dt);
            Input.SetKey(key, false);
            Frames(1, Dt);
        }

        [Fact]
        public void LevelBuild_StartsPlayingAndTheTimerRunsOnlyWhileNotPaused()
        {
            Play();

            Assert.Equal(GENSTATE.FINISH, s.Generator.state);
            Assert.Equal(GameManager.Status.Preparing, s.Manager.statusPrev);
            Assert.Equal(GameManager.Status.Playing, s.Manager.statusCurr);
            Assert.Same(s.Generator.startgrid, s.Player.GetCurrentGrid());
            Assert.Equal("1", s.Ui.lab.text);
            Assert.Equal(3, s.PanelItemButton.GetComponentsInChildren<MainGameItemButton>().Length);

            float t = s.Manager.timer;
            Frames(10, Dt);
            Assert.Equal(t - 1f, s.Manager.timer, 3);

            s.Generator.Pause(true);
            t = s.Manager.timer;
            Frames(10, Dt);
            Assert.Equal(t, s.Manager.timer);

            s.Generator.Pause(false);
            Frames(5, Dt);
            Assert.Equal(t - 0.5f, s.Manager.timer, 3);
            Assert.Equal(300 - s.Manager.timer, s.Manager.timeUse, 3);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void PlayerControl_KeysAndJoystickMoveWallsBlockCameraFollowsAndAFallLoses()
        {
            Play();
            Player p = s.Player;
            MazeGrid start = s.Generator.startgrid;
            Vector3 c = start.transform.position;

            // Keys: W runs along +z, D along +x; one of them leads out of the start cell.
            bool up = !start.hasWall(WALLDIRECTION.UPPER);
            Vector3 axis = up ? new Vector3(0, 0, 1) : new Vector3(1, 0, 0);
            Vector3 before = p.transform.position;
            Hold(up ? KeyCode.W : KeyCode.D, 12);
            Assert.True(Along(p.transform.position - before, axis) > 0.6f);

            // Joystick: a finger pressed on the pad and dragged the other way brings the player back
            // along that axis to the start cell's border (the drag's sideways remainder, raised to
            // the pad's least input, may drift it across).
            before = p.transform.position;
            Input.SetTouches(new Touch(0, MazeScene.PadScreen, TouchPhase.Began));
            UICamera.Press(s.Joystick.gameObject, true);
            Assert.True(s.Joystick.contorlbn.activeSelf);
            Input.SetTouches(new Touch(0, up ? new Vector2(160, 96) : new Vector2(96, 160), TouchPhase.Moved));
            Frames(40, Dt);
            Assert.True(Along(p.transform.position - before, axis) < -0.6f);
            Assert.InRange(Along(p.transform.position - c, axis), -0.75f, -0.2f);
            Input.SetTouches(new Touch(0, MazeScene.PadScreen, TouchPhase.Ended));
            UICamera.Press(s.Joystick.gameObject, false);
            Assert.False(s.Joystick.contorlbn.activeSelf);

            // Let go, the player slides on against the border, which pushes it back each frame;
            // standing still, the camera settles on it.
            p.StopScratch();
            Frames(10, Dt);
            Assert.True((s.MainCamera.transform.position - (p.transform.position + s.Control.camoffset)).magnitude < 0.05f);

            // Falling below the floor (put there, as the stand-in has no gravity): the player dies,
            // after its 2 s death the level is lost and a heart is spent.
            int heart, wait;
            GameData.GetHeart(out heart, out wait);
            p.transform.position = new Vector3(c.x, -4, c.z);
            Frames(23, Dt);
            Assert.False(p.alive);
            Assert.Equal(GameManager.Status.Lose, s.Manager.statusCurr);
            int left;
            GameData.GetHeart(out left, out wait);
            Assert.Equal(heart - 1, left);
            LoseUi lose = s.PanelPopup.GetComponentInChildren<LoseUi>();
            Assert.NotNull(lose);
            Assert.False(s.PanelItemButton.activeSelf);
            Assert.False(s.BtnBackpack.activeSelf);

            Click(lose, "ButtonRetry");
            Assert.Equal("MainGame", Application.loadedLevelName);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void Pickups_CoinsStarsChestsAndKeys()
        {
            Play();
            uint wallet = User().coin;

            // A coin counts for the session and the wallet once its pickup animation is over.
            Coin coin = Object.FindObjectsOfType<Coin>().OrderBy(k => (k.transform.position - s.Player.transform.position).magnitude).First();
            Step(coin.transform.position, 3);
            Assert.True(coin == null);
            Assert.Equal(1, s.Manager.coinCollected);
            Assert.Equal("1", s.Ui.coinui.GetComponentInChildren<UILabel>().text);
            Assert.Equal(wallet + 1, User().coin);

            // A star lights the minimap's first star and leaves the maze.
            MazeGrid cell = s.Generator.GetGrid(2, 2);
            Starobj star = ((GameObject)Object.Instantiate(Resources.Load("prefabs/misObj/Star"))).GetComponent<Starobj>();
            cell.SetTrap(star, WALLDIRECTION.NONE, 0);
            Step(Beside(star));
            Assert.Equal(1, s.Manager.star);
            Assert.True(minimap.star[0].activeSelf);
            Assert.Equal(Color.white, minimap.star[0].GetComponent<UISprite>().color);
            Assert.False(minimap.star[1].activeSelf);
            Frames(25, Dt);
            Assert.True(star == null);
            Assert.DoesNotContain(star, s.Generator.traplist);

            // Chests: the coin chest pays into the session and the wallet, the item chest into the
            // inventory.
            ChestObj[] chests = s.Generator.traplist.OfType<ChestObj>().ToArray();
            ChestObj coins = chests.Single(k => k.itemid == ITEMID.ITEMCOIN);
            int collected = s.Manager.coinCollected;
            wallet = User().coin;
            Step(Beside(coins), 3);
            Assert.InRange(coins.number, 3, 5);
            Assert.Equal(collected + coins.number, s.Manager.coinCollected);
            Assert.Equal(wallet + (uint)coins.number, User().coin);

            ChestObj item = chests.Single(k => k.itemid == ITEMID.IT001);
            Step(Beside(item), 3);
            Assert.Equal(1, Count(ITEMID.IT001));

            // A key (the door's twin) raises its counter and shows on the minimap panel.
            Trap046 door = ((GameObject)Object.Instantiate(Resources.Load("prefabs/trap/OB046"))).GetComponent<Trap046>();
            Key001 key = (Key001)door.GetTwinsObj();
            s.Generator.GetGrid(4, 1).SetTrap(key, WALLDIRECTION.NONE, 3);
            Step(key.transform.position);
            Assert.Equal(1, s.Control.key001);
            Assert.False(key.keyobj.activeSelf);
            Assert.Equal(1, s.Control.minmappanel.transform.childCount);
            Step(s.Generator.startgrid.transform.position);
            Step(key.transform.position);
            Assert.Equal(1, s.Control.key001);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void Items_ButtonsAndHotkeysUseOneEachAndARunningEffectIsRefused()
        {
            Give(ITEMID.IT001, ITEMID.IT001, ITEMID.IT003, ITEMID.IT005, ITEMID.IT004, ITEMID.IT006, ITEMID.IT007,
                 ITEMID.IT008, ITEMID.IT100, ITEMID.IT101, ITEMID.IT102, ITEMID.IT103);
            Play(0, ITEMID.IT001, ITEMID.IT003, ITEMID.IT005);
            Player p = s.Player;
            Assert.Equal("2", Num(Button(ITEMID.IT001)));

            // Speed up by a click; a second one while it runs is refused and keeps the item.
            UICamera.Click(Button(ITEMID.IT001).gameObject);
            Frames(1, Dt);
            Assert.Equal(1.5f * p.speed, p.currentspeed);
            Assert.Equal(1, Count(ITEMID.IT001));
            Assert.Equal("1", Num(Button(ITEMID.IT001)));
            UICamera.Click(Button(ITEMID.IT001).gameObject);
            Frames(1, Dt);
            Assert.Equal(1, Count(ITEMID.IT001));
            Assert.Equal(1, p.CountEffect(StateEffect.EFFECTTYPE.SPEEDUP));

            // Hotkeys 2 and 3: defence, then the arrows on the floors to the exit.
            Hold(KeyCode.Alpha2, 1);
            Assert.True(p.HasEffect(StateEffect.EFFECTTYPE.DEFENCE));
            Assert.Equal(0, Count(ITEMID.IT003));
            Assert.False(Button(ITEMID.IT003).canUse);
            Hold(KeyCode.Alpha3, 1);
            Assert.Equal(270f, s.Generator.exitgrid.floor.transform.localEulerAngles.z, 3);
            Assert.Equal(0, Count(ITEMID.IT005));

            // The rest, each from the first slot.
            var checks = new (ITEMID id, System.Func<bool> done)[] {
                (ITEMID.IT004, () => p.HasEffect(StateEffect.EFFECTTYPE.HIDDEN)),
                (ITEMID.IT007, () => cloud1.stop),
                (ITEMID.IT008, () => cloud2.stop),
                (ITEMID.IT006, () => cloud3.stop && cloud4.stop),
                (ITEMID.IT100, () => Object.FindObjectOfType<OB100>() != null),
                (ITEMID.IT101, () => Object.FindObjectOfType<OB101>() != null),
                (ITEMID.IT102, () => Object.FindObjectOfType<OB102>() != null),
                (ITEMID.IT103, () => s.Manager.statusCurr == GameManager.Status.Win),
            };
            foreach (var check in checks)
            {
                UserData.GetData(u => { u.items[0] = check.id; u.Save(null); });
                s.Manager.UpdateItemButtons();
                Frames(1, Dt);
                Assert.False(check.done());
                UICamera.Click(Button(check.id).gameObject);
                Frames(1, Dt);
                Assert.True(check.done(), check.id + string.Join("\n", Engine.Errors));
                Assert.Equal(0, Count(check.id));
            }
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void Items_PlacedOverACliffGoHalfAUnitAheadOfThePlayer()
        {
            s = Danger.OpenMaze();
            Danger.Place<Trap018>("prefabs/trap/OB018", 2, 1);
            // Facing +x near the edge of the cell beside the cliff, so the spot ahead is over it.
            Danger.Walk(KeyCode.D, 1);
            Danger.Put(s, Danger.Cell(1, 1) + new Vector3(0.45f, 0, 0));
            Frames(1, Dt);
            s.Control.useItem(ITEMID.IT100);
            OB100 block = Object.FindObjectOfType<OB100>();
            Assert.Equal(s.Player.transform.position.x + 0.5f, block.transform.position.x, 2);
            Assert.Equal(s.Player.transform.position.z, block.transform.position.z, 2);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void Missions_ANotTracedGoalIsUnmetOnceAMonsterChases()
        {
            Play();
            MissionTarget goal = Danger.Goal(s, MISSION_TARGET.TRACEING, MT_SUBTARGET.MTS_NONE);
            goal.NOT = true;
            Assert.True(goal.CheckState(0));
            s.Missions.SendMissionTargetDone(MISSION_TARGET.TRACEING, MT_SUBTARGET.MTS_NONE, MT_SUBTARGET.MTS_NONE, 1);
            Assert.False(goal.CheckState(0));
            Assert.Equal("No", goal.number.text);
        }

        [Fact]
        public void LevelRewards_AGroupsEntriesBecomeSettingsOnTheLevel()
        {
            GameObject level = new GameObject("Level");
            GameObject group = new GameObject("rewards");
            group.transform.parent = level.transform;
            group.AddComponent<MazeRewardGroup>().MRS = new[] { new MazeRawardGroup_e { itemid = ITEMID.IT001, dropweight = 50, min = 2, max = 3 } };
            MazeInfo info = level.AddComponent<MazeInfo>();
            MazeRewardSetting r = info.rewardlist.Single();
            Assert.True(r.gameObject == group);
            Assert.Equal(new[] { 50, 2, 3 }, new[] { r.dropweight, r.min, r.max });
            Assert.Equal(ITEMID.IT001, r.itemid);
        }

        [Fact]
        public void LoseUi_RetryWithNoHeartLeftOffersHeartsInsteadOfPlaying()
        {
            for (int i = Constant.Heart.HEART_MAX; i > 0; i--) GameData.UseHeart();
            Play();
            s.Player.OnHit();
            Frames(25, Dt);
            LoseUi lose = s.PanelPopup.GetComponentInChildren<LoseUi>();
            Click(lose, "ButtonRetry");
            Assert.NotNull(lose.GetComponentInChildren<Popup.NoLifePopup>());
            Assert.NotEqual("MainGame", Application.loadedLevelName);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void Missions_ShowTheGoalsCountCoinsReportWhenMetAndTheTimeLimitFails()
        {
            Play();
            MissionTarget[] goals = s.Targetpanel.GetComponentsInChildren<MissionTarget>();
            Assert.Equal(new[] { MISSION_TARGET.COLLECTCOIN, MISSION_TARGET.LIMITEDTIME }, goals.Select(g => g.type));
            Assert.Equal(new Vector3(-35, -66, 0), goals[1].transform.localPosition);
            Assert.Equal("0/3", goals[0].number.text);
            Assert.InRange(goals[1].val, 119f, 120f);
            Assert.Equal(goals[1].val.ToString("0.0") + "s", goals[1].number.text);
            Assert.False(s.Missions.UpdategoalResult(0));

            foreach (Coin coin in Object.FindObjectsOfType<Coin>().OrderBy(k => (k.transform.position - s.Player.transform.position).magnitude).Take(3).ToArray())
            {
                Step(coin.transform.position, 3);
            }
            Assert.Equal("3/3", goals[0].number.text);
            Assert.True(s.Missions.UpdategoalResult(0));

            // Time is up: the mission is lost, a heart is spent and the screen names the mission.
            int heart, wait;
            GameData.GetHeart(out heart, out wait);
            Wait(120);
            Assert.Equal("0.0s", goals[1].number.text);
            Assert.Equal(GameManager.Status.LoseMission, s.Manager.statusCurr);
            int left;
            GameData.GetHeart(out left, out wait);
            Assert.Equal(heart - 1, left);
            LoseMissionFailUi ui = s.PanelPopup.GetComponentInChildren<LoseMissionFailUi>();
            Assert.Equal("Stage 1: reach the exit.", ui.transform.Find("Mission").GetComponent<UILabel>().text);

            Click(ui, "ButtonMap");
            Assert.Equal("Map", Application.loadedLevelName);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void TimeLimit_DoesNotFailALevelAlreadyCleared()
        {
            PlayerPrefs.SetInt("lvdoneserverdata0", 1);
            Play();
            Wait(124);
            Assert.Equal(GameManager.Status.Playing, s.Manager.statusCurr);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void Result_AFirstClearSpinsTheWheelThenRecordsAndShowsTheWin()
        {
            Play();
            Starobj star = ((GameObject)Object.Instantiate(Resources.Load("prefabs/misObj/Star"))).GetComponent<Starobj>();
            // A star in the start cell, which holds no coin.
            s.Generator.startgrid.SetTrap(star, WALLDIRECTION.NONE, 2);
            Step(Beside(star));
            Frames(20, Dt);

            // Standing on the exit wins the level; a first clear gets the lucky wheel first.
            Step(s.Generator.exitgrid.transform.position);
            Assert.Equal(GameManager.Status.Win, s.Manager.statusCurr);
            float used = s.Manager.timeUse;
            LuckyWheel.WheelMain wheel = s.PanelPopup.GetComponentInChildren<LuckyWheel.WheelMain>();
            Assert.NotNull(wheel);
            Assert.Null(s.PanelPopup.GetComponentInChildren<WinUi>());
            Click(wheel, "ButtonSpin");
            Frames(9, 0.5f);
            Click(wheel.GetComponentInChildren<Popup.LuckyWheelPopup>(), "ButtonTouch");
            Frames(4, Dt);
            Assert.True(wheel == null);

            WinUi win = s.PanelPopup.GetComponentInChildren<WinUi>();
            Assert.Equal(string.Format("{0:0.00}s", used), win.transform.Find("Time").GetComponent<UILabel>().text);
            Assert.Equal(string.Format("{0:0.00}s", used), win.transform.Find("Best").GetComponent<UILabel>().text);
            Assert.Equal("0", win.transform.Find("Coin").GetComponent<UILabel>().text);
            Assert.Equal(new[] { true, false, false }, new[] { "Star1", "Star2", "Star3" }.Select(n => win.transform.Find("Stars/" + n).gameObject.activeSelf));
            Assert.Equal(used, PlayerPrefs.GetFloat("best key (0)"), 3);

            // Recorded: the level is done with its star and time, and the stage result is stored.
            Assert.True(GameData.isLVDone(0));
            Assert.True(GameData.lvdone[0]);
            Assert.Equal(1, GameData.lvstar[0]);
            Assert.Equal((int)used, GameData.besttime[0]);
            UserStageData stage = PlayerPrefs.GetString("/getuserstage").JsonToObject<UserStageData[]>().Single();
            Assert.Equal(new uint[] { 1, 1, 1 }, new[] { stage.zone, stage.stage, stage.star });

            Click(win, "ButtonNext");
            Assert.Equal(1, GameData.currentlv);
            Assert.Equal("MainGame", Application.loadedLevelName);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void Result_ALevelAlreadyClearedShowsTheWinWithoutTheWheelWhenItsGoalsAreNotMet()
        {
            PlayerPrefs.SetInt("lvdoneserverdata0", 1);
            Play();
            Step(s.Generator.exitgrid.transform.position);
            Assert.Equal(GameManager.Status.Win, s.Manager.statusCurr);
            Assert.Null(s.PanelPopup.GetComponentInChildren<LuckyWheel.WheelMain>());
            Assert.NotNull(s.PanelPopup.GetComponentInChildren<WinUi>());
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void Backpack_PausesTheLevelAndClosingResumesAndRebuildsTheItemButtons()
        {
            Give(ITEMID.IT001, ITEMID.IT003, ITEMID.IT003);
            Play(0, ITEMID.IT001);
            Assert.Null(Button(ITEMID.IT003));

            UICamera.Click(s.BtnBackpack);
            Frames(8, Dt);
            BackpackModule.Backpack pack = s.PanelPopup.GetComponentInChildren<BackpackModule.Backpack>();
            Assert.Equal(GameManager.Status.Backpack, s.Manager.statusCurr);
            Assert.False(s.BtnBackpack.activeSelf);
            Assert.True(s.Ui.isButtonPressing);
            float t = s.Manager.timer;
            Frames(5, Dt);
            Assert.Equal(t, s.Manager.timer);

            // The shield goes into the second quick slot.
            BackpackItemButton shield = pack.pageItem.transform.Find("Scroll/Grid").GetComponentsInChildren<BackpackItemButton>()
                .First(c => c.item != null && c.item.itemType == ITEMID.IT003);
            UICamera.Click(shield.gameObject);
            Click(pack.pageItem, "Selections/Slot2");
            Frames(2, Dt);

            UICamera.Click(pack.btnClose);
            Frames(6, Dt);
            Assert.True(pack == null);
            Assert.Equal(GameManager.Status.Playing, s.Manager.statusCurr);
            Assert.True(s.BtnBackpack.activeSelf);
            Assert.False(s.Ui.isButtonPressing);
            Assert.Equal("2", Num(Button(ITEMID.IT003)));
            Assert.Equal(0f, Button(ITEMID.IT003).transform.localPosition.x);
            Frames(5, Dt);
            Assert.True(s.Manager.timer < t);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void PauseTargetPanelTutorialArrowsAndEventPopups_PauseTheMazeAndResumeWhenClosed()
        {
            Play(2);
            new GameObject("QuitHandler").AddComponent<QuitHandler>();
            Frames(1, Dt);

            // The back key asks to quit over a paused maze; "no" resumes.
            Hold(KeyCode.Escape, 1);
            Popup.ConfirmPopup quit = Object.FindObjectOfType<Popup.ConfirmPopup>();
            Assert.True(s.Generator.isPause());
            Click(quit, "ButtonCancel");
            Frames(4, Dt);
            Assert.False(s.Generator.isPause());
            Assert.True(quit == null);

            // Stepping on a skill pad the first time explains the skill in a bubble.
            MazeObstacle pad = ((GameObject)Object.Instantiate(Resources.Load("prefabs/trap/OB030"))).GetComponent<MazeObstacle>();
            s.Generator.GetGrid(2, 2).SetTrap(pad, WALLDIRECTION.NONE, 0);
            Step(pad.transform.position);
            EventPopUp bubble = s.EventRoot.GetComponentInChildren<EventPopUp>();
            Assert.Equal("Tap the skill button to use your character's skill.", bubble.tutorialtext.text);
            Assert.True(s.Generator.isPause());
            UICamera.Click(bubble.gameObject);
            Frames(1, Dt);
            Assert.False(s.Generator.isPause());
            Assert.True(bubble == null);

            // The item tutorial of level 3 walks through the backpack, then points at the item
            // button it filled and, when tapped, uses the item and resumes.
            s.Manager.statusNext = GameManager.Status.TutorialItem;
            s.Manager.statusCurr = GameManager.Status.Backpack;
            for (int i = 0; i < 12 && s.PanelPopup.GetComponentInChildren<BackpackModule.Backpack>() != null; i++)
            {
                Hold(KeyCode.Space, 3);
            }
            Assert.Equal(GameManager.Status.Playing, s.Manager.statusCurr);
            Assert.True(s.Generator.isPause());
            BackpackModule.TutorialArrow arrow = s.PanelPopup.GetComponentInChildren<BackpackModule.TutorialArrow>();
            Assert.NotNull(arrow);
            Hold(KeyCode.Space, 1);
            Assert.False(s.Generator.isPause());
            Assert.True(s.Player.HasEffect(StateEffect.EFFECTTYPE.HIDDEN));

            // The goal panel shows the goals' description over a paused maze and turns the event
            // popups off; the HUD's buttons wait meanwhile.
            UICamera.Click(s.Targetpanel);
            Assert.True(s.Desui.activeSelf);
            Assert.True(s.Generator.isPause());
            Assert.True(s.Events.notutorial);
            Assert.Equal("Target", s.Desui.transform.Find("title").GetComponent<UILabel>().text);
            UICamera.Click(s.BtnBackpack);
            Assert.Equal(GameManager.Status.Playing, s.Manager.statusCurr);
            UICamera.Click(s.Desui);
            Assert.False(s.Desui.activeSelf);
            Assert.False(s.Generator.isPause());
            Assert.Empty(Engine.Errors);
        }
    }
}
