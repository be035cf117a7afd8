using UnityEngine;

/// <summary>
/// Speech bubble or event popup. A click sends function to callbackobj and, with autodes, closes
/// the popup; callers that keep it open to show the next line set autodes to false.
/// </summary>
public class EventPopUp : MonoBehaviour
{
	public UILabel tutorialtext;
	public UISprite headiconL;
	public UISprite headiconR;
	public GameObject itemicon;
	public GameObject callbackobj;
	public string function = "StartLvEvent";
	public bool autodes = true;

	void OnClick()
	{
		if (callbackobj != null)
		{
			callbackobj.SendMessage(function, SendMessageOptions.DontRequireReceiver);
		}
		if (autodes)
		{
			Destroy(gameObject);
		}
	}

	public void SetItem(EQ_CLOTH item)
	{
		ShowItem(item.ToString());
	}

	public void SetItem(EQ_HEAD item)
	{
		ShowItem(item.ToString());
	}

	/// <summary>
	/// itemicon only marks the place: the equipment texture is added beside it with the same
	/// position, size and depth, so the caller may remove the placeholder.
	/// </summary>
	void ShowItem(string name)
	{
		UIWidget place = itemicon.GetComponent<UIWidget>();
		UITexture tex = NGUITools.AddChild<UITexture>(itemicon.transform.parent.gameObject);
		tex.transform.localPosition = itemicon.transform.localPosition;
		tex.width = place.width;
		tex.height = place.height;
		tex.depth = place.depth;
		// The texture path is the enum name under UI/Equipment, as in the backpack.
		tex.mainTexture = Resources.Load<Texture>(string.Format("UI/Equipment/{0}", name));
	}
}
