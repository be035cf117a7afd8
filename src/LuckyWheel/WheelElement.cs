/*
 * A lucky-wheel slot that shows one reward (a clothing or head equipment texture, an item sprite
 * or a heart) plus an optional count. A reward setter given a real value sets the other reward
 * kinds to none through their own setters, so only one reward stays visible. The slot's index is
 * read from its GameObject name.
 */
using System;
using UnityEngine;

namespace LuckyWheel
{
	public class WheelElement : MonoBehaviour
	{
		public int index { get; private set; }

		public bool isItem { get; private set; }

		public bool isEq { get; private set; }

		public EQ_CLOTH eqCloth
		{
			get
			{
				return this._eqCloth;
			}
			set
			{
				this._eqCloth = value;
				if (this._eqCloth == EQ_CLOTH.EQ_NONE)
				{
					this.textureEq.mainTexture = null;
					if (this.eqHead == EQ_HEAD.CL_NONE)
					{
						this.isEq = false;
					}
				}
				else
				{
					// Setting eqHead to none here runs the head setter's empty branch, which nulls
					// the shared texture, so the load below must come after these resets. isEq
					// stays true because _eqCloth is already non-empty when that branch checks it.
					this.isEq = true;
					this.eqHead = EQ_HEAD.CL_NONE;
					this.item = Constant.ITEMID.ITEM_NONE;
					this.isHeart = false;
					Texture mainTexture = Resources.Load<Texture>(string.Format("UI/Equipment/{0}", this.eqCloth.ToString()));
					this.textureEq.mainTexture = mainTexture;
					this.textureEq.depth = 33;
					this.textureEq.color = Color.white;
				}
			}
		}

		public EQ_HEAD eqHead
		{
			get
			{
				return this._eqHead;
			}
			set
			{
				this._eqHead = value;
				if (this._eqHead == EQ_HEAD.CL_NONE)
				{
					this.textureEq.mainTexture = null;
					if (this.eqCloth == EQ_CLOTH.EQ_NONE)
					{
						this.isEq = false;
					}
				}
				else
				{
					// Same order as the clothing setter: the clothing setter's empty branch nulls
					// the shared texture, so the head texture is loaded only after the resets.
					this.isEq = true;
					this.eqCloth = EQ_CLOTH.EQ_NONE;
					this.item = Constant.ITEMID.ITEM_NONE;
					this.isHeart = false;
					Texture mainTexture = Resources.Load<Texture>(string.Format("UI/Equipment/{0}", this.eqHead.ToString()));
					this.textureEq.mainTexture = mainTexture;
					this.textureEq.depth = 33;
					this.textureEq.color = Color.white;
				}
			}
		}

		public Constant.ITEMID item
		{
			get
			{
				return this._item;
			}
			set
			{
				this._item = value;
				if (this._item == Constant.ITEMID.ITEM_NONE)
				{
					this.isItem = false;
					this.spriteItem.atlas = null;
					this.spriteItem.name = null;
					this.spriteItem.gameObject.SetActive(false);
				}
				else
				{
					this.isItem = true;
					this.eqCloth = EQ_CLOTH.EQ_NONE;
					this.eqHead = EQ_HEAD.CL_NONE;
					this.isHeart = false;
					// The item's prefab replaces the current sprite. A copy is added under the
					// same parent and given the old sprite's position, rotation and scale, then
					// the old object is destroyed and spriteItem points at the new copy.
					UISprite itemPrefab = Resources.Load<UISprite>(string.Format("prefabs/Item/{0}", this.item.ToString()));
					UISprite itemSprite = NGUITools.AddChild(this.spriteItem.transform.parent.gameObject, itemPrefab.gameObject).GetComponent<UISprite>();
					itemSprite.transform.position = this.spriteItem.transform.position;
					itemSprite.transform.rotation = this.spriteItem.transform.rotation;
					itemSprite.transform.localScale = this.spriteItem.transform.localScale;
					UnityEngine.Object.Destroy(this.spriteItem.gameObject);
					this.spriteItem = itemSprite;
					this.spriteItem.depth = 31;
					this.spriteItem.gameObject.SetActive(true);
					this.spriteItem.color = Color.white;
				}
			}
		}

		public bool isHeart
		{
			get
			{
				return this._isHeart;
			}
			set
			{
				// The field is set before the check because the getter is read below. Setting the
				// other rewards to none only hides their visuals and never changes the heart flag.
				this._isHeart = value;
				if (this.isHeart)
				{
					this.eqCloth = EQ_CLOTH.EQ_NONE;
					this.eqHead = EQ_HEAD.CL_NONE;
					this.item = Constant.ITEMID.ITEM_NONE;
				}
				this.spriteHeart.gameObject.SetActive(this.isHeart);
				this.spriteHeart.color = Color.white;
			}
		}

		public int amount
		{
			get
			{
				return this._amount;
			}
			set
			{
				this._amount = value;
				// Counts of 0 or 1 show no number. A count of 3, for example, shows the x sign and
				// the sprite named no_3, resized to its native pixel size.
				if (this.amount <= 1)
				{
					this.spriteX.gameObject.SetActive(false);
					this.spriteAmount.gameObject.SetActive(false);
				}
				else
				{
					this.spriteX.gameObject.SetActive(true);
					this.spriteX.color = Color.white;
					this.spriteAmount.gameObject.SetActive(true);
					this.spriteAmount.color = Color.white;
					this.spriteAmount.spriteName = string.Format("no_{0}", this.amount);
					this.spriteAmount.MakePixelPerfect();
				}
			}
		}

		private void Awake()
		{
			try
			{
				// A name such as Slot_4 gives index 4, read from the text between the first and
				// second underscore. A name with no underscore, or with non-numeric text there,
				// throws; the exception is swallowed and index stays 0.
				this.index = int.Parse(base.name.Split(new char[]
				{
					'_'
				})[1]);
			}
			catch
			{
			}
		}

		public void RemoveCollider()
		{
			this.colliderNail.enabled = false;
		}

		[SerializeField]
		private UISprite spriteItem;

		[SerializeField]
		private UISprite spriteHeart;

		[SerializeField]
		private UITexture textureEq;

		[SerializeField]
		private UISprite spriteX;

		[SerializeField]
		private UISprite spriteAmount;

		[SerializeField]
		private Collider2D colliderNail;

		private EQ_CLOTH _eqCloth;

		private EQ_HEAD _eqHead;

		private Constant.ITEMID _item;

		private bool _isHeart;

		private int _amount;
	}
}
