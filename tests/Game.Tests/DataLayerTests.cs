/*
 * Each test drives the game's local data layer through its callback API and then reads the state
 * back. Store calls report through callbacks, which the tests read right after the call, or after
 * Frames(2) where the work is spread over frames. Between a write and its check, the tests call
 * Clear on UserData or UserItemData, so the assertion reads stored data rather than the object
 * just changed. The tests cover the profile, items, crafting, hearts, level results, skills,
 * equipment, translation and the encrypted request format.
 */
using System.Linq;
using Constant;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class DataLayerTests : GameTest
    {
        /// <summary>
        /// Returns whatever GetData passed to its callback; if the callback has not run by the time
        /// GetData returns, the result is null.
        /// </summary>
        static UserData User()
        {
            UserData result = null;
            UserData.GetData(u => result = u);
            return result;
        }

        static UserItemData[] Items()
        {
            UserItemData[] result = null;
            UserItemData.GetItemDatas(i => result = i);
            return result;
        }

        [Fact]
        public void ProfileIsCreatedSavedAndReadBack()
        {
            UserData user = User();
            // A fresh profile starts with a backpack of 20 and no coins.
            Assert.Equal(20, user.backPackSize);
            Assert.Equal(0u, user.coin);
            user.coin = 750;
            bool saved = false;
            user.Save(ok => saved = ok);
            Assert.True(saved);
            UserData.Clear();
            Assert.Equal(750u, User().coin);
        }

        [Fact]
        public void ItemsAreAddedDeletedAndSoldForTheirValue()
        {
            bool ok = false;
            // The first callback assigns and the next two use &=, so ok ends true only if all
            // three adds succeed; the two IT001 adds make separate entries, giving three items.
            UserItemData.AddItemData(ITEMID.IT001, s => ok = s);
            UserItemData.AddItemData(ITEMID.IT001, s => ok &= s);
            UserItemData.AddItemData(ITEMID.IT002, s => ok &= s);
            Assert.True(ok);
            Assert.Equal(3, Items().Length);

            UserItemData.DeleteItem(ITEMID.IT002, s => ok = s);
            Assert.True(ok);
            Assert.DoesNotContain(Items(), i => i.itemType == ITEMID.IT002);
            // Deleting an item type the user no longer holds reports failure rather than doing
            // nothing silently.
            UserItemData.DeleteItem(ITEMID.IT002, s => ok = s);
            Assert.False(ok);

            ItemListData price = null;
            ItemListData.GetItemList(list => price = list.First(i => i.itemId == ITEMID.IT001));
            ok = false;
            // Selling finishes over later frames, so the result is read only after Frames(2).
            UserItemData.SellItems(new[] { ITEMID.IT001, ITEMID.IT001 }, s => ok = s);
            Frames(2);
            Assert.True(ok);
            UserItemData.Clear();
            Assert.Empty(Items());
            UserData.Clear();
            Assert.True(price.soldValue > 0);
            // The coins started at 0 and two IT001 were sold, so the balance is twice the listed
            // sold value; with a sold value of 25, it would be 50.
            Assert.Equal((uint)(price.soldValue * 2), User().coin);
        }
    
        /// <summary>
        /// Passes a null callback, so it ignores whether each add succeeded.
        /// </summary>
        static void Add(ITEMID id, int count)
        {
            for (int i = 0; i < count; i++) UserItemData.AddItemData(id, null);
        }

        [Fact]
        public void CraftingTakesCoinsAndMaterialsOrRefusesWhenShort()
        {
            CompositeItemData recipe = null;
            CompositeItemData.GetData(list => recipe = list.First(r => r.type == ITEMID.IT101));
            Assert.Equal(ITEMID.IT012, recipe.material1);
            UserData user = User();
            user.coin = 1000;
            user.Save(null);
            Add(ITEMID.IT012, 1);
            Add(ITEMID.IT014, 1);

            ResponseLocal.SetComposeItemResponseData answer = null;
            // With one IT012 and one IT014 the recipe is refused, and the two items are left in
            // place.
            Connection.RAMClient.instance.SetComposeItem(ITEMID.IT101, 1, r => answer = r);
            Frames(2);
            Assert.False(answer.success);
            Assert.Equal(Error.ERROR_MATERIAL_NOT_ENOUGH, answer.error);
            UserItemData.Clear();
            Assert.Equal(2, Items().Length);

            Add(ITEMID.IT012, 1);
            answer = null;
            Connection.RAMClient.instance.SetComposeItem(ITEMID.IT101, 1, r => answer = r);
            Frames(2);
            Assert.True(answer.success);
            UserItemData.Clear();
            // The success leaves only the crafted IT101, so both IT012 and the IT014 were used up.
            Assert.Equal(new[] { ITEMID.IT101 }, Items().Select(i => i.itemType));
            UserData.Clear();
            Assert.Equal(1000u - (uint)recipe.cost, User().coin);

            // The fourth material slot is checked too.
            CompositeItemData.GetData(list => recipe = list.First(r => r.type == ITEMID.IT100));
            Assert.Equal(ITEMID.IT013, recipe.material4);
            Add(ITEMID.IT009, 1);
            Add(ITEMID.IT010, 1);
            Add(ITEMID.IT011, 1);
            answer = null;
            Connection.RAMClient.instance.SetComposeItem(ITEMID.IT100, 1, r => answer = r);
            Frames(2);
            // IT009, IT010 and IT011 are held but not the material4 IT013, so this refusal comes
            // from the fourth slot; the count of 4 is those three plus the IT101.
            Assert.Equal(Error.ERROR_MATERIAL_NOT_ENOUGH, answer.error);
            UserItemData.Clear();
            Assert.Equal(4, Items().Length);
        }

        [Fact]
        public void HeartsAreSpentAddedAndRefilledFromTheTrustedTime()
        {
            int heart, wait;
            GameData.GetHeart(out heart, out wait);
            Assert.Equal(Heart.HEART_MAX, heart);
            GameData.UseHeart();
            GameData.UseHeart();
            GameData.GetHeart(out heart, out wait);
            Assert.Equal(Heart.HEART_MAX - 2, heart);
            // After a heart is used, the wait for the next one is just under five minutes, in
            // seconds.
            Assert.InRange(wait, 290, 300);
            GameData.AddHeart(1);

            // A due time ten minutes ago refills two hearts; the same time under a wrong hash is not trusted.
            System.DateTime due = System.DateTime.Now.AddMinutes(-10);
            // The hash is computed over the time in a different field order from the string
            // StoreHeart saves.
            StoreHeart(1, due, Cryptography.Hash.ToHash(due.ToString("ffffssmmHHddMMyyyy")));
            GameData.GetHeart(out heart, out wait);
            // The stored count is 1, and ten minutes at one heart per five minutes adds 2.
            Assert.Equal(3, heart); // one heart for each five minutes passed
            GameData.UseHeart();
            StoreHeart(1, due, "0000");
            GameData.GetHeart(out heart, out wait);
            Assert.Equal(1, heart);
            // With a hash that does not match the stored time, the count stays at the stored 1 and
            // the wait starts a full period again.
            Assert.InRange(wait, 290, 300);
        }

        /// <summary>
        /// Writes the heart count and a two-element JSON array holding the due time, in invariant
        /// culture, and its hash. These are the two PlayerPrefs keys that GetHeart reads.
        /// </summary>
        static void StoreHeart(int heart, System.DateTime due, string hash)
        {
            PlayerPrefs.SetInt("currentHeart", heart);
            string time = due.ToString("yyyyMMddHHmmssffff", System.Globalization.CultureInfo.InvariantCulture);
            PlayerPrefs.SetString("currentHeartTime", Plugins.Json.JsonInterface.ObjectToJson(new[] { time, hash }));
        }

        [Fact]
        public void LevelResultKeepsBestStarsAndLowestTime()
        {
            GameData.init();
            // The arguments are zone, level, time, stars and a done flag. Level 3 gets three
            // results, and the assertions show the stored entry keeps the most stars and the
            // lowest time, not the latest.
            GameData.UpdateResult(0, 3, 42.7f, 2, true);
            GameData.UpdateResult(0, 3, 55f, 1, true);
            GameData.UpdateResult(0, 3, 30.2f, 3, true);
            // A result with the done flag false leaves the level not done.
            GameData.UpdateResult(0, 4, 10f, 3, false);
            GameData.GetDataFromZone(0);
            Assert.True(GameData.lvdone[3]);
            Assert.Equal(3, GameData.lvstar[3]);
            // The time of 30.2 is kept as 30 in besttime.
            Assert.Equal(30, GameData.besttime[3]);
            Assert.False(GameData.lvdone[4]);
        }

        [Fact]
        public void SkillsCapExpAndUpgradeForCoinsAndCharactersUnlock()
        {
            UserSkillData cha3 = null;
            UserSkillData.GetData(all => cha3 = all.First(d => d.playerId == PLAYERID.CHA003));
            Assert.Equal(0, cha3.currentLevel);
            cha3.AddExpAndSave(30, 20, null);
            // 30 exp is offered but totalExp ends at 20, the second argument.
            Assert.Equal(20, cha3.totalExp);

            bool ok = true;
            cha3.UpgradeAndSave(s => ok = s);
            Assert.True(ok); // level 1 costs nothing
            cha3.UpgradeAndSave(s => ok = s);
            Assert.False(ok); // no coins for level 2
            UserData user = User();
            user.coin = 1500;
            user.Save(null);
            cha3.UpgradeAndSave(s => ok = s);
            Assert.True(ok);
            UserSkillData.GetData(all => cha3 = all.First(d => d.playerId == PLAYERID.CHA003));
            Assert.Equal(2, cha3.currentLevel);
            UserData.Clear();
            // 1500 coins less the upgrade to level 2 leaves 500, so that level costs 1000.
            Assert.Equal(500u, User().coin);

            Assert.True(GameData.Islocked(PLAYERID.CHA004));
            GameData.SetCharUnlock(PLAYERID.CHA004, true);
            Assert.False(GameData.Islocked(PLAYERID.CHA004));
            bool unlocked = false;
            // The synchronous Islocked check and the callback IsCharUnlock agree after
            // SetCharUnlock.
            GameData.IsCharUnlock(PLAYERID.CHA004, u => unlocked = u);
            Assert.True(unlocked);
        }

        [Fact]
        public void EquipmentSlotsUnlockAndEquipPerCharacter()
        {
            Assert.Equal(EQ_HEAD.CL_NONE, GameData.GetHeadSlot(PLAYERID.CHA001));
            Assert.False(GameData.isUnlockHeadSlot(EQ_HEAD.CL_7));
            // Unlocked slots are shared by all characters, while SetHeadSlot and SetClotSlot equip
            // per character, so CHA001 keeps its empty slots.
            GameData.UnlockHeadSlot(EQ_HEAD.CL_7);
            GameData.UnlockHeadSlot(EQ_HEAD.CL_2);
            GameData.UnlockClothSlot(EQ_CLOTH.EQ_3);
            Assert.True(GameData.isUnlockHeadSlot(EQ_HEAD.CL_7));
            Assert.True(GameData.isUnlockClothSlot(EQ_CLOTH.EQ_3));
            Assert.False(GameData.isUnlockClothSlot(EQ_CLOTH.EQ_4));
            GameData.SetHeadSlot(PLAYERID.CHA003, EQ_HEAD.CL_7);
            GameData.SetClotSlot(PLAYERID.CHA003, EQ_CLOTH.EQ_3);
            Assert.Equal(EQ_HEAD.CL_7, GameData.GetHeadSlot(PLAYERID.CHA003));
            Assert.Equal(EQ_CLOTH.EQ_3, GameData.GetClotSlot(PLAYERID.CHA003));
            Assert.Equal(EQ_CLOTH.EQ_NONE, GameData.GetClotSlot(PLAYERID.CHA001));
        }

        [Fact]
        public void TranslationFollowsTheChosenLanguage()
        {
            GameData.SetLanguage(Language.EN);
            string english = GameData.GetTranslate("ALL TIME");
            Assert.False(string.IsNullOrEmpty(english));
            GameData.SetLanguage(Language.CNS);
            Assert.NotEqual(english, GameData.GetTranslate("ALL TIME"));
            // A key with no entry yields an empty string, not null or the key itself.
            Assert.Equal("", GameData.GetTranslate("no such key"));
        }

        [Fact]
        public void RequestsDecryptAndCheckTheirHash()
        {
            var request = new RequestLocal.LoginRequest("player01", "secret99");
            // The send string is Base64 ciphertext, and ToRequest decrypts it and checks a hash
            // over the body.
            string sent = request.GenerateSendString();
            var read = RequestLocal.BasicRequest.ToRequest<RequestLocal.LoginRequest>(sent);
            Assert.NotNull(read);
            Assert.Equal(request.sequence, read.sequence);
            // The altered body is validly re-encrypted, so the null result comes from the hash
            // check and not from decryption.
            string tampered = Cryptography.EnDeCryption.EncryptWithBase64(
                Cryptography.EnDeCryption.DecryptBase64(sent).Replace("\"player01\"", "\"player02\""));
            Assert.Null(RequestLocal.BasicRequest.ToRequest<RequestLocal.LoginRequest>(tampered));
        }
    }
}
