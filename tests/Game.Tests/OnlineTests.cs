/*
 * Integration tests for sign-up, login, profile, score upload, leaderboards, invites, map mail and
 * Facebook heart requests, all driven through the engine's frame loop. Each test instance starts
 * its own ScoreServer in the constructor and stops it in Dispose. Debug output is redirected into
 * a list so that a button press can be checked by the reply it logs. Callback APIs are turned into
 * plain return values by Wait, which stores the result, and Until, which steps frames until a
 * condition holds or ten seconds pass. Tests that need the login server or a picture host start
 * their own LoginNewsServer and stop it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Connection;
using Constant;
using LocalData;
using NetworkData;
using Plugins.FBConnect;
using Popup;
using ResponseLocal;
using Servers;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>Accounts, scores, map mail and Facebook hearts against the server and Facebook stand-ins.</summary>
    public class OnlineTests : GameTest
    {
        /// <summary>
        /// A fresh server per test, because xUnit builds a new class instance for every test, so
        /// user ids restart and the first signed-in user is "1".
        /// </summary>
        readonly ScoreServer scores = new ScoreServer();
        /// <summary>
        /// Collects every Debug line logged during the test; Press reads the first line that
        /// appears after a click.
        /// </summary>
        readonly List<string> logs = new List<string>();
        /// <summary>
        /// Keeps the Debug output delegate that was in place at construction, so Dispose can put it
        /// back.
        /// </summary>
        readonly Action<string> output = UnityEngine.Debug.Output;

        /// <summary>
        /// Runs once, before the first instance is built, so the environment variable is already
        /// set when any test talks to the login server.
        /// </summary>
        static OnlineTests()
        {
            Environment.SetEnvironmentVariable("LOGIN_SERVER_HOST", "127.0.0.1");
        }

        public OnlineTests()
        {
            // Redirected before the server starts, so anything logged from here on lands in logs;
            // Dispose undoes this after stopping the server.
            UnityEngine.Debug.Output = logs.Add;
            scores.Start();
        }

        public override void Dispose()
        {
            // Stops this test's server before restoring output, so any late log line still goes to
            // this test's list.
            scores.Stop();
            UnityEngine.Debug.Output = output;
            base.Dispose();
        }

        /// <summary>Steps frames, with short real sleeps for HTTP, until done (at most ten seconds).</summary>
        static void Until(Func<bool> done)
        {
            // Each pass advances game time by 0.1 s and sleeps 2 ms of real time, so socket
            // replies can arrive between frames; the assert fails the test once ten wall-clock
            // seconds pass.
            Stopwatch watch = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(10), "no answer in time");
                Engine.Step(0.1f);
                Thread.Sleep(2);
            }
        }

        /// <summary>
        /// Passes the API a callback that stores its argument and sets a flag, then steps frames
        /// until the flag is set. If the API answers before returning, Until exits at once. A null
        /// or default answer is returned as it came.
        /// </summary>
        static T Wait<T>(Action<Action<T>> call)
        {
            bool done = false;
            T result = default(T);
            // The result is written before done is set, so it is already in place when Until sees
            // the flag.
            call(r => { result = r; done = true; });
            Until(() => done);
            return result;
        }

        static int FreePort()
        {
            // Binding to port 0 makes the OS pick an unused port; the listener is stopped right
            // away, so the port is free when it is returned but is not reserved.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        string Press(string button)
        {
            // Counting the lines before the click means older output is ignored; the reply must be
            // the first line logged after the click, or a different line is returned.
            int seen = logs.Count;
            GUI.Click(button);
            Until(() => logs.Count > seen);
            return logs[seen];
        }

        static LocalData.UserData SignIn()
        {
            // Against a fresh ScoreServer, the first sign-in in a test yields user id "1", which
            // later asserts rely on.
            return Wait<LocalData.UserData>(cb => LocalData.UserData.GetUserInfo(cb));
        }

        static string[] Texts(Component root, string under)
        {
            // Find returns null for a missing path, so a bad path fails with a
            // NullReferenceException. Labels are read in child order, one per direct child, each
            // from the first UILabel inside it.
            Transform t = root.transform.Find(under);
            return Enumerable.Range(0, t.childCount).Select(i => t.GetChild(i).GetComponentInChildren<UILabel>().text).ToArray();
        }

        [Fact]
        public void AccountButtonsCreateLogInAndSelectAServer()
        {
            // Only this test needs the login server, so it starts it here; the finally block stops
            // it even when an assert throws.
            var server = new LoginNewsServer(LoginNewsServer.LOGIN_PORT);
            server.Start();
            try
            {
                // The demo scene draws the account buttons; Press clicks them by label through
                // GUI.Click.
                var demo = new GameObject("demo");
                demo.AddComponent<Camera>();
                demo.AddComponent<ClientDemoScene>();

                // The order matters: the user is reported missing before Create user and present
                // after it, and login must succeed before Select Server can send the stored id and
                // token.
                Assert.Contains("\"exist\":false", Press("Check user exist"));
                Assert.Contains("\"name\":\"Server 2\"", Press("Get Server List"));
                Assert.Contains("\"success\":true", Press("Create user"));
                Assert.Contains("\"exist\":true", Press("Check user exist"));
                string login = Press("Login user");
                Assert.Contains("\"user_id\":1", login);
                // A login without a token would carry an empty accessToken, and the following
                // Select Server step depends on that token.
                Assert.DoesNotContain("\"accessToken\":\"\"", login);
                // The server checks the kept user id and token before it names the server's address.
                Assert.Contains("\"ip\":\"127.0.0.1\"", Press("Select Server"));

                // A wrong password still reaches the server and comes back as a failure with the
                // no-user-or-wrong-password error code.
                LoginResponseData wrong = Wait<LoginResponseData>(cb => RAMClient.instance.Login("demo_user", "wrong password", r => cb(r)));
                Assert.False(wrong.success);
                Assert.Equal(Error.ERROR_NO_USER_WRONG_PASSWORD.code, wrong.error.code);

                // Too short: refused at once, before any frame or request.
                CreateUserResponseData shortName = null;
                LoginResponseData shortPassword = null;
                RAMClient.instance.CreateUser("demo", "PASSWORD_PLACEHOLDER", r => shortName = r);
                RAMClient.instance.Login("demo_user", "12345", r => shortPassword = r);
                // The short password is reported with the username-length error code too, and both
                // callbacks have run already, with no Until before these reads.
                Assert.Equal(Error.ERROR_USERNAME_LENGTH.code, shortName.error.code);
                Assert.Equal(Error.ERROR_USERNAME_LENGTH.code, shortPassword.error.code);
                // Engine.Errors gathers errors raised during the test, so an empty list shows that
                // none of these steps logged a failure.
                Assert.Empty(Engine.Errors);
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void ProfileGetsAnIdADisplayNameAndAFacebookBinding()
        {
            LocalData.UserData me = SignIn();
            // The static UserId accessor gives the same id as the returned profile once sign-in
            // has finished.
            Assert.Equal("1", me.userId);
            Assert.Equal("1", LocalData.UserData.UserId());

            bool renamed = false, reached = false;
            // The wait is on the online flag, not on ok, so a rejected rename still ends the wait
            // and the next assert reports it.
            LocalData.UserData.UpdateDisplayName("Runner", (ok, online) => { renamed = ok; reached = online; });
            Until(() => reached);
            Assert.True(renamed);

            // Before binding, no user owns the id, so the check answers false.
            Assert.False(Wait<bool>(cb => LocalData.UserData.CheckFbBounded(" fb-1 ", cb)));
            bool bound = false;
            string owner = null;
            // The callback gives success and the id of the user the Facebook id is now bound to;
            // waiting on a non-null owner ends once the server has answered.
            LocalData.UserData.BoundFb("fb-1", (ok, id) => { bound = ok; owner = id; });
            Until(() => owner != null);
            Assert.True(bound);
            Assert.Equal("1", owner);
            Assert.True(Wait<bool>(cb => LocalData.UserData.CheckFbBounded("fb-1", cb)));
            // A second sign-in reads the profile from the server again, so the name here is the
            // one stored by UpdateDisplayName.
            Assert.Equal("Runner", SignIn().displayName);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void WinUploadsTheRunAndItsBestTimeReadsBack()
        {
            // Signs in first, so the profile handed to GetData has a user id to upload with.
            SignIn();
            // As the win screen does: the profile's id, the current zone and stage counted from 1.
            GameData.UpdateCurrentlv(0, 2);
            bool uploaded = false;
            // UpdateCurrentlv(0, 2) gives currentZone 0 and currentlv 2; adding one to each
            // uploads zone 1, stage 3, which is why GetScore(1, 3) finds the run.
            UserData.GetData(user => new UploadScoreData
            {
                userId = user.userId, zoneId = GameData.currentZone + 1, stageId = GameData.currentlv + 1, timeUsed = 42.5
            }.UploadScore(ok => uploaded = ok));
            Until(() => uploaded);

            ScoreData best = Wait<ScoreData>(cb => ScoreData.GetScore(1, 3, cb));
            Assert.Equal("1", best.userId);
            Assert.Equal(42.5f, best.bestTime);
            // Stage 4 has no upload, so the score comes back null rather than empty.
            Assert.Null(Wait<ScoreData>(cb => ScoreData.GetScore(1, 4, cb)));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void LeaderboardPopupShowsWeekMonthAndAllTimeRows()
        {
            SignIn();
            // The first player, id "1", is named "Runner" and posts 42.5 s on zone 2 stage 3
            // through the client calls.
            Wait<bool>(cb => LocalData.UserData.UpdateDisplayName("Runner", (ok, online) => cb(ok)));
            Wait<bool>(cb => new UploadScoreData { userId = "1", zoneId = 2, stageId = 3, timeUsed = 42.5 }.UploadScore(cb));
            // Calls made straight to the server add a second player, "2", named "Rival", with a
            // faster 30.25 s on the same stage.
            scores.Handle(new UserInfoRequest());
            scores.Handle(new UpdateDisplayNameRequest("2", "Rival"));
            scores.Handle(new UploadScoreRequest(new UploadScoreData { userId = "2", zoneId = 2, stageId = 3, timeUsed = 30.25 }));

            var root = new GameObject("root");
            LearderboardPopup popup = LearderboardPopup.Create(root, 2, 3, d => Object.Destroy(d.gameObject));
            Func<string> best = () => popup.transform.Find("Best").GetComponent<UILabel>().text;
            // Rows show "---" until data arrives, so the wait needs both the player's own best,
            // formatted with two decimals, and a filled first row.
            Until(() => best() == "42.50s" && Texts(popup, "Rows")[0] != "---");
            // Rows are ordered fastest first: 30.25 s, then 42.50 s, and a third row with no entry
            // stays "---".
            Assert.Equal(new[] { "30.25s", "42.50s", "---" }, Texts(popup, "Rows").Take(3));
            Assert.Equal("Rival", popup.transform.Find("Rows/Row1/Name").GetComponent<UILabel>().text);
            Assert.Equal("STAGE 28", popup.transform.Find("Stage").GetComponent<UILabel>().text);
            Assert.True(popup.transform.Find("Button1/On").gameObject.activeSelf);

            foreach (string tab in new[] { "Button2", "Button3" })
            {
                // A tab click clears the rows to "---" at once and then refills them from a new
                // request; the On marker moves from Button1 to the clicked tab.
                UICamera.Click(popup.transform.Find(tab).gameObject);
                Assert.Equal("---", Texts(popup, "Rows")[0]);
                Until(() => Texts(popup, "Rows")[0] == "30.25s");
                Assert.True(popup.transform.Find(tab + "/On").gameObject.activeSelf);
                Assert.False(popup.transform.Find("Button1/On").gameObject.activeSelf);
            }
            UICamera.Click(popup.transform.Find("ButtonClose").gameObject);
            // Closing runs a short tween before the dismiss callback destroys the popup; Unity's
            // overloaded == reports a destroyed object as null.
            Frames(4);
            Assert.True(popup == null);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void FriendsInvitesAndRecordBreaksComeFromTheScoreServer()
        {
            LocalData.UserData me = SignIn();
            // This friend exists only on the server: it is bound to fb-2 and has times on zone 1
            // stages 2 and 7.
            LocalData.UserData friend = ((UserInfoResponse)scores.Handle(new UserInfoRequest())).userData;
            scores.Handle(new BoundFbRequest(friend.userId, "fb-2"));
            scores.Handle(new UploadScoreRequest(new UploadScoreData { userId = friend.userId, zoneId = 1, stageId = 2, timeUsed = 20 }));
            scores.Handle(new UploadScoreRequest(new UploadScoreData { userId = friend.userId, zoneId = 1, stageId = 7, timeUsed = 50 }));
            // My 25 s on stage 2 is slower than the friend's 20 s there.
            Wait<bool>(cb => new UploadScoreData { userId = me.userId, zoneId = 1, stageId = 2, timeUsed = 25 }.UploadScore(cb));

            // fb-9 is bound to no user, so only fb-2 comes back, with the friend's best time of 20
            // s.
            FriendScoreData[] friendScores = Wait<FriendScoreData[]>(cb => FriendScoreData.GetFriedScores(1, 2, new[] { "fb-2", "fb-9" }, cb));
            Assert.Equal("fb-2", friendScores.Single().fbId);
            Assert.Equal(20f, friendScores[0].bestTime);
            // The friend's top stage in zone 1 is 7, the higher of the two stages played.
            Assert.Equal(7, Wait<FriendTopStageData[]>(cb => FriendTopStageData.GetFriendTopStage(1, new[] { "fb-2" }, cb)).Single().stageId);

            // The friend enters my code; I enter the friend's code once only.
            scores.Handle(new InvitePlayerRequest(me.inviteCode, friend.userId));
            // The code padded with spaces is still accepted; the same code a second time is
            // refused.
            Assert.True(Wait<bool>(cb => InviteData.InvitePlayer(" " + friend.inviteCode + " ", cb)));
            Assert.False(Wait<bool>(cb => InviteData.InvitePlayer(friend.inviteCode, cb)));
            Assert.True(Wait<bool>(cb => LocalData.UserData.AleadyInvited(cb)));
            // One other player has entered my code, so one new invite is counted.
            Assert.Equal(1, Wait<int>(cb => LocalData.UserData.NumOfNewInvite(cb)));
            // addedInvite reports invites not seen before, so the second read gives 0 while
            // totalInvited stays 1.
            InviteData invited = Wait<InviteData>(cb => InviteData.GetInvited(cb));
            Assert.Equal(1, invited.totalInvited);
            Assert.Equal(1, invited.addedInvite);
            Assert.Equal(0, Wait<InviteData>(cb => InviteData.GetInvited(cb)).addedInvite);

            // My 25 s beat no world best (the friend's 20 s stands) but set my own first time.
            Assert.Equal(1, Wait<int>(cb => BreakRecordData.GetNumber(cb)));
            // Reading the record breaks uses them up, so a second read returns an empty array.
            BreakRecordData broken = Wait<BreakRecordData[]>(cb => BreakRecordData.GetData(cb)).Single();
            Assert.Equal(BreakRecordData.Type.NONE, broken.type);
            Assert.Equal(2, broken.stage);
            Assert.Empty(Wait<BreakRecordData[]>(cb => BreakRecordData.GetData(cb)));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void RequestWithNoAnswerCallsBackNullAfterTheTimeout()
        {
            // With the server stopped, requests get no answer and only the client's timeout can
            // end them.
            scores.Stop();
            bool called = false;
            ScoreData score = new ScoreData();
            LearderboardData[] rows = null;
            ScoreData.GetScore(1, 1, s => { called = true; score = s; });
            LearderboardData.GetWeek(1, 1, d => rows = d);
            // The callback has not run after 140 frames but has run after 160, so the timeout
            // falls between the two at the default frame step.
            Frames(140);
            Assert.False(called);
            Frames(20);
            Assert.True(called);
            Assert.Null(score);
            // The leaderboard call reports the timeout as an empty array, while GetScore passes
            // null.
            Assert.Empty(rows);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void InvitesWithNoAnswerCallBackFailureAndNoCounts()
        {
            scores.Stop();
            // With no server, an invite fails and the invite query answers with zero counts
            // instead of null.
            Assert.False(Wait<bool>(cb => InviteData.InvitePlayer("000002", cb)));
            InviteData invited = Wait<InviteData>(cb => InviteData.GetInvited(cb));
            Assert.Equal(0, invited.totalInvited);
            Assert.Equal(0, invited.addedInvite);
            Assert.Empty(Engine.Errors);
        }

        static string Mail(MapMailPopup popup, int i)
        {
            // Each mail row has a child named Label; rows are read by their index in the grid.
            return popup.transform.Find("ScrollView/Grid").GetChild(i).Find("Label").GetComponent<UILabel>().text;
        }

        [Fact]
        public void MapMailMergesRecordBreaksAndInviteRewardsAndKeepsTheLastFifty()
        {
            LocalData.UserData me = SignIn();
            // On a fresh server, this 40 s on zone 1 stage 1 is the first time posted there, which
            // produces the world-record mail.
            Wait<bool>(cb => new UploadScoreData { userId = me.userId, zoneId = 1, stageId = 1, timeUsed = 40 }.UploadScore(cb));
            for (int i = 0; i < 5; i++)
            {
                LocalData.UserData other = ((UserInfoResponse)scores.Handle(new UserInfoRequest())).userData;
                // Each new player enters my code, so five invite rewards are waiting when the mail
                // opens.
                scores.Handle(new InvitePlayerRequest(me.inviteCode, other.userId));
            }
            var old = Enumerable.Range(0, 48).Select(i => new MapMailPopup.Element { type = MapMailPopup.Element.Type.SELF_RECORD }).ToList();
            // Stores 48 earlier mails under the key the popup loads from, so its merge and trim to
            // fifty can be checked.
            PlayerPrefs.SetString("map map save", Plugins.Json.JsonInterface.ObjectToJson(old, false));

            var root = new GameObject("root");
            MapMailPopup popup = MapMailPopup.Create(root, d => Object.Destroy(d.gameObject));
            Transform grid = popup.transform.Find("ScrollView/Grid");
            // Waits for the first row, then lets one more frame pass so the whole grid is built
            // before it is counted.
            Until(() => grid.childCount > 0);
            Frames(1);

            // Newest first: invite counts 5 down to 1, then the world record, then the 48 kept (two dropped).
            Assert.Equal(50, grid.childCount);
            Assert.Equal("Friend invite reward!\nYou can carry one more heart.", Mail(popup, 0));
            Assert.Equal("Friend invite reward!\nYou received 50 coins.", Mail(popup, 1));
            Assert.Equal("Friend invite reward!\nYou can carry one more heart.", Mail(popup, 4));
            Assert.Equal("You set a ALL TIME world record!", Mail(popup, 5));
            Assert.Equal("You set a new record!", Mail(popup, 6));
            // Only the newly arrived record is marked New; mails loaded from storage are not.
            Assert.True(grid.GetChild(5).Find("New").gameObject.activeSelf);
            Assert.False(grid.GetChild(6).Find("New").gameObject.activeSelf);
            // HEART_MAX and the coin total are checked here, and HEART_MAX again after reopening,
            // where it must not have grown, showing each reward is granted once.
            Assert.Equal(12, Heart.HEART_MAX);
            Assert.Equal(50u, Wait<UserData>(cb => UserData.GetData(u => cb(u))).coin);

            // Opened again: the same fifty, all read, and no reward twice.
            UICamera.Click(popup.transform.Find("ButtonClose").gameObject);
            Frames(4);
            popup = MapMailPopup.Create(root, d => Object.Destroy(d.gameObject));
            grid = popup.transform.Find("ScrollView/Grid");
            Until(() => grid.childCount > 0);
            Frames(1);
            Assert.Equal(50, grid.childCount);
            Assert.False(grid.GetChild(0).Find("New").gameObject.activeSelf);
            Assert.Equal(12, Heart.HEART_MAX);

            // Its Facebook button asks for a login first, then opens the hearts mail.
            new GameObject("facebook").AddComponent<FBInterface>();
            UICamera.Click(popup.transform.Find("ButtonSelectAll").gameObject);
            Assert.Equal("Connect to Facebook to use this.", popup.GetComponentInChildren<PractiscMorePopup>().GetComponentInChildren<UILabel>().text);
            Assert.True(Wait<bool>(cb => FBInterface.Login(ok => cb(ok))));
            UICamera.Click(popup.transform.Find("ButtonSelectAll").gameObject);
            Assert.NotNull(popup.GetComponentInChildren<FbRequestPopup>());
            Assert.Empty(Engine.Errors);
        }

        static HeartHandleButton[] Rows(FbRequestPopup popup)
        {
            // Returns every HeartHandleButton under the grid, in hierarchy order, so row order can
            // be compared.
            return popup.transform.Find("ScrollView/Grid").GetComponentsInChildren<HeartHandleButton>();
        }

        static void LogInToFacebook()
        {
            // Adds the FBInterface component, then logs in and waits for a successful answer.
            new GameObject("facebook").AddComponent<FBInterface>();
            Assert.True(Wait<bool>(cb => FBInterface.Login(ok => cb(ok))));
        }

        [Fact]
        public void LoginMadeWhileFacebookInitIsPendingWaitsForIt()
        {
            new GameObject("facebook").AddComponent<FBInterface>();
            // Login is called right after Init without waiting; its callback only runs once init
            // has finished.
            FBInterface.Init();
            bool? result = null;
            FBInterface.Login(ok => result = ok);
            // The SDK is not logged in until its init has completed.
            Assert.False(FB.IsLoggedIn);
            Until(() => result != null);
            Assert.True(result.Value);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void RequestsThatAreNeitherGiftNorAskGetNoRow()
        {
            // These requests are added before login, so they are already waiting when the popup
            // lists them.
            FB.AddIncomingRequest("f2", "Bob", FBHeartHandle.KEY_GIFT);
            FB.AddIncomingRequest("f3", "Cid", null);
            FB.AddIncomingRequest("f4", "Dan", "invite");
            LogInToFacebook();

            FbRequestPopup popup = FbRequestPopup.Create(new GameObject("root"), FbRequestPopup.PopupType.Message, d => Object.Destroy(d.gameObject));
            Frames(5);
            // Only the gift request gets a row; requests with null or "invite" data are dropped.
            Assert.Equal(new[] { "f2" }, Rows(popup).Select(b => b.fbId));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void AskModeSendsAHeartRequestToTheChosenFriends()
        {
            FB.AddFriend("f1", "Ann", true);
            FB.AddFriend("f2", "Bob", true);
            // Only friends added with true appear in Ask mode, so f3 has no row.
            FB.AddFriend("f3", "Cid", false);
            LogInToFacebook();

            var root = new GameObject("root");
            FbRequestPopup popup = FbRequestPopup.Create(root, FbRequestPopup.PopupType.Ask, d => Object.Destroy(d.gameObject));
            Assert.Equal("No more hearts! Ask your friends for help!", popup.transform.Find("Label").GetComponent<UILabel>().text);
            Frames(5);
            HeartHandleButton[] rows = Rows(popup);
            Assert.Equal(new[] { "f1", "f2" }, rows.Select(b => b.fbId));
            GameObject accept = popup.transform.Find("ButtonAccept").gameObject;
            // Accept stays hidden until a row is selected; selecting a single row leaves the
            // select-all tick off.
            Assert.False(accept.activeSelf);

            UICamera.Click(rows[1].gameObject);
            Assert.True(accept.activeSelf);
            Assert.False(popup.transform.Find("ButtonSelectAll/Tick").gameObject.activeSelf);
            // Accept sends one request to the selected friends only, with the request key and the
            // ask text, then closes the popup.
            UICamera.Click(accept);
            FB.SentRequest sent = FB.SentRequests.Single();
            Assert.Equal(new[] { "f2" }, sent.to);
            Assert.Equal(FBHeartHandle.KEY_REQUEST, sent.data);
            Assert.Equal("Please send me a heart!", sent.message);
            Frames(4);
            Assert.True(popup == null);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void MessageModeAnswersRequestsAndClaimsGiftsUpToTheFreeRoom()
        {
            DateTime now = DateTime.UtcNow;
            // Two asks from the same friend: the older one is dropped from the rows and removed
            // from Facebook, and only the newer one keeps a row.
            string stale = FB.AddIncomingRequest("f1", "Ann", FBHeartHandle.KEY_REQUEST, now.AddHours(-2));
            string ask = FB.AddIncomingRequest("f1", "Ann", FBHeartHandle.KEY_REQUEST, now.AddHours(-1));
            FB.AddIncomingRequest("f2", "Bob", FBHeartHandle.KEY_GIFT);
            FB.AddIncomingRequest("f3", "Cid", FBHeartHandle.KEY_GIFT);
            LogInToFacebook();
            // Using one heart leaves exactly one free slot, so only one of the two gifts can be
            // claimed.
            GameData.UseHeart();
            int hearts, wait;
            GameData.GetHeart(out hearts, out wait);
            Assert.Equal(Heart.HEART_MAX - 1, hearts);

            var root = new GameObject("root");
            FbRequestPopup popup = FbRequestPopup.Create(root, FbRequestPopup.PopupType.Message, d => Object.Destroy(d.gameObject));
            Frames(5);
            HeartHandleButton[] rows = Rows(popup);
            // The ask comes first, followed by the two gift rows, which have no request id to
            // compare and so map to null.
            Assert.Equal(new[] { ask, null, null }, rows.Select(b => b.heartHandle.type == FBHeartHandle.Type.REQUEST ? b.heartHandle.requestId : null));
            FBAppRequest[] left = Wait<FBAppRequest[]>(cb => FBInterface.GetAppRequests(r => cb(r)));
            Assert.DoesNotContain(left, q => q.id == stale);

            UICamera.Click(popup.transform.Find("ButtonSelectAll").gameObject);
            Assert.True(rows.All(b => b.selected));
            // Accepting answers Ann's ask by sending her a gift and claims one gift into the free
            // slot.
            UICamera.Click(popup.transform.Find("ButtonAccept").gameObject);
            // One gift fits; the player is told hearts are full before Facebook answers.
            Assert.Equal("All hearts are full. Cannot refill more.", Object.FindObjectOfType<PractiscMorePopup>().GetComponentInChildren<UILabel>().text);
            Frames(1);

            // The one sent request is the gift back to f1; claiming gifts sends nothing.
            FB.SentRequest gift = FB.SentRequests.Single();
            Assert.Equal(new[] { "f1" }, gift.to);
            Assert.Equal(FBHeartHandle.KEY_GIFT, gift.data);
            GameData.GetHeart(out hearts, out wait);
            Assert.Equal(Heart.HEART_MAX, hearts);
            // The other gift stays on Facebook for later.
            left = Wait<FBAppRequest[]>(cb => FBInterface.GetAppRequests(r => cb(r)));
            // The unclaimed gift stays on Facebook, so only it is left.
            Assert.Equal(FBHeartHandle.KEY_GIFT, left.Single().data);
            Frames(4);
            Assert.True(popup == null);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void MessageModeClaimsEveryGiftThatFits()
        {
            FB.AddIncomingRequest("f2", "Bob", FBHeartHandle.KEY_GIFT);
            FB.AddIncomingRequest("f3", "Cid", FBHeartHandle.KEY_GIFT);
            LogInToFacebook();
            // Two hearts used make room for both gifts, so no hearts-full message appears and no
            // request is left.
            GameData.UseHeart();
            GameData.UseHeart();

            FbRequestPopup popup = FbRequestPopup.Create(new GameObject("root"), FbRequestPopup.PopupType.Message, d => Object.Destroy(d.gameObject));
            Frames(5);
            UICamera.Click(popup.transform.Find("ButtonSelectAll").gameObject);
            UICamera.Click(popup.transform.Find("ButtonAccept").gameObject);
            Assert.Null(Object.FindObjectOfType<PractiscMorePopup>());
            Frames(1);

            int hearts, wait;
            GameData.GetHeart(out hearts, out wait);
            Assert.Equal(Heart.HEART_MAX, hearts);
            Assert.Empty(Wait<FBAppRequest[]>(cb => FBInterface.GetAppRequests(r => cb(r))));
            Frames(4);
            Assert.True(popup == null);
        }

        [Fact]
        public void HeartHandleButtonShowsTheFriendsPictureAndToggles()
        {
            // The picture host runs on a free port so it cannot clash with the login server's
            // fixed port.
            int port = FreePort();
            var pictures = new LoginNewsServer(port);
            pictures.newsPages["/ann.png"] = "picture bytes";
            pictures.Start();
            try
            {
                GameObject row = NGUITools.AddChild(new GameObject("grid"), Resources.Load<GameObject>("UI/Popup/popup_facebookrequest_ask"));
                HeartHandleButton button = row.GetComponent<HeartHandleButton>();
                var picks = new List<bool>();
                button.AddSelectedCallback(picks.Add);
                // Setting the URL starts loading the picture; the wait ends once the Icon texture
                // has been filled.
                button.inviteURL = "http://127.0.0.1:" + port + "/ann.png";
                button.fbId = "f1";
                UITexture icon = row.transform.Find("Icon").GetComponent<UITexture>();
                Until(() => icon.mainTexture != null);
                // After loading, the icon is 90 wide and sits at depth -1.
                Assert.Equal(90, icon.width);
                Assert.Equal(-1, icon.depth);

                // Each click flips the selection and reports the new state, so three clicks give
                // true, false, true and leave the Tick shown.
                UICamera.Click(row);
                UICamera.Click(row);
                UICamera.Click(row);
                Assert.Equal(new[] { true, false, true }, picks);
                Assert.True(row.transform.Find("Tick").gameObject.activeSelf);
                Assert.Empty(Engine.Errors);
            }
            finally
            {
                pictures.Stop();
            }
        }
    }
}
