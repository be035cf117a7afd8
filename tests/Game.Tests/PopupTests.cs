/*
 * Tests of the popups: confirm, message and loading dialogs, the no-life refill popups that take
 * coins, an in-app purchase or Facebook, and the lucky wheel. Each test clears the last in-app
 * error in the constructor and uses up one heart in Dispose. Helpers click or read children by
 * transform path and read hearts and user data through the game's own calls. The wheel helper
 * seeds Unity's random generator before a spin and works out the winning slot from the wheel's
 * final angle, so fixed seeds give fixed prizes.
 */
using System;
using System.Linq;
using LuckyWheel;
using Popup;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PopupTests : GameTest
    {
        public PopupTests()
        {
            // Cleared for each test so the purchase test reads only an error it caused.
            InAppManager.lasterror = string.Empty;
        }

        public override void Dispose()
        {
            // Leaves GameData's heart cache stale, so the next test reads its own PlayerPrefs.
            GameData.UseHeart();
            base.Dispose();
        }

        static void Click(Component popup, string path)
        {
            // Find returns null for a missing path, so a wrong path fails here with a
            // NullReferenceException.
            UICamera.Click(popup.transform.Find(path).gameObject);
        }

        static void EmptyHearts()
        {
            // Starts from a full set of hearts and uses HEART_MAX of them; with HEART_MAX at 12
            // that is twelve calls, leaving 0.
            for (int i = Constant.Heart.HEART_MAX; i > 0; i--) GameData.UseHeart();
        }

        static int Hearts()
        {
            int heart, second;
            // Only the heart count is returned; the seconds to the next heart are dropped.
            GameData.GetHeart(out heart, out second);
            return heart;
        }

        static UserData User()
        {
            UserData result = null;
            // The result is read as soon as GetData returns, so this relies on the callback
            // running before then; otherwise it returns null.
            UserData.GetData(u => result = u);
            return result;
        }

        static string Text(Component popup, string path)
        {
            return popup.transform.Find(path).GetComponent<UILabel>().text;
        }

        [Fact]
        public void ConfirmPopupClosesThroughItsTween()
        {
            var root = new GameObject("root");
            int dismissed = 0;
            // The OK handler dismisses the popup; the later Cancel click must not dismiss it
            // again, so the count stays 1.
            ConfirmPopup popup = ConfirmPopup.Create(root, "Sure?", (d, ok) => d.Dismiss(),
                d => { dismissed++; UnityEngine.Object.Destroy(d.gameObject); });
            // Three frames let the opening tween finish, so the scale has reached one.
            Frames(3);
            Assert.Equal(Vector3.one, popup.transform.localScale);

            Click(popup, "btn_ok");
            Click(popup, "ButtonCancel");
            Frames(4);
            Assert.Equal(1, dismissed);
            Assert.True(popup == null);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void PractiseMorePopupShowsItsTextAndClosesOnOk()
        {
            var root = new GameObject("root");
            bool closed = false;
            PractiscMorePopup popup = PractiscMorePopup.Create(root, "Well done", d => { closed = true; UnityEngine.Object.Destroy(d.gameObject); });
            Frames(3);
            Assert.Equal("Well done", Text(popup, "Label"));
            Click(popup, "btn_ok");
            Frames(4);
            Assert.True(closed);
            Assert.True(popup == null);
        }

        [Fact]
        public void LoadingPopupIsCancelledByItsButtonOrOnlyClosedByCode()
        {
            var root = new GameObject("root");
            int closed = 0;
            // This overload adds a btn_ok button that cancels; the overload given false has no
            // button and closes only through Close.
            LoadingPopup cancellable = LoadingPopup.Create(root, "Loading...", d => { closed++; UnityEngine.Object.Destroy(d.gameObject); });
            Frames(3);
            Click(cancellable, "btn_ok");
            Frames(4);
            Assert.Equal(1, closed);
            Assert.True(cancellable == null);

            LoadingPopup fixedPopup = LoadingPopup.Create(root, "Loading...", false, d => { closed++; UnityEngine.Object.Destroy(d.gameObject); });
            Frames(3);
            Assert.Null(fixedPopup.transform.Find("btn_ok"));
            fixedPopup.Close();
            Frames(4);
            Assert.Equal(2, closed);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void NoLifePopupCountsDownToTheNextHeart()
        {
            EmptyHearts();
            var root = new GameObject("root");
            bool closed = false;
            NoLifePopup popup = NoLifePopup.Create(root, d => { closed = true; UnityEngine.Object.Destroy(d.gameObject); });
            Frames(3);
            Assert.Equal(0, Hearts());
            // With no hearts left, the timer shows minutes and seconds between 04:00 and 05:59.
            Assert.Matches("^0[45]:[0-5][0-9]$", Text(popup, "Time"));
            Assert.Equal("5000 coins to refill all hearts", Text(popup, "ButtonCoin/Label"));
            Assert.Equal("Pay US $0.99 to refill all hearts.", Text(popup, "ButtonShop/Label"));

            Click(popup, "ButtonCancel");
            Frames(4);
            Assert.True(closed);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void NoLifeExtPopupRefillsAllHeartsForCoins()
        {
            EmptyHearts();
            // 6000 coins minus the 5000 refill price leaves 1000; UserData.Clear forces a reload,
            // showing the new balance was stored.
            User().coin = 6000;
            var root = new GameObject("root");
            NoLifeExtPopup popup = NoLifeExtPopup.Create(root, d => UnityEngine.Object.Destroy(d.gameObject));
            Frames(3);
            Click(popup, "ButtonCoin");
            ConfirmPopup confirm = popup.GetComponentInChildren<ConfirmPopup>();
            Assert.Equal("Refill all hearts?", Text(confirm, "Label"));
            Click(confirm, "btn_ok");
            Frames(4);

            Assert.Equal(Constant.Heart.HEART_MAX, Hearts());
            UserData.Clear();
            Assert.Equal(1000u, User().coin);
            Assert.True(confirm == null);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void NoLifeExtPopupRefusesARefillWhenFullOrShortOfCoins()
        {
            var root = new GameObject("root");
            NoLifeExtPopup popup = NoLifeExtPopup.Create(root, d => UnityEngine.Object.Destroy(d.gameObject));
            Frames(3);
            // With full hearts, the coin button shows a message and opens no confirm dialog.
            Click(popup, "ButtonCoin");
            PractiscMorePopup message = popup.GetComponentInChildren<PractiscMorePopup>();
            Assert.Equal("Your hearts are full.", Text(message, "Label"));
            Click(message, "btn_ok");
            Frames(4);

            GameData.UseHeart();
            // One free slot, but 4999 coins is one short of the 5000 price, so no refill is
            // offered and the balance is unchanged.
            User().coin = 4999;
            Click(popup, "ButtonCoin");
            message = popup.GetComponentInChildren<PractiscMorePopup>();
            Assert.Equal("You don't have enough coins.", Text(message, "Label"));
            Assert.Null(popup.GetComponentInChildren<ConfirmPopup>());
            Assert.Equal(4999u, User().coin);
        }

        [Fact]
        public void NoLifeExtPopupHeartsPackAnswersUnpaidUnlessATestPaysIt()
        {
            EmptyHearts();
            var root = new GameObject("root");
            NoLifeExtPopup popup = NoLifeExtPopup.Create(root, d => UnityEngine.Object.Destroy(d.gameObject));
            Frames(3);
            // With no paid answer set, the purchase fails: the loading popup is gone, the error
            // text is shown, and hearts stay at 0.
            Click(popup, "ButtonShop");
            Frames(4);
            Assert.Null(popup.GetComponentInChildren<LoadingPopup>());
            PractiscMorePopup message = popup.GetComponentInChildren<PractiscMorePopup>();
            Assert.Equal(InAppManager.lasterror, Text(message, "Label"));
            Assert.NotEmpty(InAppManager.lasterror);
            Assert.Equal(0, Hearts());
            Click(message, "btn_ok");
            Frames(4);

            // After a paid answer is set for the hearts pack, the same button refills every heart.
            InAppManager.AnswerPaidForTest("inapp10");
            Click(popup, "ButtonShop");
            Frames(4);
            Assert.Equal("Purchase done!", Text(popup.GetComponentInChildren<PractiscMorePopup>(), "Label"));
            Assert.Equal(Constant.Heart.HEART_MAX, Hearts());
            Assert.Empty(Engine.Errors);
        }

        [Theory]
        [InlineData(false, "No more hearts! Ask your friends for help!")]
        [InlineData(true, "Message")]
        public void NoLifeExtPopupAsksFriendsOnFacebookOrShowsTheirGifts(bool gift, string title)
        {
            // Without a gift the Facebook button opens Ask mode; with one waiting it opens Message
            // mode, so only the title differs between the two cases.
            new GameObject("facebook").AddComponent<Plugins.FBConnect.FBInterface>();
            FB.AddFriend("200", "Ann", true);
            if (gift) FB.AddIncomingRequest("200", "Ann", Plugins.FBConnect.FBHeartHandle.KEY_GIFT);
            var root = new GameObject("root");
            NoLifeExtPopup popup = NoLifeExtPopup.Create(root, d => UnityEngine.Object.Destroy(d.gameObject));
            Frames(3);
            Click(popup, "ButtonFacebook");
            Frames(4);

            Assert.True(FB.IsLoggedIn);
            Assert.Null(popup.GetComponentInChildren<LoadingPopup>());
            Assert.Equal(title, Text(popup.GetComponentInChildren<FbRequestPopup>(), "Label"));
            Assert.Empty(Engine.Errors);
        }

        static WheelMain Spin(int seed, out WheelElement won)
        {
            var root = new GameObject("panel_popup");
            WheelMain wheel = WheelMain.Create(root, w => UnityEngine.Object.Destroy(w.gameObject));
            Frames(1);
            // Seeded after the wheel is built and before the spin, so the spin's random draws
            // repeat for a given seed.
            UnityEngine.Random.seed = seed;
            Click(wheel, "ButtonSpin");
            // Nine frames of 0.5 s each give the spin time to stop before the angle is read.
            Frames(9, 0.5f);
            // The wheel turns clockwise by whole turns plus the slot's steps, so the angle left
            // names the slot under the pointer.
            float z = wheel.transform.Find("Wheel").localEulerAngles.z;
            WheelElement[] slots = wheel.GetComponentsInChildren<WheelElement>(true);
            // Say there are eight slots: z = 315 gives (360 - 315) / 45 = 1, so slot 1; z = 0
            // gives 360 / 45 = 8, and % 8 wraps that to slot 0.
            int index = Mathf.RoundToInt((360f - z) / (360f / slots.Length)) % slots.Length;
            won = slots.Single(s => s.index == index);
            return wheel;
        }

        [Fact]
        public void LuckyWheelSpinsToASlotGrantsItAndShowsThePopup()
        {
            EmptyHearts();
            WheelElement won;
            WheelMain wheel = Spin(1, out won);
            LuckyWheelPopup popup = wheel.GetComponentInChildren<LuckyWheelPopup>();
            Assert.Equal("Bonus", Text(popup, "Title"));
            // The popup shows the amount, item and heart flag of the slot the wheel stopped on.
            Assert.Equal(won.amount, popup.amount);
            Assert.Equal(won.item, popup.itemId);
            Assert.Equal(won.isHeart, popup.isHeart);
            Assert.True(Granted(won));

            Click(popup, "ButtonTouch");
            Frames(4);
            Assert.True(wheel == null);
            Assert.Empty(Engine.Errors);
        }

        [Theory]
        [InlineData(0, "Shield")]
        [InlineData(13, "Leaf Hat")]
        [InlineData(6, "Leaf Suit")]
        [InlineData(10, "You received 2 heart(s).")]
        [InlineData(17, "You received 500 coins.")]
        public void LuckyWheelGrantsItemsGearHeartsAndCoins(int seed, string desc)
        {
            EmptyHearts();
            WheelElement won;
            WheelMain wheel = Spin(seed, out won);
            // Each seed lands on a fixed slot, so the description text is known in advance.
            Assert.Equal(desc, Text(wheel.GetComponentInChildren<LuckyWheelPopup>(), "Desc"));
            Assert.True(Granted(won));
            Assert.Empty(Engine.Errors);
        }

        // Hearts start empty, coins at 0 and the backpack empty.
        static bool Granted(WheelElement won)
        {
            // An amount of 0 is counted as one. Hearts and gear are checked first, then coins
            // after a reload of user data, then the number of backpack items of the won type.
            int amount = Math.Max(1, won.amount);
            if (won.isHeart) return Hearts() == amount;
            if (won.eqHead != EQ_HEAD.CL_NONE) return GameData.isUnlockHeadSlot(won.eqHead);
            if (won.eqCloth != EQ_CLOTH.EQ_NONE) return GameData.isUnlockClothSlot(won.eqCloth);
            UserData.Clear();
            if (won.item == Constant.ITEMID.ITEMCOIN) return User().coin == amount;
            UserItemData[] items = null;
            UserItemData.GetItemDatas(i => items = i);
            return items.Count(i => i.itemType == won.item) == amount;
        }
    }
}
