/*
 * Tests the item shop and the coin store end to end. Each test opens a screen on the UI camera,
 * clicks cells and popup buttons by child path, confirms, and advances frames. It then checks the
 * coin label, the saved user data and the inventory. OpenShop, Cell, Pick and Buy hold the usual
 * sequence: open and wait, find one cell by predicate, open its quantity popup, then confirm and
 * let both popups close. In-app packs fail with InAppManager's billing error until
 * AnswerPaidForTest marks that product id as paid.
 */
using System.Linq;
using Constant;
using Popup;
using Shop;
using UnityEngine;
using Xunit;
using static Game.Tests.BackpackTests;

namespace Game.Tests
{
    public class ShopTests : GameTest
    {
        static ShopUiHandler OpenShop()
        {
            // Ten frames let the shop build its cells before a test looks them up. The close
            // callback is ignored.
            ShopUiHandler shop = ShopUiHandler.Create(UiCamera(), s => { });
            Frames(10);
            return shop;
        }

        static ShopItemShortUi Cell(ShopUiHandler shop, System.Func<ShopItemShortUi, bool> which)
        {
            // Single throws when no cell or more than one cell matches, so a predicate that is too
            // loose fails the test at once.
            return shop.GetComponentsInChildren<ShopItemShortUi>().Single(which);
        }

        // Opens the quantity popup from a shop cell and waits for its data.
        static ShopQuantityPopup Pick(ShopItemShortUi cell)
        {
            Click(cell, "btn_buy");
            Frames(2);
            return Object.FindObjectOfType<ShopQuantityPopup>();
        }

        // Confirms a purchase in the quantity popup and lets both popups close.
        static void Buy(ShopQuantityPopup popup)
        {
            Click(popup, "btn_ok");
            Confirm(true);
            Frames(4);
        }

        [Fact]
        public void ShopBuysItemsHeartsAndGearWithCoins()
        {
            // Worked coins: 4000, minus 3 Speed Up for 300, leaves 3700. A heart for 1000 leaves
            // 2700. The head and cloth gear together then take 2000, which leaves 700.
            SetCoins(4000);
            // Two hearts are used to make room below HEART_MAX. After one heart is bought, the
            // count is HEART_MAX - 1.
            GameData.UseHeart();
            GameData.UseHeart();
            ShopUiHandler shop = OpenShop();
            Assert.Equal("4,000", Text(shop, "Coin"));

            ShopQuantityPopup popup = Pick(Cell(shop, c => c.itemId == ITEMID.IT001));
            Assert.Equal("Speed Up", Text(popup, "Title"));
            // The quantity starts at 1, so two clicks on add give 3, priced at 300.
            Click(popup, "btn_no_add");
            Click(popup, "btn_no_add");
            Assert.Equal("3", Text(popup, "Quantity"));
            Assert.Equal("300", Text(popup, "Price"));
            Buy(popup);
            // Unity's overloaded == makes a destroyed object equal null, so this checks that the
            // popup was destroyed.
            Assert.True(popup == null);
            Assert.Equal(3, Count(ITEMID.IT001));
            Assert.Equal("3,700", Text(shop, "Coin"));

            popup = Pick(Cell(shop, c => c.isHeart));
            Assert.Equal("1000", Text(popup, "Price"));
            Buy(popup);
            int hearts, wait;
            GameData.GetHeart(out hearts, out wait);
            Assert.Equal(Heart.HEART_MAX - 1, hearts);
            Assert.Equal("2,700", Text(shop, "Coin"));

            // Bought gear is unlocked and leaves its tab.
            Click(shop, "Tabs/head");
            Frames(5);
            ShopItemShortUi hat = Cell(shop, c => c.headId == EQ_HEAD.CL_2);
            // Gear skips the quantity popup. The click opens a ConfirmPopup whose label reads "Buy
            // <item name>?".
            Click(hat, "btn_buy");
            Assert.Equal("Buy " + hat.itemName + "?", Object.FindObjectOfType<ConfirmPopup>().GetComponentInChildren<UILabel>().text);
            Confirm(true);
            Frames(5);
            Assert.True(GameData.isUnlockHeadSlot(EQ_HEAD.CL_2));
            // A bought head is removed from the head tab's cell list.
            Assert.DoesNotContain(shop.GetComponentsInChildren<ShopItemShortUi>(), c => c.headId == EQ_HEAD.CL_2);
            Click(shop, "Tabs/cloth");
            Frames(5);
            Click(Cell(shop, c => c.clothId == EQ_CLOTH.EQ_1), "btn_buy");
            Confirm(true);
            Frames(5);
            Assert.True(GameData.isUnlockClothSlot(EQ_CLOTH.EQ_1));
            Assert.Equal(700u, User().coin);
            Assert.Equal("700", Text(shop, "Coin"));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void CoinStoreShowsTheBillingErrorAndCreditsAPaidPack()
        {
            StoreUiHandler store = StoreUiHandler.Create(UiCamera(), s => { });
            Frames(2);
            StoreItemUi[] packs = store.GetComponentsInChildren<StoreItemUi>();
            // The store lists exactly seven packs with idIndex 1 to 7, in that order. packs[2] is
            // idIndex 3, that is "inapp3", sold as 6,500 coins.
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7 }, packs.Select(p => p.data.idIndex));
            Assert.Equal("US $4.99", packs[2].cost);
            Assert.Equal("6,500", packs[2].itemName);

