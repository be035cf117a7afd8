/*
 * Extends the shop cell with a stage label that shows Complete when the saved flag for the stage
 * before this one is 1, and otherwise a prompt to reach the stage.
 */
using UnityEngine;


namespace Shop
{
	public class ShopLongItemUi : ShopItemShortUi
	{
		[SerializeField]
		private UILabel labelStage;

		public int stage {
			get {
				return _stage;
			}
			set {
				_stage = value;
				if (PlayerPrefs.GetInt ("lvdoneserverdata" + (stage - 1), 0) == 1) {
					labelStage.text = "Complete";
				} else {
					labelStage.text = string.Format ("Reach\nStage {0}", stage);			
				}
			}
		}

		private int _stage;

	}

}
