using System.Linq;
using Constant;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class DataLayerTests : GameTest
    {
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
            UserItemData.AddItemData(ITEMID.IT001, s => ok = s);
            UserItemData.AddItemData(ITEMID.IT001, s => ok &= s);
            UserItemData.AddItemData(ITEMID.IT002, s => ok &= s);
            Assert.True(ok);
            Assert.Equal(3, Items().Length);

            UserItemData.DeleteItem(ITEMID.IT002, s => ok = s);
            Assert.True(ok);
            Assert.DoesNotContain(Items(), i => i.itemType == ITEMID.IT002);
            UserItemData.DeleteItem(ITEMID.IT002, s => ok = s);
            Assert.False(ok);

            ItemListData price = null;
            ItemListData.GetItemList(list => price = list.First(i => i.itemId == ITEMID.IT001));
            ok = false;
            UserItemData.SellItems(new[] { ITEMID.IT001, ITEMID.IT001 }, s => ok = s);
            Frames(2);
            Assert.True(ok);
            UserItemData.Clear();
            Assert.Empty(Items());
            UserData.Clear();
            Assert.True(price.soldValue > 0);
            Assert.Equal((uint)(price.soldValue * 2), User().coin);
        }
    }
}
