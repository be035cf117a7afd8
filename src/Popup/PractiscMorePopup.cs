/*
 * Popup showing one text with an OK button that dismisses it; Create instantiates the prefab under
 * a parent, sets the text, subscribes the caller's callback and lifts its depths above the scene.
 */
using UnityEngine;


namespace Popup
{
	public class PractiscMorePopup : PopupDialog
	{
		[SerializeField]
		private UILabel l_text;
		
		private void ButtonOK(GameObject gO)
		{
			Dismiss();	
		}
		
		public static PractiscMorePopup Create (GameObject parent, string text, DialogDidDismissDelegate dismissCallback)
		{
			GameObject prefab = Resources.Load<GameObject>( "UI/Popup/popup_practiseMore" );
			GameObject go = NGUITools.AddChild( parent, prefab );
			PractiscMorePopup instance = go.GetComponent<PractiscMorePopup>();
			
			instance.l_text.text = text;
			instance.dismissCallback += dismissCallback;
	
			NormalizeDepths(instance);
			
			return instance;
		}
	}
}
