/*
 * Builds the world map scene in code around MapControl, with its level popup, door zone and side
 * buttons, and checks how it reacts to stored progress, hearts, Facebook friends and clicks. Build
 * wires every field and button while the root is inactive, so MapControl's Awake sees a complete
 * scene once the root is activated. Progress writes per-level done flags and star counts into
 * PlayerPrefs before Build, and the tests read the state MapControl reports as it runs from its
 * opening animation to the free-drag state 4. Several tests set the "maptutorial" preference so
 * that the four-step tutorial does not run.
 */
using System;
using System.Linq;
using System.Reflection;
using BackpackModule;
using Constant;
using Popup;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The world map scene: MapControl with the zone prefab it loads, its level popup and its buttons.</summary>
    public class MapTests : GameTest
    {
        /// <summary>
        /// Clears static motion state and the map's static zoom and walk flags between tests, and
        /// fills the hearts so Play can go ahead unless a test uses them up.
        /// </summary>
        public MapTests()
        {
            MotionManager.Clear();
            MapControl.zoom = true;
            MapControl.walkanim = false;
            GameData.AddHeart(Heart.HEART_MAX);
        }

        /// <summary>
        /// Handles to the objects Build creates, so tests can click buttons and read labels without
        /// searching the scene.
        /// </summary>
        class Scene
        {
            public MapControl map;
            public Map_PopUp popup;
            public GameObject play, close, next, back, home, mail, backpack, board, heart, mapPanel, popupPanel;
        }

        /// <summary>
        /// Reuses a component the new object already has, such as its Transform, and adds one
        /// otherwise.
        /// </summary>
        static T Node<T>(GameObject parent, string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.parent = parent.transform;
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        /// <summary>
        /// Each button calls the named method on target when clicked, which here is MapControl on
        /// the root.
        /// </summary>
        static GameObject Button(GameObject parent, string name, GameObject target, string function)
        {
            UIButtonMessage b = Node<UIButtonMessage>(parent, name);
            b.target = target;
            b.functionName = function;
            return b.gameObject;
        }

        /// <summary>
        /// Sets instance fields, public or not, by reflection; it throws if the field name does not
        /// exist on the runtime type.
        /// </summary>
        static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
        }

        /// <summary>What the Map scene holds for MapControl; its Awake runs when the root is activated.</summary>
        static Scene Build()
        {
            var s = new Scene();
            var root = new GameObject("Map");
            // Kept inactive so MapControl's Awake is deferred until all its fields are assigned;
            // activating it only at the end of Build starts the scene.
            root.SetActive(false);
            Camera cam = Node<Camera>(root, "Camera");
            cam.gameObject.AddComponent<UICamera>();
            Node<MotionManager>(root, "MotionManager");
            Node<MissionControl>(root, "MissionControl");
            Node<Plugins.FBConnect.FBInterface>(root, "FBInterface");
            MotionObject mapmotion = Node<MotionObject>(root, "MapMotion");
            UISprite mapSprite = Node<UISprite>(mapmotion.gameObject, "map");
            MapControl map = s.map = root.AddComponent<MapControl>();
            map.uicam = cam;
            map.map = mapSprite;
            map.mapmotion = mapmotion;
            map.hearttext = Node<UILabel>(root, "heart");
            map.heartTimeText = Node<UILabel>(root, "heartTime");
            map.starttext = Node<UILabel>(root, "stars");
            map.destitletext = Node<UILabel>(root, "mission");
            map.title = Node<UILabel>(root, "title");
            map.orgcharposR = new Vector3(60, 0, 0);
            map.orgcharposL = new Vector3(-60, 0, 0);

            Map_PopUp popup = s.popup = map.popup = Node<Map_PopUp>(root, "popup");
            popup.zonetext = Node<UILabel>(popup.gameObject, "zone");
            popup.stagetext = Node<UILabel>(popup.gameObject, "stage");
            popup.besttimetext = Node<UILabel>(popup.gameObject, "besttime");
            // Three star objects, star_1 to star_3, read by index for the stars shown on the
            // popup.
            popup.star = Enumerable.Range(1, 3).Select(i => Node<Transform>(popup.gameObject, "star_" + i).gameObject).ToArray();
            s.play = Button(popup.gameObject, "play", root, "Play");
            s.close = Button(popup.gameObject, "close", root, "ClosePopUP");

            // The zone arrows are handed to MapControl as well, since it shows or hides them
            // depending on the zone.
            s.next = map.nextzonebn = Button(root, "next", root, "nextzone");
            s.back = map.backzonebn = Button(root, "back", root, "backzone");
            s.home = Button(root, "home", root, "backtomainmenu");
            s.mail = Button(root, "mail", root, "ButtonFbNotification");
            s.backpack = Button(root, "backpack", root, "ButtonBackpack");
            s.board = Button(root, "leaderboard", root, "ButtonLearderboard");
            s.heart = Button(root, "hearts", root, "ButtonHeart");
            s.popupPanel = Node<Transform>(root, "popupPanel").gameObject;
            // These MapControl fields are not reachable from the test by plain assignment, so Set
            // writes them through reflection.
            Set(map, "btnFbNotification", s.mail);
            Set(map, "btnBackpack", s.backpack);
            Set(map, "popupPanel", s.popupPanel);
            Set(map, "newMailNotification", Node<Transform>(s.mail, "new").gameObject);
            s.mapPanel = mapmotion.gameObject;
            root.SetActive(true);
            return s;
        }

        static void RunUntil(Func<bool> done, int max = 300)
        {
            // Steps one frame at a time, up to max frames (300 by default), and asserts at the end
            // so a stall fails the test.
            for (int i = 0; i < max && !done(); i++) Frames(1);
            Assert.True(done());
        }

        /// <summary>
        /// Writes the keys zone × 25 + i, so zone 0 with stars 3, 2, 1 marks levels 0, 1 and 2 done
        /// with those stars; a later call for the same zone overwrites the same keys.
        /// </summary>
        static void Progress(int zone, params int[] stars)
        {
            for (int i = 0; i < stars.Length; i++)
            {
                PlayerPrefs.SetInt("lvdoneserverdata" + (zone * 25 + i), 1);
                PlayerPrefs.SetInt("lvstarserverdata" + (zone * 25 + i), stars[i]);
            }
        }

        static int StarsOn(Map_Door door)
        {
            return door.star.Count(s => s.activeSelf);
        }

        /// <summary>
        /// level is one-based; the door's first child is its clickable button.
        /// </summary>
        static GameObject DoorButton(Scene s, int level)
        {
            return s.map.mz.door[level - 1].transform.GetChild(0).gameObject;
        }

        static T Find<T>() where T : Component
        {
            return UnityEngine.Object.FindObjectOfType<T>();
        }

        [Fact]
        public void MapOpensDoorsToProgressRunsItsCameraAndShowsTheTutorialOnce()
        {
            // Three levels done with 3 + 2 + 1 = 6 stars, so the title shows 6, door 4 (index 3)
            // is the current one, and GameData.currentlv is expected as 3.
            Progress(0, 3, 2, 1);
            Scene s = Build();
            Frames(1);

            Map_Door[] doors = s.map.mz.door;
            Assert.Equal("Grassland", s.map.title.text);
            Assert.Equal("6", s.map.starttext.text);
            Assert.Equal(Heart.HEART_MAX.ToString(), s.map.hearttext.text);
            Assert.False(s.map.heartTimeText.gameObject.activeSelf);
            Assert.Equal(new[] { 3, 2, 1, 0, 0 }, doors.Take(5).Select(StarsOn));
            Assert.All(doors.Take(4), d => Assert.True(d.opened && !d.doorfront.activeSelf));
            Assert.Equal(new[] { false, false, false, true }, doors.Take(4).Select(d => d.current.activeSelf));
            Assert.All(doors.Skip(4), d => Assert.True(!d.opened && d.doorfront.activeSelf));
            Assert.Equal("4", doors[3].uilabel.text);
            Assert.Equal(3, GameData.currentlv);
            // The character stands at the current door, offset by orgcharposR.
            Assert.Equal(doors[3].transform.localPosition + s.map.orgcharposR, s.map.character.transform.localPosition);
            Assert.False(s.back.activeSelf);

            // Zoom in while the doors open, then pan to the current door.
            Frames(13);
            // After 13 frames every door has started its open animation, including the closed
            // ones.
            Assert.All(doors, d => Assert.True(d.anim.GetBool("open")));
            // State 1 is reached once the zoom ends at orthographic size 1; state 2 once the panel
            // has panned so the current door is at the centre, scaled by offsetrate.
            RunUntil(() => s.map.state == 1);
            Assert.Equal(1f, s.map.uicam.orthographicSize);
            RunUntil(() => s.map.state == 2);
            Assert.Equal(-doors[3].transform.localPosition * s.map.offsetrate, s.mapPanel.transform.localPosition);

            // The tutorial points at four things, one tap each, and then the current level's popup opens.
            string[] seen = new string[4];
            for (int i = 0; i < 4; i++)
            {
                Frames(1);
                TutorialArrowFull arrow = Find<TutorialArrowFull>();
                seen[i] = arrow.GetComponentsInChildren<UILabel>(true)[0].text;
                // Each tutorial step waits for a tap, which Space held for one frame provides.
                Input.SetKey(KeyCode.Space, true);
                Frames(1);
                Input.SetKey(KeyCode.Space, false);
            }
            Assert.Equal(GameData.GetTranslate("maptutorial1"), seen[0]);
            Assert.Equal(GameData.GetTranslate("maptutorial4"), seen[3]);
            RunUntil(() => s.map.state == 4);
            Assert.True(s.popup.gameObject.activeSelf);
            Assert.Equal("STAGE 4", s.popup.stagetext.text);

            // Free drag in state 4 once the popup is closed.
            UICamera.Click(s.close);
            Vector3 before = s.map.map.transform.localPosition;
            Input.SetMouseButton(0, true);
            Frames(1);
            Input.SetMouse(new Vector3(50, -20, 0));
            Frames(1);
            Input.SetMouseButton(0, false);
            Frames(1);
            // In state 4 the map follows the mouse: a drag of (50, −20) moves it by the same
            // amount.
            Assert.Equal(before + new Vector3(50, -20, 0), s.map.map.transform.localPosition);

            // The next visit skips the tutorial.
            Application.LoadLevel("Map");
            Frames(1);
            s = Build();
            RunUntil(() => s.map.state == 4);
            Assert.Null(Find<TutorialArrowFull>());
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void LoggedInFriendsShowOnTheirFurthestDoorsAndAHeartGiftIsAnnounced()
        {
            var server = new Servers.ScoreServer();
            server.Start();
            try
            {
                // Ann reached stage 3 of the first zone, Bob stage 5 after stage 2; Cy plays elsewhere.
                foreach (var run in new[] { Tuple.Create("301", 3), Tuple.Create("302", 2), Tuple.Create("302", 5), Tuple.Create("303", 30) })
                {
                    // Each run makes a fresh server user, binds it to the friend's Facebook id and
                    // uploads one stage; stages above 25 count as zone 2.
                    var user = (NetworkData.UserInfoResponse)server.Handle(new NetworkData.UserInfoRequest());
                    string id = ((NetworkData.BoundFbResponse)server.Handle(new NetworkData.BoundFbRequest(user.userData.userId, run.Item1))).userId;
                    server.Handle(new NetworkData.UploadScoreRequest { userId = id, zoneId = run.Item2 > 25 ? 2 : 1, stageId = run.Item2, timeUsed = 30 });
                }
                FB.Login("", null);
                FB.AddFriend("301", "Ann", true);
                FB.AddFriend("302", "Bob", true);
                FB.AddFriend("303", "Cy", true);
                FB.AddIncomingRequest("301", "Ann", Plugins.FBConnect.FBHeartHandle.KEY_GIFT);
                PlayerPrefs.SetInt("maptutorial", 1);

                Scene s = Build();
                // The gift request from Ann is expected to be announced in the popup panel.
                RunUntil(() => s.popupPanel.GetComponentInChildren<PractiscMorePopup>() != null);
                Assert.Equal(GameData.GetTranslate("Your friend has sent you a heart."),
                    s.popupPanel.GetComponentInChildren<PractiscMorePopup>().GetComponentInChildren<UILabel>().text);
                // Friends appear on the door of their furthest stage in this zone: Ann's stage 3
                // is door index 2 and Bob's stage 5 beats his stage 2, giving door index 4; Cy's
                // stage 30 is in zone 2 and appears nowhere.
                RunUntil(() => s.map.mz.door[4].friend[0].activeSelf);
                Frames(3);
                Map_Door[] doors = s.map.mz.door;
                Assert.True(doors[2].friend[0].activeSelf);
                Assert.Equal(new[] { 2, 4 }, Enumerable.Range(0, 25).Where(i => doors[i].friend.Any(f => f.activeSelf)));
                Assert.Empty(Engine.Errors);
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void HeartTimerCountsDownToTheNextHeart()
        {
            PlayerPrefs.SetInt("maptutorial", 1);
            // One heart used, so the count drops below the maximum and the countdown label shows.
            GameData.UseHeart();
            Scene s = Build();
            Frames(1);
            Assert.Equal((Heart.HEART_MAX - 1).ToString(), s.map.hearttext.text);
            Assert.True(s.map.heartTimeText.gameObject.activeSelf);
            // The remaining time to the next heart is expected between 04:00 and 05:59.
            Assert.Matches("^0[45]:[0-5][0-9]$", s.map.heartTimeText.text);
            string first = s.map.heartTimeText.text;

            // More than a second of real time passes, so the timer, which follows the wall clock,
            // must show a smaller value; with the same mm:ss format an ordinal compare ranks
            // earlier times first.
            System.Threading.Thread.Sleep(1100);
            Frames(11);
            Assert.True(string.CompareOrdinal(s.map.heartTimeText.text, first) < 0);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void NextZoneOpensOnlyWithThePreviousZoneDoneAndEnoughStars()
        {
            PlayerPrefs.SetInt("maptutorial", 1);
            // All 25 levels of zone 0 done with 2 stars each, 50 stars in total.
            Progress(0, Enumerable.Repeat(2, 25).ToArray());
            Scene s = Build();
            RunUntil(() => s.map.state == 4);
            Assert.True(s.next.activeSelf);
            UICamera.Click(s.next);
            Frames(1);
            // The next-zone button reloads the Map scene for zone 1 and does not build it again,
            // so the test rebuilds it.
            Assert.Equal("Map", Application.loadedLevelName);
            Assert.Equal(1, GameData.currentZone);

            // 25 levels done with 50 stars: the zone stays shut and says what it needs.
            s = Build();
            RunUntil(() => s.map.state == 4);
            Assert.Equal("Ice Cave", s.map.title.text);
            // 50 stars fall short of the 57 required, so every door stays shut and the level popup
            // stays closed.
            Assert.Equal("Get 57 stars and clear the previous zone to unlock.", Find<PractiscMorePopup>().GetComponentInChildren<UILabel>().text);
            Assert.All(s.map.mz.door, d => Assert.False(d.opened));
            Assert.False(s.popup.gameObject.activeSelf);
            UICamera.Click(s.back);
            Frames(1);
            Assert.Equal(0, GameData.currentZone);

            // With 57 stars it opens at its first level.
            Progress(0, Enumerable.Repeat(2, 18).Concat(Enumerable.Repeat(3, 7)).ToArray());
            GameData.currentZone = 1;
            s = Build();
            RunUntil(() => s.map.state == 4);
            Assert.Null(Find<PractiscMorePopup>());
            Assert.True(s.map.mz.door[0].opened);
            // Zone 1 starts at stage 26, right after zone 0's 25 stages.
            Assert.Equal("STAGE 26", s.popup.stagetext.text);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void DoorOpensTheLevelPopupAndPlayLoadsTheGame()
        {
            PlayerPrefs.SetInt("maptutorial", 1);
            Progress(0, 3, 2);
            // Best time for level index 1, that is stage 2, shown with two decimals.
            PlayerPrefs.SetInt("besttimeserverdata1", 42);
            Scene s = Build();
            RunUntil(() => s.map.state == 4);
            UICamera.Click(s.close);
            Assert.False(s.popup.gameObject.activeSelf);

            // Door 5 is past the current door (4) and still closed, so clicking it must not open
            // the popup.
            UICamera.Click(DoorButton(s, 5));
            Assert.False(s.popup.gameObject.activeSelf);
            UICamera.Click(DoorButton(s, 2));
            Assert.True(s.popup.gameObject.activeSelf);
            Assert.Equal("1", s.popup.zonetext.text);
            Assert.Equal("STAGE 2", s.popup.stagetext.text);
            Assert.Equal("42.00s", s.popup.besttimetext.text);
            Assert.Equal(new[] { true, true, false }, s.popup.star.Select(x => x.activeSelf));
            Assert.Equal("Stage 2: reach the exit.", s.map.destitletext.text);

            UICamera.Click(s.play);
            Frames(1);
            Assert.Equal("MainGame", Application.loadedLevelName);
            // currentlv is zero-based, so stage 2 starts as level 1.
            Assert.Equal(1, GameData.currentlv);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void PlayAsksForHeartsWhenNoneIsLeftAndOpensTheBackpackWhenItIsFull()
        {
            PlayerPrefs.SetInt("maptutorial", 1);
            // Uses every heart, so Play must offer hearts instead of starting.
            for (int i = 0; i < Heart.HEART_MAX; i++) GameData.UseHeart();
            Scene s = Build();
            RunUntil(() => s.map.state == 4);
            UICamera.Click(s.play);
            Frames(1);
            Assert.NotNull(Find<NoLifePopup>());
            // The level name stays at "MainMenu" as set at start, so no scene was loaded.
            Assert.Equal("MainMenu", Application.loadedLevelName);

            // Logged in, friends are asked for hearts.
            FB.Login("", null);
            // Logged in, the same Play click asks friends for hearts instead of showing the plain
            // no-hearts popup.
            UICamera.Click(s.play);
            Frames(3);
            Assert.NotNull(Find<FbRequestPopup>());

            // 21 kinds of items need 21 slots of the 20.
            for (int i = 1; i <= 21; i++) UserItemData.AddItemData((ITEMID)i, null);
            UICamera.Click(s.play);
            Frames(3);
            PractiscMorePopup full = Find<PractiscMorePopup>();
            Assert.Equal(GameData.GetTranslate("Your backpack is full.  Please clear you backpack first."), full.GetComponentInChildren<UILabel>().text);
            // OK on the full-backpack notice opens the backpack, still without loading the game.
            UICamera.Click(full.transform.Find("btn_ok").gameObject);
            Frames(5);
            Assert.NotNull(Find<Backpack>());
            Assert.Equal("MainMenu", Application.loadedLevelName);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void SideButtonsOpenMailBackpackLeaderboardAndHeartsAndHomeLeavesTheMap()
        {
            PlayerPrefs.SetInt("maptutorial", 1);
            Scene s = Build();
            RunUntil(() => s.map.state == 4);
            UICamera.Click(s.close);

            // Each side button opens its popup at once, on the same frame, without any frames
            // being stepped.
            UICamera.Click(s.mail);
            Assert.NotNull(Find<MapMailPopup>());
            UICamera.Click(s.backpack);
            Assert.NotNull(Find<Backpack>());
            UICamera.Click(s.board);
            Assert.NotNull(Find<LearderboardPopup>());
            UICamera.Click(s.heart);
            Assert.NotNull(Find<NoLifeExtPopup>());

            UICamera.Click(s.home);
            Frames(1);
            Assert.Equal("MainMenu", Application.loadedLevelName);
            Assert.Empty(Engine.Errors);
        }
    }
}
