/*
 * A shop list cell that shows a name, a description, a cost and one icon: an item prefab, a
 * clothing or head texture, or the heart sprite. Setting a real value of one kind first resets the
 * other three kinds, destroys the current icon in goItem, and puts the new icon under the
 * background sprite. Passing a kind's none value only clears that kind's flag and id. A click
 * passes this cell to every callback added with SetButtonResponse.
 */
using UnityEngine;
using System;

namespace Shop
{
	public class ShopItemShortUi : MonoBehaviour
	{
		[SerializeField]
		protected UISprite spriteItemBg;
		[SerializeField]
		protected UILabel labelName;
		[SerializeField]
		protected UILabel labelDesc;
		[SerializeField]
		protected UILabel labelCost;
	
		protected GameObject goItem;
	
		public string itemName {
			get {
				return labelName.text;
			}
			set {
				labelName.text = value;
			}
		}
		public string desc {
			get {
				return labelDesc.text;
			}
			set {
				labelDesc.text = value;
			}
		}

		public int cost {
			get {
				// Reads the number back from the label text, so text that is not a number yields
				// 0.
				int parsed = 0;
				int.TryParse (labelCost.text, out parsed);
				return parsed;			
			}
			set {
				labelCost.text = value.ToString ();	
			}
		}

		public bool isItem{ get; protected set; }

		public bool isCloth{ get; protected set; }

		public bool isHead{ get; protected set; }

		public bool isHeart{ get; protected set; }

		public Constant.ITEMID itemId{ get; protected set; }

		public EQ_CLOTH clothId{ get; protected set; }

		public EQ_HEAD headId{ get; protected set; }

		public void SetItemId (Constant.ITEMID itemId)
		{
			// The none branch leaves goItem alone, which is what lets the other setters call it as
			// a reset without recursing back.
			if (itemId == Constant.ITEMID.ITEM_NONE) {
				this.isItem = false;
				this.itemId = itemId;
			} else {

				SetClothId (EQ_CLOTH.EQ_NONE);
				SetHeadId (EQ_HEAD.CL_NONE);
				SetHeart (false);
			
				UnityEngine.Object.Destroy (goItem);			
				// The prefab path is built from the enum's name, so each item id needs a prefab of
				// that name under prefabs/Item.
				GameObject prefab = Resources.Load<GameObject> (string.Format ("prefabs/Item/{0}", itemId));
				goItem = NGUITools.AddChild (spriteItemBg.gameObject, prefab);
				this.isItem = true;
				this.itemId = itemId;

			}

		}
		public void SetClothId (EQ_CLOTH clothId)
		{
			if (clothId == EQ_CLOTH.EQ_NONE) {
				this.isCloth = false;
				this.clothId = clothId;
			} else {

				SetItemId (Constant.ITEMID.ITEM_NONE);
				SetHeadId (EQ_HEAD.CL_NONE);
				SetHeart (false);	
			
				UnityEngine.Object.Destroy (goItem);

				// Texture icons take 90% of the background's size, rounded up, and sit one depth
				// above it so they draw on top.
				UITexture texture = NGUITools.AddChild<UITexture> (spriteItemBg.gameObject);
				texture.width = Mathf.CeilToInt(0.9f * spriteItemBg.width);
				texture.height = Mathf.CeilToInt(0.9f * spriteItemBg.height);
				texture.depth = spriteItemBg.depth + 1;
				texture.mainTexture = Resources.Load<Texture>(string.Format("UI/Equipment/{0}", clothId));

				this.goItem = texture.gameObject;
				this.isCloth = true;
				this.clothId = clothId;
			}
		}
		public void SetHeadId (EQ_HEAD headId)
		{
			if (headId == EQ_HEAD.CL_NONE) {
				this.isHead = false;
				this.headId = headId;
			} else {
			
				SetItemId (Constant.ITEMID.ITEM_NONE);
				SetClothId (EQ_CLOTH.EQ_NONE);
				SetHeart (false);
			
				UnityEngine.Object.Destroy (goItem);

				UITexture texture = NGUITools.AddChild<UITexture> (spriteItemBg.gameObject);
				texture.width = Mathf.CeilToInt(0.9f * spriteItemBg.width);
				texture.height = Mathf.CeilToInt(0.9f * spriteItemBg.height);
				texture.depth = spriteItemBg.depth + 1;
				texture.mainTexture = Resources.Load<Texture>(string.Format("UI/Equipment/{0}", headId));

				this.goItem = texture.gameObject;
				this.isHead = true;
				this.headId = headId;
			}
		}
		public void SetHeart (bool heart)
		{
			if (heart == false) {
				this.isHeart = false;
			} else {
				SetItemId (Constant.ITEMID.ITEM_NONE);
				SetClothId (EQ_CLOTH.EQ_NONE);
				SetHeadId (EQ_HEAD.CL_NONE);
			
				UnityEngine.Object.Destroy (goItem);

				// The heart sprite is sized to 80% of the background, rounded up.
				var atlas = Resources.Load<UIAtlas>("UI/icons/it_icons");
				var icon = NGUITools.AddChild<UISprite>(spriteItemBg.gameObject);
				icon.atlas = atlas;
				icon.spriteName = string.Format("{0}", "heart");
				icon.width = Mathf.CeilToInt(0.8f * spriteItemBg.width);
				icon.height = Mathf.CeilToInt(0.8f * spriteItemBg.height);
				icon.depth = spriteItemBg.depth + 1;

				this.goItem = icon.gameObject;
				this.isHeart = true;            
			}
		}

		/// <summary>
		/// Starts as an empty lambda so the call in ButtonClicked never finds it null.
		/// </summary>
		private Action<ShopItemShortUi> buttonResponse = (ShopItemShortUi obj) =>
			{

			};

		public void SetButtonResponse (Action<ShopItemShortUi> callback)
		{
			// Appends rather than replaces, so calling this twice makes a click run both
			// callbacks.
			buttonResponse += callback;
		}

		private void ButtonClicked (GameObject buttonObj)
		{
			buttonResponse (this);
		}
	}
}
