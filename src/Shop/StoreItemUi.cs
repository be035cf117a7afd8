/*
 * Builds a shop cell for one store entry. SetStoreData swaps any earlier icon for a new sprite
 * from the store atlas, then fills in the price, the coin-count name and the discount badge.
 * ButtonClicked sends the cell to every callback added through SetButtonResponse.
 */
using UnityEngine;

namespace Shop {
	public class StoreItemUi : MonoBehaviour {

		[SerializeField]
		protected UISprite spriteItemBg;
		[SerializeField]
		protected UILabel labelName;
		[SerializeField]
		protected UILabel labelCost;

		public string itemName {
			get {
				return labelName.text;
			}
			protected set {
				labelName.text = value;
			}
		}
		public string cost {
			get {
				return labelCost.text;				
			}
			private set {
				labelCost.text = value;				
			}
		}

		public LocalData.StoreData data{get;private set;}

		[SerializeField]
		private UILabel lableDiscount;

		[SerializeField]
		private GameObject goDiscount;


		protected GameObject goItem;

		/// <summary>
		/// This starts as a no-op, so Invoke never needs a null check. SetButtonResponse adds to it
		/// rather than replacing it, so each call adds one more listener.
		/// </summary>
		System.Action<StoreItemUi> buttonResponse = obj => {};
		public virtual void SetStoreData(LocalData.StoreData data)
		{
			this.data = data;
			// Without this, a cell that is set up twice would stack a second icon on the first.
			if(goItem != null) Destroy(goItem);
			var atlas = Resources.Load<UIAtlas>("UI/Store/Store");
			var icon = NGUITools.AddChild<UISprite>(spriteItemBg.gameObject);
			icon.atlas = atlas;
			switch(data.idIndex)
			{
			case 8:
				icon.spriteName = "it_starter_pack";
				break;
			case 9:
				icon.spriteName = "it_escape_card";
				break;
			default:
				icon.spriteName = "coin_1";
				break;
			}
			// The icon fills 80% of the background, rounded up. A 101-pixel background gives 80.8,
			// so the icon is 81 pixels.
			icon.width = Mathf.CeilToInt(spriteItemBg.width * 0.8f);
			icon.height = Mathf.CeilToInt(spriteItemBg.height * 0.8f);
			icon.depth = spriteItemBg.depth + 1;
			goItem = icon.gameObject;
			cost = data.price;
			// Only entries with coins replace the name. For example, 1234567 coins reads
			// "1,234,567".
			if(data.coin > 0)
				itemName = string.Format("{0:#,###,##0}", data.coin);
			if (data.discount == 0)
				goDiscount.SetActive(false);
			else if (data.idIndex == 7)
				lableDiscount.text = string.Format("Best\nvalue!");
			else
				lableDiscount.text = string.Format("{0}%\nOFF", data.discount);
		}

		public void SetButtonResponse(System.Action<StoreItemUi> callback)
		{
			buttonResponse += callback;
		}

		private void ButtonClicked(GameObject buttonObj)
		{
			buttonResponse.Invoke(this);
		}
	}
	
}
