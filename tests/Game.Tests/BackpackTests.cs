/*
 * UI tests for the Backpack screen: its item page with stacks, sales, extra slots and quick slots,
 * its character page with skill upgrades, equipment and hero switching, its crafting page, and the
 * side buttons that close, mute, open the shop and leave the level. Each test seeds saved data
 * with SetCoins and Give, opens the screen under a camera built by UiCamera, presses buttons by
 * transform path through UICamera, and checks labels with Text and saved data with User and Count.
 * Clicks are followed by Frames so popups open or close before the next Find; Confirm and Notice
 * answer the popups many actions raise.
 */
using System.Linq;
using BackpackModule;
using Constant;
using Popup;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class BackpackTests : GameTest
    {
        // The UI camera the screens sit under, as in a scene's UI root.
        internal static GameObject UiCamera()
        {
            var root = new GameObject("UI Root");
            var cam = new GameObject("Camera");
            cam.transform.parent = root.transform;
            cam.AddComponent<Camera>();
            cam.AddComponent<UICamera>();
            return cam;
        }

        /// <summary>
        /// Clears the cached UserData first so GetData loads it again and the caller sees what was
        /// saved. The value is taken from the callback, so this needs GetData to call back before
        /// it returns; otherwise the result is null.
        /// </summary>
        internal static UserData User()
        {
            UserData.Clear();
            UserData user = null;
            UserData.GetData(u => user = u);
            return user;
        }

        /// <summary>
        /// Saves after setting coin because User clears the cache and reloads; an unsaved change
        /// would not survive the next User call.
        /// </summary>
        internal static void SetCoins(uint coins)
        {
            UserData user = User();
            user.coin = coins;
            user.Save(null);
        }

        /// <summary>
        /// Adds one item per call; stacking is the page's job, so 21 IT001 given here show as a
        /// cell of 20 and a cell of 1.
        /// </summary>
        internal static void Give(ITEMID id, int count)
        {
            for (int i = 0; i < count; i++) UserItemData.AddItemData(id, null);
        }

        /// <summary>
        /// Clears the item cache so the count reflects saved data. Each entry is one item, not a
        /// stack: three IT001 given and one sold leave two entries. A callback that never runs
        /// gives 0.
        /// </summary>
        internal static int Count(ITEMID id)
        {
            UserItemData.Clear();
            UserItemData[] items = null;
            UserItemData.GetItemDatas(i => items = i);
            return items == null ? 0 : items.Count(i => i.itemType == id);
        }

        /// <summary>
        /// A path that matches nothing makes Find return null and the click throw, so a renamed
        /// button fails here. One frame lets the click's handler run before the next check.
        /// </summary>
        internal static void Click(Component screen, string path)
        {
            UICamera.Click(screen.transform.Find(path).gameObject);
            Frames(1);
        }

        // Answers the open ConfirmPopup and lets it close.
        internal static void Confirm(bool yes)
        {
            // FindObjectOfType picks one ConfirmPopup, so a single one is expected to be open; the
            // four frames cover its closing before the next step looks anything up.
            var popup = Object.FindObjectOfType<ConfirmPopup>();
            UICamera.Click(popup.transform.Find(yes ? "btn_ok" : "ButtonCancel").gameObject);
            Frames(4);
        }

        // The text of the open PractiscMorePopup; closing it with OK.
        internal static string Notice()
        {
            // Returns null when no such popup is open, so a test comparing against a message fails
            // showing null rather than on a missing object.
            var popup = Object.FindObjectOfType<PractiscMorePopup>();
            if (popup == null) return null;
            string text = popup.transform.Find("Label").GetComponent<UILabel>().text;
            UICamera.Click(popup.transform.Find("btn_ok").gameObject);
            Frames(4);
            return text;
        }

        static Backpack Open(Backpack.Page page, GameObject parent = null)
        {
            // The close callback only destroys the backpack's object; eight frames let the screen
            // finish building its pages and cells before they are read.
            Backpack pack = Backpack.Create(parent ?? UiCamera(), page, b => Object.Destroy(b.gameObject));
            Frames(8);
            return pack;
        }

        internal static string Text(Component screen, string path)
        {
            // Find returns null for a wrong path, and the GetComponent call on it then throws.
            return screen.transform.Find(path).GetComponent<UILabel>().text;
        }

        static BackpackItemButton[] Cells(Backpack pack)
        {
            // The cells include the trailing "+" cell that buys slots, so the length is the slot
            // count plus one: 20 slots give 21 and 24 give 25. Empty slots have a null item.
            return pack.pageItem.transform.Find("Scroll/Grid").GetComponentsInChildren<BackpackItemButton>();
        }

        [Fact]
        public void ItemPageStacksSellsAndFillsQuickSlots()
        {
            SetCoins(1400);
            Give(ITEMID.IT001, 21);
            Give(ITEMID.IT103, 1);
            Backpack pack = Open(Backpack.Page.Item);
            PageItem page = pack.pageItem;

            BackpackItemButton[] cells = Cells(pack);
            Assert.Equal(21, cells.Length); // 20 slots and the "+" cell
            // 21 IT001 fill a stack of 20 and a stack of 1, and the IT103 takes a third slot,
            // hence 003/020 used.
            Assert.Equal(new[] { 20, 1, 1 }, cells.Where(c => c.item != null).Select(c => c.numOfItem));
            Assert.Equal("003/020", Text(page, "SlotCount"));
            // The coin label groups thousands: 1400 shows as "1,400".
            Assert.Equal("1,400", Text(page, "Coin"));

            // The "+" cell buys four more slots for 1200 coins.
            UICamera.Click(cells.Last().gameObject);
            // Buying the four slots takes 1400 down to 200 coins, and the slot label and cell
            // count grow by four.
            Confirm(true);
            Assert.Equal(25, Cells(pack).Length);
            Assert.Equal("003/024", Text(page, "SlotCount"));
            Assert.Equal(200u, User().coin);

            // Selecting the stack of twenty and raising the quantity prices the sale.
            UICamera.Click(Cells(pack)[0].gameObject);
            Click(page, "Quantity/btn_add");
            Click(page, "Quantity/btn_add");
            // The quantity starts at 1 and two presses make 3; 150 for three is 50 coins each.
            Assert.Equal("3", Text(page, "SellAmount"));
            Assert.Equal("150", Text(page, "SellPrice"));
            Click(page, "btn_sell");
            Confirm(true);
            // Selling 3 of 21 leaves 18, and 200 + 150 gives 350 coins.
            Assert.Equal(18, Count(ITEMID.IT001));
            Assert.Equal(350u, User().coin);

            // A quick slot takes the selected item, shows how many are owned and is cleared by a double tap.
            UICamera.Click(Cells(pack)[0].gameObject);
            // Slot2 writes to index 1 of the saved quick-slot array; Slot1 uses index 0.
            Click(page, "Selections/Slot2");
            Frames(2);
            Assert.Equal(ITEMID.IT001, User().items[1]);
            var slot = page.transform.Find("Selections/Slot2").GetComponent<BackpackItemSelectButton>();
            Assert.Equal(ITEMID.IT001, slot.item);
            // The slot's Number shows the owned total, 18 after the sale.
            Assert.Equal("18", Text(page, "Selections/Slot2/Number"));
            UICamera.DoubleClick(slot.gameObject);
            Frames(2);
            // ITEM_EMPTY marks a free slot; the double tap clears it within two frames.
            Assert.Equal(ITEMID.ITEM_EMPTY, User().items[1]);

            // Outside a maze the escape card is not used.
            UICamera.Click(Cells(pack).First(c => c.item != null && c.item.itemType == ITEMID.IT103).gameObject);
            Frames(1);
            Assert.Equal("Magic Coin can only be used in a maze.", Notice());
            // The refused use keeps the card, so its count stays 1.
            Assert.Equal(1, Count(ITEMID.IT103));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void CharacterPageUpgradesSkillsSwitchesHeroesAndWearsGear()
        {
            // 1500 coins against a first upgrade cost of 1000, which the Cost label shows.
            SetCoins(1500);
            GameData.UnlockHeadSlot(EQ_HEAD.CL_2);
            GameData.UnlockClothSlot(EQ_CLOTH.EQ_1);
            Backpack pack = Open(Backpack.Page.Character);
            PageCharacter page = pack.pageChar;
            UILabel heroName = page.transform.Find("Name").GetComponent<UILabel>();
            Assert.Equal("Gopher", heroName.text);
            Assert.Equal("1000", Text(page, "Cost"));
            // Marker M1 lit and M2 dark reflect level 1; after the upgrade M2 lights up.
            Assert.True(page.transform.Find("Markers/M1/On").gameObject.activeSelf);
            Assert.False(page.transform.Find("Markers/M2/On").gameObject.activeSelf);

            // Upgrading takes the cost and raises the level; the next one is refused without coins.
            Click(page, "btn_up");
            Confirm(true);
            Assert.Equal(GameData.GetTranslate("Upgrade success"), Notice());
            Frames(2);
            Assert.Equal(500u, User().coin);
            Assert.True(page.transform.Find("Markers/M2/On").gameObject.activeSelf);
            // 1500 - 1000 leaves 500, below the next cost of 3000, so the following upgrade is
            // refused and the level stays 2.
            Assert.Equal("3000", Text(page, "Cost"));
            Click(page, "btn_up");
            Assert.Equal(GameData.GetTranslate("You don't have enough money."), Notice());
            // The level check runs inside the GetPlayerLevel callback.
            GameData.GetPlayerLevel(PLAYERID.CHA001, level => Assert.Equal(2, level));

            // The head and the cloth are worn through the detail popup and taken off by a second tap.
            var head = page.GetComponentsInChildren<BackpackEquipHeadButton>().Single();
            UICamera.Click(head.gameObject);
            Frames(3);
            var detail = Object.FindObjectOfType<BackpackEquipmentDetail>();
            // The detail popup names the item, and its OK wears it.
            Assert.Equal("Leaf Hat", Text(detail, "Title"));
            Click(detail, "btn_ok");
            Frames(3);
            Assert.Equal(EQ_HEAD.CL_2, GameData.GetHeadSlot(PLAYERID.CHA001));
            Assert.True(head.isWearing);
            // A second tap takes the head off at once, with no popup and no frames in between.
            UICamera.Click(head.gameObject);
            Assert.Equal(EQ_HEAD.CL_NONE, GameData.GetHeadSlot(PLAYERID.CHA001));
            var cloth = page.GetComponentsInChildren<BackpackEquipClothButton>().Single();
            UICamera.Click(cloth.gameObject);
            Frames(3);
            Click(Object.FindObjectOfType<BackpackEquipmentDetail>(), "btn_ok");
            Frames(3);
            Assert.Equal(EQ_CLOTH.EQ_1, GameData.GetClotSlot(PLAYERID.CHA001));
            Assert.True(cloth.isWearing);

            // The next hero is still locked.
            Click(page, "btn_right");
            Frames(2);
            // The locked hero's name carries its unlock stage after a newline.
            Assert.Equal("Fox\n(Unlock in stage 13)", heroName.text);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void CraftingPageMakesAnItemFromMaterialsAndRefusesWhenShort()
        {
            // One of each material is given; making IT100 uses up the single IT009, which is why
            // the recipe is no longer composable afterwards.
            SetCoins(500);
            Give(ITEMID.IT009, 1);
            Give(ITEMID.IT010, 1);
            Give(ITEMID.IT011, 1);
            Give(ITEMID.IT013, 1);
            Backpack pack = Open(Backpack.Page.Composite);
            PageComposite page = pack.pageComp;
            // Looked up fresh on each call so the state read is the button's current one; Single
            // needs exactly one button per item.
            BackpackCompositeItemButton Recipe(ITEMID id) =>
                page.GetComponentsInChildren<BackpackCompositeItemButton>().Single(b => b.item == id);
            // isComposed tells whether the recipe can be made from what is owned: IT100 yes, IT101
            // no.
            Assert.True(Recipe(ITEMID.IT100).isComposed);
            Assert.False(Recipe(ITEMID.IT101).isComposed);

            UICamera.Click(Recipe(ITEMID.IT100).gameObject);
            Frames(1);
            Assert.Equal("Super Bomb", Text(page, "Name"));
            Assert.Equal("1/1", Text(page, "Materials/M1/Amount"));
            Assert.Equal("200", Text(page, "MakeValue"));
            Click(page, "btn_make");
            Frames(2);
            Assert.Equal(1, Count(ITEMID.IT100));
            Assert.Equal(0, Count(ITEMID.IT009));
            // 500 - 200 leaves 300 coins, and the single IT009 is used up.
            Assert.Equal(300u, User().coin);
            Assert.True(page.transform.Find("Success").gameObject.activeSelf);
            Assert.False(Recipe(ITEMID.IT100).isComposed);

            // With the materials used up only the grey button shows, and it refuses with the page's message.
            Assert.False(page.transform.Find("btn_make").gameObject.activeSelf);
            // Nothing is made and coins stay at 300.
            Click(page, "btn_make_gray");
            Assert.Equal(GameData.GetTranslate("You don't have enough money."), Notice());
            Assert.Equal(1, Count(ITEMID.IT100));
            Assert.Equal(300u, User().coin);
            Assert.Empty(Engine.Errors);
        }

        static int Hearts()
        {
            // GetHeart also yields the wait value, which is ignored here.
            int hearts, wait;
            GameData.GetHeart(out hearts, out wait);
            return hearts;
        }

        [Fact]
        public void BackpackButtonsCloseMuteOpenTheShopAndSpendAHeartToLeave()
        {
            Application.LoadLevel("MainGame");
            Frames(1);
            GameObject ui = UiCamera();
            int closed = 0;
            // The close callback counts its calls so the test can check it runs once.
            Backpack pack = Backpack.Create(ui, Backpack.Page.Item, b => { closed++; Object.Destroy(b.gameObject); });
            Frames(8);
            // Four frames after the close let the destroy take effect; pack then compares equal to
            // null.
            Click(pack, "Buttons/btn_close");
            Frames(4);
            Assert.Equal(1, closed);
            Assert.True(pack == null);

            pack = Open(Backpack.Page.Item, ui);
            // btn_sound_on mutes and reveals btn_sound_off, which unmutes.
            Click(pack, "Buttons/btn_sound_on");
            Assert.True(MajorAudio.isMute);
            Assert.True(pack.btnSoundOff.activeSelf);
            Click(pack, "Buttons/btn_sound_off");
            Assert.False(MajorAudio.isMute);

            // The shop opens under the backpack itself, and its own close destroys it.
            Click(pack, "Buttons/btn_shop");
            Frames(5);
            var shop = Object.FindObjectOfType<Shop.ShopUiHandler>();
            Assert.Same(pack.transform, shop.transform.parent);
            Click(shop, "btn_close");
            Assert.True(shop == null);

            // With no heart left, restart shows the no-life popup and stays.
            for (int i = 0; i < Heart.HEART_MAX; i++) GameData.UseHeart();
            // Using HEART_MAX hearts empties a full supply, so the restart confirm leads to
            // NoLifePopup instead of a reload. btnRestart is hidden while the confirm is open and
            // shown again once the no-life popup is cancelled.
            Click(pack, "Buttons/btn_restart");
            Assert.False(pack.btnRestart.activeSelf);
            Confirm(true);
            var noLife = Object.FindObjectOfType<NoLifePopup>();
            Click(noLife, "ButtonCancel");
            Frames(4);
            Assert.True(noLife == null);
            Assert.True(pack.btnRestart.activeSelf);

            // Map asks first; home spends a heart and leaves.
            GameData.AddHeart(2);
            // With two hearts, cancelling the map confirm keeps both and the level; confirming
            // home spends one, 2 to 1, and loads MainMenu.
            Click(pack, "Buttons/btn_map");
            Confirm(false);
            Assert.Equal(2, Hearts());
            Assert.Equal("MainGame", Application.loadedLevelName);
            Click(pack, "Buttons/btn_home");
            Confirm(true);
            Assert.Equal(1, Hearts());
            Assert.Equal("MainMenu", Application.loadedLevelName);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void ItemPageRefusesSlotsWithoutCoinsAndBoundsTheSale()
        {
            SetCoins(1000);
            Give(ITEMID.IT001, 2);
            Give(ITEMID.IT009, 1);
            Backpack pack = Open(Backpack.Page.Item);
            PageItem page = pack.pageItem;

            // 1000 coins fall short of the 1200 for four slots, so the confirm is followed by the
            // money notice and backPackSize stays 20.
            UICamera.Click(Cells(pack).Last().gameObject);
            Confirm(true);
            Assert.Equal(GameData.GetTranslate("You don't have enough money."), Notice());
            Assert.Equal(20, User().backPackSize);
            Assert.Equal(1000u, User().coin);

            // The quantity stays between one and the number owned.
            UICamera.Click(Cells(pack)[0].gameObject);
            // Minus at 1 stays 1; three presses of add stop at 2, the number owned, and 2 at 50
            // each gives 100.
            Click(page, "Quantity/btn_minus");
            Assert.Equal("1", Text(page, "SellAmount"));
            for (int i = 0; i < 3; i++) Click(page, "Quantity/btn_add");
            Assert.Equal("2", Text(page, "SellAmount"));
            Assert.Equal("100", Text(page, "SellPrice"));

            // A material cannot go into a quick slot.
            UICamera.Click(Cells(pack).First(c => c.item != null && c.item.itemType == ITEMID.IT009).gameObject);
            // IT009 is the material; tapping Slot1 with it selected leaves index 0 empty.
            Click(page, "Selections/Slot1");
            Assert.Equal(ITEMID.ITEM_EMPTY, User().items[0]);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void SkillAtItsTopLevelShowsNoCost()
        {
            // 4000 coins pay the two upgrades exactly, 1000 then 3000, taking CHA001 from level 1
            // to 3, where Cost shows --- and only the disabled up button is shown.
            SetCoins(4000);
            UserSkillData skill = null;
            UserSkillData.GetData(list => skill = list.First(s => s.playerId == PLAYERID.CHA001));
            skill.UpgradeAndSave(null);
            skill.UpgradeAndSave(null);
            Backpack pack = Open(Backpack.Page.Character);
            Assert.Equal("---", Text(pack.pageChar, "Cost"));
            Assert.False(pack.pageChar.transform.Find("btn_up").gameObject.activeSelf);
            Assert.True(pack.pageChar.transform.Find("btn_up_off").gameObject.activeSelf);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void CraftingNeedsScaleWithQuantityBetweenOneAndTen()
        {
            // One IT101 needs 2 IT012, 1 IT014 and 300 coins, as quantity 2 shows: 4/4, 1/2 and
            // 600. At quantity 1 everything suffices, so btn_make shows; at 2 the second material
            // falls short and it hides.
            SetCoins(5000);
            Give(ITEMID.IT012, 4);
            Give(ITEMID.IT014, 1);
            Backpack pack = Open(Backpack.Page.Composite);
            PageComposite page = pack.pageComp;
            UICamera.Click(page.GetComponentsInChildren<BackpackCompositeItemButton>().Single(b => b.item == ITEMID.IT101).gameObject);
            Frames(1);
            Assert.True(page.transform.Find("btn_make").gameObject.activeSelf);
            Click(page, "Quantity/btn_add");
            Assert.Equal("4/4", Text(page, "Materials/M1/Amount"));
            Assert.Equal("1/2", Text(page, "Materials/M2/Amount"));
            Assert.Equal("600", Text(page, "MakeValue"));
            Assert.False(page.transform.Find("btn_make").gameObject.activeSelf);
            // Twelve presses each way stop at the bounds, 10 and 1.
            for (int i = 0; i < 12; i++) Click(page, "Quantity/btn_add");
            Assert.Equal("10", Text(page, "Quantity/Value"));
            for (int i = 0; i < 12; i++) Click(page, "Quantity/btn_minus");
            Assert.Equal("1", Text(page, "Quantity/Value"));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void RestartSpendsAHeartAndReloadsTheLevel()
        {
            Application.LoadLevel("MainGame");
            Frames(1);
            Backpack pack = Open(Backpack.Page.Item);
            Click(pack, "Buttons/btn_restart");
            Confirm(true);
            // One restart takes a full supply down by one and reloads MainGame, and the backpack
            // is gone afterwards.
            Assert.Equal(Heart.HEART_MAX - 1, Hearts());
            Assert.Equal("MainGame", Application.loadedLevelName);
            Assert.True(pack == null);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void LockingAQuickSlotStopsItsTaps()
        {
            Give(ITEMID.IT001, 1);
            Backpack pack = Open(Backpack.Page.Item);
            PageItem page = pack.pageItem;
            var slot = page.transform.Find("Selections/Slot1").GetComponent<BackpackItemSelectButton>();
            // isLock is set directly; with it on, tapping Slot1 leaves the saved slot empty.
            slot.isLock = true;
            UICamera.Click(Cells(pack)[0].gameObject);
            Click(page, "Selections/Slot1");
            Assert.Equal(ITEMID.ITEM_EMPTY, User().items[0]);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void CharacterPageBuildsOneSetOfEquipmentButtonsWhenShown()
        {
            GameData.UnlockHeadSlot(EQ_HEAD.CL_2);
            Backpack pack = Open(Backpack.Page.Item);
            // Switching from the item tab shows the character page; exactly one head button must
            // exist right after the click, before any frame runs, and the frames after it must
            // raise no error.
            UICamera.Click(pack.pageItem.transform.Find("tab_char").gameObject);
            Assert.Single(pack.pageChar.GetComponentsInChildren<BackpackEquipHeadButton>());
            Frames(2);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void CraftingAgainWhileTheCachesReloadIsIgnored()
        {
            SetCoins(500);
            foreach (ITEMID id in new[] { ITEMID.IT009, ITEMID.IT010, ITEMID.IT011, ITEMID.IT013 }) Give(id, 2);
            Backpack pack = Open(Backpack.Page.Composite);
            PageComposite page = pack.pageComp;
            UICamera.Click(page.GetComponentsInChildren<BackpackCompositeItemButton>().Single(b => b.item == ITEMID.IT100).gameObject);
            Frames(1);
            // Two clicks before any frame: only the first crafts, so one IT100 is made and 500 -
            // 200 leaves 300.
            UICamera.Click(page.transform.Find("btn_make").gameObject);
            UICamera.Click(page.transform.Find("btn_make").gameObject);
            Frames(2);
            Assert.Empty(Engine.Errors);
            Assert.Equal(1, Count(ITEMID.IT100));
            Assert.Equal(300u, User().coin);

            // Once reloaded, the second craft goes through.
            Click(page, "btn_make");
            // After the two frames a new craft works: two IT100 and 300 - 200 = 100 coins, since
            // two of each material were given.
            Frames(2);
            Assert.Equal(2, Count(ITEMID.IT100));
            Assert.Equal(100u, User().coin);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void ItemTutorialShownAgainListsTheNewlyGrantedItem()
        {
            // currentZone and currentlv set the stage the item tutorial is opened for.
            GameData.currentZone = 0;
            GameData.currentlv = 2;
            Backpack pack = Backpack.CreateWithItemTutorial(UiCamera(), b => Object.Destroy(b.gameObject));
            Frames(8);
            Assert.Equal(1, Cells(pack).Single(c => c.item != null && c.item.itemType == ITEMID.IT004).numOfItem);

            // Going to the character tab and back rebuilds the item page; saved data then holds
            // two IT004 and the rebuilt cell shows 2, not the 1 shown at first.
            Click(pack.pageItem, "tab_char");
            Click(pack.pageChar, "tab_item");
            Frames(2);
            Assert.Equal(2, Count(ITEMID.IT004));
            Assert.Equal(2, Cells(pack).Single(c => c.item != null && c.item.itemType == ITEMID.IT004).numOfItem);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void SoldItemsLeaveTheOwnedList()
        {
            Give(ITEMID.IT001, 3);
            bool sold = false;
            // Sells through the data layer with no UI; three given and one IT001 sold leave two
            // entries, so each entry is one item.
            UserItemData.SellItems(new[] { ITEMID.IT001 }, s => sold = s);
            Frames(2);
            Assert.True(sold);
            UserItemData[] items = null;
            UserItemData.GetItemDatas(i => items = i);
            Assert.Equal(2, items.Length);
        }

        [Fact]
        public void UpgradingAHeroWithoutSkillDataFails()
        {
            // result starts null so that Assert.False, which fails on null, also fails if the
            // callback never runs.
            bool? result = null;
            new UserSkillData(PLAYERID.CHA002, 1, 0).UpgradeAndSave(s => result = s);
            Assert.False(result);
        }

        [Fact]
        public void UpgradingAnotherHeroLeavesTheMainPlayersLevel()
        {
            // 4000 coins cover both upgrades, 1000 and 3000. The Player3 instance set at level 1
            // as PlayerControl's main player must keep level 1 after CHA001 is upgraded.
            SetCoins(4000);
            var control = new GameObject("PlayerControl").AddComponent<PlayerControl>();
            control.enabled = false;
            control.mainplayer = ((GameObject)Object.Instantiate(Resources.Load<GameObject>("prefabs/Player/Player3"))).GetComponent<Player>();
            control.mainplayer.level = 1;
            Backpack pack = Open(Backpack.Page.Character);
            Click(pack.pageChar, "btn_up");
            Confirm(true);
            Assert.Equal(GameData.GetTranslate("Upgrade success"), Notice());
            Assert.Equal(1, control.mainplayer.level);

            // Without a main player the upgrade still succeeds.
            control.mainplayer = null;
            Click(pack.pageChar, "btn_up");
            Confirm(true);
            Assert.Equal(GameData.GetTranslate("Upgrade success"), Notice());
            // CHA001 goes from 1 to 3 over the two upgrades.
            GameData.GetPlayerLevel(PLAYERID.CHA001, level => Assert.Equal(3, level));
            Assert.Empty(Engine.Errors);
        }
    }
}
