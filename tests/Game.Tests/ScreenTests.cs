/*
 * Tests the popup screens and the platform hooks by driving them with simulated frames and clicks.
 * The confirm popup's answer callback is checked for each popup. A store purchase stays unpaid
 * until a test marks its product id as paid. Facebook login and the friend-list callbacks are
 * checked, and so are the option popup's sound and language switches. Each test builds its own
 * GameObjects under a fresh root and advances the engine with Frames before it reads any state.
 */
using System.Linq;
using LocalData;
using Plugins.FBConnect;
using Popup;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ScreenTests : GameTest
    {
        public ScreenTests()
        {
            // lasterror is static and outlives a test, so it is cleared here; the purchase test's
            // Assert.NotEmpty then reflects only that test's own failed purchase.
            InAppManager.lasterror = string.Empty;
        }

        [Fact]
        public void ConfirmPopupCallsBackWithTheAnswerOfTheButtonClicked()
        {
            var root = new GameObject("root");
            var answers = new System.Collections.Generic.List<bool>();
            // Both popups write into one list, so the order of its entries shows which popup
            // answered each click. The second lambda, the close callback, does nothing here.
            ConfirmPopup first = ConfirmPopup.Create(root, "Sell?", (d, ok) => answers.Add(ok), d => { });
            ConfirmPopup second = ConfirmPopup.Create(root, "Buy?", (d, ok) => answers.Add(ok), d => { });
            // Three frames let the popups run their start-up before any button is clicked.
            Frames(3);
            // The two popups are answered through differently named buttons, btn_ok and
            // ButtonCancel, which gives the expected sequence true then false.
            UICamera.Click(first.transform.Find("btn_ok").gameObject);
            UICamera.Click(second.transform.Find("ButtonCancel").gameObject);
            Assert.Equal(new[] { true, false }, answers);
            Assert.Equal("Sell?", first.transform.Find("Label").GetComponent<UILabel>().text);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void StorePurchaseAnswersUnpaidUnlessATestMakesItPaid()
        {
            StoreData bought = null;
            bool? paid = null;
            // No frames pass before the asserts, so the callback has already run when Purchase
            // returns. With no paid answer set, pack 3 (id "inapp3") reports false and leaves a
            // billing error.
            StoreData.Purchase(StoreData.GetData(3), (data, ok) => { bought = data; paid = ok; });
            Assert.False(paid);
            Assert.Equal("inapp3", bought.id);
            Assert.NotEmpty(InAppManager.lasterror);

            // After this call, purchases of "inapp3" succeed. The same pack then reports paid,
            // with its coin value of 6500.
            InAppManager.AnswerPaidForTest("inapp3");
            StoreData.Purchase(StoreData.GetData(3), (data, ok) => { bought = data; paid = ok; });
            Assert.True(paid);
            Assert.Equal(6500, bought.coin);
        }

        [Fact]
        public void FacebookLoginThenFriendListReturnsTheFriends()
        {
            new GameObject("facebook").AddComponent<FBInterface>();
            // The last argument sorts the friends. The true ones come back from GetFriendList and
            // the false one from GetInvitableFriendList.
            FB.AddFriend("201", "Ann", true);
            FB.AddFriend("202", "Bob", true);
            FB.AddFriend("203", "Cid", false);
            Assert.False(FBInterface.IsLogin());

            bool? loggedIn = null;
            FBInterface.Login(ok => loggedIn = ok);
            // Login answers later: the callback has not run right after the call, and it has run
            // after three frames.
            Assert.Null(loggedIn);
            Frames(3);
            Assert.True(loggedIn);

            FBFriend[] friends = null;
            // Both requests are made before any frame passes, so they are pending together and are
            // answered within the same three frames.
            FBInterface.GetFriendList(f => friends = f);
            FBInvitableFriend[] invitable = null;
            FBInterface.GetInvitableFriendList(f => invitable = f);
            Frames(3);
            Assert.Equal(new[] { "Ann", "Bob" }, friends.Select(f => f.name));
            Assert.Equal(new[] { "201", "202" }, friends.Select(f => f.id));
            Assert.Equal("Cid", invitable.Single().name);
        }

        [Fact]
        public void OptionPopupSwitchesSoundAndLanguage()
        {
            var root = new GameObject("root");
            bool closed = false;
            // The close callback destroys the popup itself and records the close in the closed
            // flag.
            OptionPopup popup = OptionPopup.Create(root, d => { closed = true; Object.Destroy(d.gameObject); });
            Frames(3);
            GameObject soundOn = popup.transform.Find("ButtonSoundOn").gameObject;
            GameObject soundOff = popup.transform.Find("ButtonSoundOff").gameObject;
            Assert.True(soundOn.activeSelf);
            Assert.True(popup.transform.Find("ButtonEnglish/Mark").gameObject.activeSelf);

            // Clicking sound-on mutes the game: isMute turns true, the listener volume drops to 0
            // and the two buttons swap, so soundOff is shown in place of soundOn.
            UICamera.Click(soundOn);
            Assert.True(MajorAudio.isMute);
            Assert.Equal(0f, AudioListener.volume);
            Assert.True(soundOff.activeSelf && !soundOn.activeSelf);
            UICamera.Click(soundOff);
            Assert.False(MajorAudio.isMute);

            // The language switch applies at once. The key "Confirm upgrade?" yields the Chinese
            // text, and after switching back it yields "Upgrade?", so keys are not the English
            // display text.
            UICamera.Click(popup.transform.Find("ButtonChineseSimplified").gameObject);
            Assert.Equal(Constant.Language.CNS, GameData.GetLanguage());
            Assert.Equal("确定升级？", GameData.GetTranslate("Confirm upgrade?"));
            Assert.True(popup.transform.Find("ButtonChineseSimplified/Mark").gameObject.activeSelf);
            Assert.False(popup.transform.Find("ButtonEnglish/Mark").gameObject.activeSelf);
            UICamera.Click(popup.transform.Find("ButtonEnglish").gameObject);
            Assert.Equal("Upgrade?", GameData.GetTranslate("Confirm upgrade?"));

            UICamera.Click(popup.transform.Find("ButtonClose").gameObject);
            // Four frames let the close play out before the flag is read.
            Frames(4);
            Assert.True(closed);
            Assert.Empty(Engine.Errors);
        }
    }
}
