/*
 * On Escape, pauses the maze if one exists and shows a localised quit confirmation over the
 * topmost NGUI panel. Confirming quits the application; either answer dismisses the popup and
 * restores the earlier pause state. Only the first instance survives and is kept across scene
 * loads.
 */
using UnityEngine;
using Popup;

public class QuitHandler : MonoBehaviour {
	/// <summary>
	/// The first instance wins; duplicates from later scene loads destroy themselves in Start.
	/// </summary>
	static QuitHandler staticHandle;
	ConfirmPopup popup;
	void Start () {
		if(staticHandle == null){
			staticHandle = this;
			GameObject.DontDestroyOnLoad(this.gameObject);
		}else{
			Destroy(this.gameObject);
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Defaults to true, so if reading the pause state throws, the restore attempt uses true.
		bool inGamePause = true;
		// popup is cleared only in the result callback, so Escape cannot stack a second dialog.
		if(Input.GetKeyDown(KeyCode.Escape) && popup == null){
			try{
				inGamePause = MazeGenerator.instance.isPause();
				MazeGenerator.instance.Pause(true);
			}catch{}
			string content = string.Empty;
			switch(GameData.GetLanguage()){
			case Constant.Language.CN:
				content = "離開遊戲?";
				break;
			default:
				content = "Quit game?";
				break;
			}
			UIPanel[] panels = GameObject.FindObjectsOfType<UIPanel>();
			// Sorts by lowest layer first, and within a layer by highest depth first, so panels[0]
			// hosts the popup. With no UIPanel in the scene, panels[0] throws.
			System.Array.Sort(panels, delegate(UIPanel x, UIPanel y) {
				if(x.gameObject.layer == y.gameObject.layer){
					return -x.depth.CompareTo(y.depth);
				}else{
					return x.gameObject.layer.CompareTo(y.gameObject.layer);
				}
			});
			UIWidget[] panelWidgets = panels[0].GetComponentsInChildren<UIWidget>(true);
			System.Array.Sort(panelWidgets, delegate(UIWidget x, UIWidget y) {
				return -x.depth.CompareTo(y.depth);
			});
			popup = ConfirmPopup.Create(panels[0].gameObject,content,
			                            delegate(ConfirmPopup dialog, bool result){
				if(result){
					Application.Quit();
					dialog.Dismiss();
					popup = null;
				}else{							
					dialog.Dismiss();
					popup = null;
				}
				try{
					MazeGenerator.instance.Pause(inGamePause);
				}catch{}
			},delegate(PopupDialog dialog) {
				GameObject.Destroy(dialog.gameObject);
			});
			UIWidget[] activeWidgets = popup.GetComponentsInChildren<UIWidget>(true);
			System.Array.ForEach(activeWidgets,delegate(UIWidget widget) {
				// Offsets every popup widget by the host's highest widget depth so the popup draws
				// above it. For example, a host maximum of 40 turns popup depth 2 into 42.
				widget.depth += panelWidgets[0].depth;
			});
			//check is rendtertexture
			Camera parentCamera = null;
			Transform parentTran = panels[0].transform;
			// Walks up from the host panel to the nearest ancestor camera that draws to the screen
			// rather than to a render texture, so the anchor can centre the popup on that camera.
			while(parentTran!=null){
				parentCamera = parentTran.GetComponent<Camera>();
				if(parentCamera!=null && parentCamera.targetTexture == null){
					break;
				}
				parentTran = parentTran.parent;
			}
			if(parentCamera!=null){
				UIAnchor anchor = popup.gameObject.AddComponent<UIAnchor>();
				anchor.uiCamera = parentCamera;
				anchor.side = UIAnchor.Side.Center;
				anchor.runOnlyOnce = false;
			}
		}
	}
}
