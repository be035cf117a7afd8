using UnityEngine;

public class DebugItem : MonoBehaviour {
	public Constant.ITEMID itemid_;
	public Constant.ITEMID olditemid_;
	public SpriteRenderer itemsp;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {

			// The sprite is only reloaded when the ID changes, so editing itemid_ in the inspector
			// updates the icon.
			if (itemid_ != olditemid_) {
				// The sprite name uses the raw enum value. Example: 5 gives "it_5". With no match,
				// the sprite becomes null.
				int itemNumber = (int)itemid_;

				Sprite[] targetSprite = Resources.LoadAll<Sprite>("UI/icons/it_icons");	
				itemsp.sprite = System.Array.Find< Sprite >( targetSprite, (sprite)=> sprite.name == string.Format("it_{0}" , itemNumber  ) );

				olditemid_ = itemid_;


			}
	}
}
