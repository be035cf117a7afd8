/*
 * Adds a description label to the shop cell. After the base setup, index 8 gets translated
 * starter-pack text, and index 9 takes its name and description from the IT103 entry of the item
 * list.
 */
using UnityEngine;

namespace Shop {
	public class StoreItemLongUi : StoreItemUi {
		[SerializeField]
		private UILabel labelDesc;
		protected string desc {
			get {
				return labelDesc.text;				
			}
			set {
				labelDesc.text = value;				
			}
		}
		public override void SetStoreData (LocalData.StoreData data)
		{
			base.SetStoreData (data);
			switch(data.idIndex)
			{
			case 8:
				itemName = GameData.GetTranslate("starter pack");
				desc = GameData.GetTranslate("starter pack contain");
				break;
			case 9:
				// The name and description keep the base values until this asynchronous callback
				// runs.
				ItemListData.GetItemList( items =>
				                         {
					var item = System.Array.Find(items, entry => entry.itemId == Constant.ITEMID.IT103);
					itemName = item.name;
					desc = item.function;
				});
				break;
			}
		}
	}
}