            Click(packs[2], "btn_buy");
            // An unpaid purchase shows the billing error text as the notice and credits nothing.
            Assert.Equal(InAppManager.lasterror, Notice());
            Assert.Equal(0u, User().coin);

            InAppManager.AnswerPaidForTest("inapp3");
            // Once the product is marked paid, the same click shows the success notice, credits
            // 6500 coins, updates the label and leaves no LoadingPopup open.
            Click(packs[2], "btn_buy");
            Assert.Equal(GameData.GetTranslate("purchase success"), Notice());
            Assert.Equal(6500u, User().coin);
            Assert.Equal("6,500", Text(store, "Coin"));
            Assert.Null(Object.FindObjectOfType<LoadingPopup>());
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void PaidHeartPackInTheStoreClosesTheLoadingPopup()
        {
            GameData.UseHeart();
            StoreUiHandler store = StoreUiHandler.Create(UiCamera(), s => { });
            Frames(2);
            StoreItemUi pack = store.GetComponentsInChildren<StoreItemUi>()[0];
            // The store only lists packs 1 to 7, so the first cell is repointed at store data 10
            // ("inapp10") to buy the heart pack from this screen.
            pack.SetStoreData(LocalData.StoreData.GetData(10));
            InAppManager.AnswerPaidForTest("inapp10");
            Click(pack, "btn_buy");
            Assert.Equal(GameData.GetTranslate("purchase success"), Notice());
            Assert.Null(Object.FindObjectOfType<LoadingPopup>());
            int hearts, wait;
            GameData.GetHeart(out hearts, out wait);
            // Only a lower bound is checked: one heart was used, and after the purchase hearts
            // reach at least HEART_MAX.
            Assert.True(hearts >= Heart.HEART_MAX);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void QuantityStaysWithinBoundsAndNeedsCoinsAndBackpackRoom()
        {
            // 250 coins buy one IT002 but not two; the comment below puts two at 400. A backpack
            // size of 1, already holding an IT002 stack, leaves room for more IT002 but none for a
            // new stack.
            SetCoins(250);
            UserData user = User();
            user.backPackSize = 1;
            user.Save(null);
            Give(ITEMID.IT002, 1);
            ShopUiHandler shop = OpenShop();

            // Items go from 1 to 20; the buy button hides when the coins or the backpack fall short.
            ShopQuantityPopup popup = Pick(Cell(shop, c => c.itemId == ITEMID.IT002));
            GameObject buy = popup.transform.Find("btn_ok").gameObject;
            // Minus at quantity 1 keeps the quantity at 1, which is the lower bound.
            Click(popup, "btn_no_minus");
            Assert.Equal("1", Text(popup, "Quantity"));
            Assert.True(buy.activeSelf);
            Click(popup, "btn_no_add");
            Assert.False(buy.activeSelf); // 400 coins
            // Twenty-five more clicks from 2 stop at 20, which is the upper bound.
            for (int i = 0; i < 25; i++) Click(popup, "btn_no_add");
            Assert.Equal("20", Text(popup, "Quantity"));
            Click(popup, "btn_cancel");
            Frames(4);
            popup = Pick(Cell(shop, c => c.itemId == ITEMID.IT001));
            // IT001 would need a second stack in a backpack of size 1, so its buy button is
            // hidden.
            Assert.False(popup.transform.Find("btn_ok").gameObject.activeSelf); // a second stack
            Click(popup, "btn_cancel");
            Frames(4);

            // Hearts go up to the room left below the maximum.
            GameData.UseHeart();
            GameData.UseHeart();
            popup = Pick(Cell(shop, c => c.isHeart));
            // From 1, four clicks stop at 2, the room left after the two hearts used just above.
            for (int i = 0; i < 4; i++) Click(popup, "btn_no_add");
            Assert.Equal("2", Text(popup, "Quantity"));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void GearIsRefusedWithoutCoins()
        {
            // 500 coins are not enough for head CL_2. The click gives the not-enough-money notice,
            // and no unlock or charge follows.
            SetCoins(500);
            ShopUiHandler shop = OpenShop();
            Click(shop, "Tabs/head");
            Frames(5);
            Click(Cell(shop, c => c.headId == EQ_HEAD.CL_2), "btn_buy");
            Assert.Equal(GameData.GetTranslate("You don't have enough money."), Notice());
            Assert.False(GameData.isUnlockHeadSlot(EQ_HEAD.CL_2));
            Assert.Equal(500u, User().coin);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void PaidStarterPackInTheShopGrantsItsItems()
        {
            ShopUiHandler shop = OpenShop();
            // The shop also holds in-app pack cells. The starter pack is idIndex 8, bought as
            // "inapp8".
            StoreItemUi pack = shop.GetComponentsInChildren<StoreItemUi>().Single(p => p.data.idIndex == 8);
            Assert.Equal(GameData.GetTranslate("starter pack"), pack.itemName);
            InAppManager.AnswerPaidForTest("inapp8");
            Click(pack, "btn_buy");
            Assert.Equal(GameData.GetTranslate("purchase success"), Notice());
            // The starter pack grants one IT103 and two each of IT100, IT003 and IT004.
            Assert.Equal(1, Count(ITEMID.IT103));
            Assert.Equal(2, Count(ITEMID.IT100));
            Assert.Equal(2, Count(ITEMID.IT003));
            Assert.Equal(2, Count(ITEMID.IT004));
            Assert.Empty(Engine.Errors);
        }
    }
}
