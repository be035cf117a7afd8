using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Host;
using Popup;
using Servers;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The main menu's jobs, on the scene the host builds, against the server stand-ins.</summary>
    public class MainMenuTests : GameTest
    {
        /// <summary>
        /// Built once for the class and shared by every test; the constructor only swaps the news
        /// page each test needs.
        /// </summary>
        static readonly LoginNewsServer web = StartWeb();
        /// <summary>
        /// Has no initializer on purpose: static initializers run in textual order, so an
        /// initializer here would run after StartWeb and overwrite the port it stored.
        /// </summary>
        static int newsPort;
        readonly ScoreServer scores = new ScoreServer();

        /// <summary>
        /// Gets a free port by binding a listener to port 0 and reading the port the OS picked,
        /// then frees it and starts the news server on it; it also stores the port for the
        /// constructor's environment variable.
        /// </summary>
        static LoginNewsServer StartWeb()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            newsPort = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var server = new LoginNewsServer(newsPort);
            server.Start();
            return server;
        }

        public MainMenuTests()
        {
            // Sets the host the game reads for news to the loopback port found in StartWeb, before
            // any scene is built.
            Environment.SetEnvironmentVariable("NEWS_SERVER_HOST", "127.0.0.1:" + newsPort);
            // Default page so each test that shows news gets a reply;
            // NewsShowsItsTextAndGrantsTheClothItNames replaces it before building.
            web.newsPages["/news_en.php"] = "H0007BG000A new hat waits in your wardrobe.";
            // These statics outlive a test, so they are set back to first-start values here,
            // giving each test the same starting menu.
            GameData.isFadeIn = true;
            MainMenuHandler.friststart = true;
            PopUpNews.instance = null;
            MazeGenerator.instance = null;
            // The score server is per instance, so a test that stops it leaves the next test
            // unaffected.
            scores.Start();
        }

        public override void Dispose()
        {
            scores.Stop();
            base.Dispose();
        }

        /// <summary>Steps frames (in real time too, for the HTTP replies) until done holds.</summary>
        static void Until(Func<bool> done)
        {
            // At most 400 steps of 0.05 s, that is 20 s of game time and about 0.8 s of real
            // sleep, giving the HTTP threads time to answer between frames.
            for (int i = 0; i < 400 && !done(); i++)
            {
                Engine.Step(0.05f);
                Thread.Sleep(2);
            }
            // Checked once more after the loop, so running out of steps fails the test instead of
            // going on silently.
            Assert.True(done());
        }

        static string Text(string path)
        {
            return GameObject.Find(path).GetComponent<UILabel>().text;
        }

        /// <summary>
        /// result stays null unless GetData runs its callback before returning.
        /// </summary>
        static UserData Profile()
        {
            UserData result = null;
            UserData.GetData(u => result = u);
            return result;
        }

        /// <summary>
        /// Asks the score server directly through Handle, with no network, to read what the game
        /// stored for that id.
        /// </summary>
        LocalData.UserData ServerUser(string id)
        {
            return ((NetworkData.UserInfoResponse)scores.Handle(new NetworkData.UserInfoRequest { userId = id })).userData;
        }

        /// <summary>
        /// Holding the key for exactly one frame lets the menu see it as pressed during that frame.
        /// </summary>
        static void Escape()
        {
            Input.SetKey(KeyCode.Escape, true);
            Frames(1);
            Input.SetKey(KeyCode.Escape, false);
        }

        [Fact]
        public void FirstRunSavesTheServersUserAndSendsAnAcceptedName()
        {
            // With fade-in on and the first-start flag set, the menu first gets a user from the
            // score server; the name popup only appears once that reply has been saved.
            MainMenuScene.Build();
            Until(() => UnityEngine.Object.FindObjectOfType<InputNamePopup>() != null);
            Assert.Equal("1", LocalData.UserData.UserId());
            Assert.Equal("1", Profile().userId);
            Assert.NotNull(PopUpNews.instance);

            UILabel name = GameObject.Find("Input/Label").GetComponent<UILabel>();
            // A blank name is expected to fail the 1 to 15 character rule, so a single space must
            // not count as a character.
            name.text = " ";
            MainMenuScene.Click("btn_ok");
            Assert.Equal("Name must be 1 to 15 characters.", Text("popup_inputName(Clone)/Feedback"));
            name.text = "idiot";
            MainMenuScene.Click("btn_ok");
            Assert.Equal("Please do not use bad words.", Text("popup_inputName(Clone)/Feedback"));
            // Surrounding spaces are expected to be trimmed: the server stores "Maze Runner"
            // without them.
            name.text = " Maze Runner ";
            MainMenuScene.Click("btn_ok");
            // The popup shows this while the request is under way and closes only when the server
            // has answered.
            Assert.Equal("Processing...", Text("popup_inputName(Clone)/Feedback"));
            Until(() => UnityEngine.Object.FindObjectOfType<InputNamePopup>() == null);
            Assert.Equal("Maze Runner", ServerUser("1").displayName);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void MenuButtonsLoadTheirScenesAndOptionsKeepTheirChoices()
        {
            // Fade-in off, so one frame after Build the buttons respond.
            GameData.isFadeIn = false;
            // btnStoryMode appears twice and should load Story the first time and Map the second,
            // so state carried from one build to the next picks the target.
            string[,] loads = { { "btnStoryMode", "Story" }, { "btnStoryMode", "Map" }, { "btnShop", "Shop" },
                                { "btnAchievements", "Achievement" }, { "btnCustomizeMaze", "GameEditor" } };
            for (int i = 0; i < loads.GetLength(0); i++)
            {
                MainMenuScene.Build();
                Frames(1);
                MainMenuScene.Click(loads[i, 0]);
                Frames(1);
                Assert.Equal(loads[i, 1], Application.loadedLevelName);
            }

            MainMenuScene.Build();
            Frames(1);
            MainMenuScene.Click("btnOptions");
            // Each choice takes effect at once; closing the popup must keep them, and reopening
            // must show them.
            MainMenuScene.Click("ButtonChinese");
            MainMenuScene.Click("ButtonSoundOn");
            MainMenuScene.Click("ButtonClose");
            Until(() => UnityEngine.Object.FindObjectOfType<OptionPopup>() == null);
            Assert.Equal(Constant.Language.CN, GameData.GetLanguage());
            Assert.True(MajorAudio.isMute);
            MainMenuScene.Click("btnOptions");
            Assert.NotNull(GameObject.Find("ButtonChinese/Mark"));
            Assert.Null(GameObject.Find("ButtonEnglish/Mark"));
            // Sound is now muted, so the popup offers "sound off" as the current state and hides
            // the "sound on" button.
            Assert.NotNull(GameObject.Find("ButtonSoundOff"));
            Assert.Null(GameObject.Find("ButtonSoundOn"));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void FacebookButtonBindsTheAccountAndShowsTheInviteCode()
        {
            GameData.isFadeIn = false;
            MainMenuHandler menu = MainMenuScene.Build();
            Frames(1);
            MainMenuScene.Click("btnFacebook");
            // The Facebook button is removed once the bind succeeds, and waiting for the loading
            // popup to close as well ensures the reply has been handled.
            Until(() => GameObject.Find("btnFacebook") == null && UnityEngine.Object.FindObjectOfType<LoadingPopup>() == null);
            // The user id 1 appears zero-padded to six digits.
            Assert.Equal("000001", menu.useridlabel.text);
            Assert.Equal("1", LocalData.UserData.UserId());
            Assert.Equal(FB.LocalUserId, Profile().fbId);
            Assert.Equal(FB.LocalUserId, ServerUser("1").fbId);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void FailedFacebookBindKeepsTheStoredUserId()
        {
            GameData.isFadeIn = false;
            MainMenuHandler menu = MainMenuScene.Build();
            Frames(1);
            MainMenuScene.Click("btnFacebook");
            // Waits until the score server has handed out user 1 and only then stops it, so the
            // later bind request fails.
            Until(() => menu.useridlabel.text == "000001");
            scores.Stop();
            Until(() => GameObject.Find("btnFacebook") == null && UnityEngine.Object.FindObjectOfType<LoadingPopup>() == null);
            Assert.Equal("1", LocalData.UserData.UserId());
            // The bind failed, so the stored profile must not take the Facebook id, while the user
            // id saved earlier stays.
            Assert.NotEqual(FB.LocalUserId, Profile().fbId);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void NewsShowsItsTextAndGrantsTheClothItNames()
        {
            web.newsPages["/news_en.php"] = "C0003BG000A rubber suit for every runner!";
            LocalData.UserData.UserId("1");
            MainMenuScene.Build();
            // The page is fetched in the background, so the test waits for a non-empty text and
            // not only for the popup.
            Until(() => PopUpNews.instance != null && PopUpNews.instance.content.text != "");
            // Only the sentence after the leading code is expected on screen.
            Assert.Equal("A rubber suit for every runner!", PopUpNews.instance.content.text);
            // The news grants the cloth as soon as it is shown, before the reward popup appears.
            Assert.True(GameData.isUnlockClothSlot(EQ_CLOTH.EQ_3));

            // Cancelling the news shows a reward popup naming the cloth; tapping it opens the
            // wardrobe scroll view.
            MainMenuScene.Click("ButtonCancel");
            Frames(1);
            EventPopUp reward = UnityEngine.Object.FindObjectOfType<EventPopUp>();
            Assert.Equal("Rubber Suit", reward.tutorialtext.text);
            Assert.Null(GameObject.Find("Scroll View"));
            UICamera.Click(reward.gameObject);
            Frames(1);
            Assert.NotNull(GameObject.Find("Scroll View"));
            MainMenuScene.Click("ButtonCancel");
            Frames(1);
            Assert.Null(UnityEngine.Object.FindObjectOfType<PopUpNews>());
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void NewsOfAHeadAlreadyOwnedClosesWithoutAReward()
        {
            // The head slot is already unlocked, so this news should close without a reward popup.
            GameData.UnlockHeadSlot(EQ_HEAD.CL_7);
            GameData.isFadeIn = false;
            MainMenuScene.Build();
            Frames(1);
            // With the first-start flag set, the news opens here from its menu button instead of
            // by itself.
            MainMenuScene.Click("btnNew");
            Until(() => PopUpNews.instance != null && PopUpNews.instance.content.text != "");
            MainMenuScene.Click("ButtonCancel");
            Frames(1);
            Assert.Null(UnityEngine.Object.FindObjectOfType<EventPopUp>());
            Assert.Null(UnityEngine.Object.FindObjectOfType<PopUpNews>());
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void EscapeAsksToQuitAndNoRestoresThePauseState()
        {
            GameData.isFadeIn = false;
            MainMenuScene.Build();
            // An editor-mode maze on the scene lets the test see that the quit prompt pauses it
            // and that cancelling releases it.
            MazeGenerator maze = new GameObject("Maze").AddComponent<MazeGenerator>();
            maze.mode = MAZEMODE.EDITOR;
            Frames(1);
            Escape();
            Assert.Equal("Quit game?", Text("popup_confirm(Clone)/Label"));
            Assert.True(maze.isPause());
            MainMenuScene.Click("ButtonCancel");
            Until(() => UnityEngine.Object.FindObjectOfType<ConfirmPopup>() == null);
            Assert.False(maze.isPause());
            // Cancel must not ask the engine to quit; only the OK button further down does.
            Assert.False(Engine.QuitRequested);

            Escape();
            MainMenuScene.Click("btn_ok");
            Assert.True(Engine.QuitRequested);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void ClosingTheLoadingPopupWithNoScoreServerShowsOfflineMode()
        {
            // With no score server the first-run request cannot succeed; closing the loading popup
            // by hand falls back to offline mode without storing a user id.
            scores.Stop();
            MainMenuScene.Build();
            Frames(1);
            Assert.Equal("Retrieving data...", Text("popup_loading(Clone)/Label"));
            MainMenuScene.Click("btn_ok");
            Until(() => UnityEngine.Object.FindObjectOfType<PractiscMorePopup>() != null);
            Assert.Equal("Offline mode.", Text("popup_practiseMore(Clone)/Label"));
            Assert.False(LocalData.UserData.HaveUserId());
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void AnUnansweredFirstRunClosesItsLoadingPopupWithoutOfflineMode()
        {
            scores.Stop();
            MainMenuScene.Build();
            // 34 frames of 0.5 s give 17 s of game time with no reply; the menu must then drop the
            // loading popup by itself and show no offline notice or name prompt.
            Frames(34, 0.5f);
            Assert.Null(UnityEngine.Object.FindObjectOfType<LoadingPopup>());
            Assert.Null(UnityEngine.Object.FindObjectOfType<PractiscMorePopup>());
            Assert.Null(UnityEngine.Object.FindObjectOfType<InputNamePopup>());
            Assert.False(LocalData.UserData.HaveUserId());
            Assert.Empty(Engine.Errors);
        }
    }
}
