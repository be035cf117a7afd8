/*
 * A test scene that can wipe saved preferences, then opens the backpack with its shop tutorial and
 * destroys it when it closes.
 */
using System;
using BackpackModule;
using Plugins.FBConnect;
using Popup;
using UnityEngine;

public class UiTestScene : MonoBehaviour
{
	private void Start()
	{
		if (this.clearData)
		{
			PlayerPrefs.DeleteAll();
			PlayerPrefs.Save();
		}
		Backpack.CreateWithShopTutorial(this.parent, delegate(Backpack bp)
		{
			UnityEngine.Object.Destroy(bp.gameObject);
		});
	}

	private void Update()
	{
	}

	public GameObject parent;

	public bool clearData;

	/// <summary>
	/// Closing an Ask request popup opens a Message popup under the same parent, and closing that
	/// reopens Ask. Each Ask close logs the current heart count.
	/// </summary>
	private static PopupDialog.DialogDidDismissDelegate askCallback = delegate(PopupDialog dialog)
	{
		int heart;
		int second;
		GameData.GetHeart(out heart, out second);
		FbRequestPopup.Create(dialog.transform.parent.gameObject, FbRequestPopup.PopupType.Message, UiTestScene.messageCallback);
		UnityEngine.Object.Destroy(dialog.gameObject);
		Debug.LogWarning("have heart: " + heart);
	};

	private static PopupDialog.DialogDidDismissDelegate messageCallback = delegate(PopupDialog dialog)
	{
		FbRequestPopup.Create(dialog.transform.parent.gameObject, FbRequestPopup.PopupType.Ask, UiTestScene.askCallback);
		UnityEngine.Object.Destroy(dialog.gameObject);
	};
}
