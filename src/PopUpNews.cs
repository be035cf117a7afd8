/*
 * Fetches a language-specific news text from a web server when the popup starts, grants a free
 * head or cloth item and an add-on background named in the response's first ten characters, and
 * shows the rest in a label. A granted item is kept in freeitem so that the next ButtonCancel
 * press shows a reward popup instead of closing. That reward popup is told to call freeitemdone,
 * which shows the scroll view again, and a later press with freeitem cleared destroys this popup.
 */
using UnityEngine;
using System.Collections;
using Popup;

public class PopUpNews : MonoBehaviour {

	public UILabel		content;
	public UIScrollView	uiscr;
	private string 		freeitem;
	/// <summary>
	/// Base URL built from the NEWS_SERVER_HOST environment variable; every request in Start
	/// appends a script name to it.
	/// </summary>
	private string 		hostip = "http://" + (System.Environment.GetEnvironmentVariable("NEWS_SERVER_HOST") ?? "game-news.example") + "/";

	public static PopUpNews instance = null;
	void Awake(){
		if( instance != null )
			DestroyObject( gameObject );
		
		instance = this;
		
		MainMenuHandler.friststart = false;
	}

	IEnumerator Start () {
		// The language picks the news script, and a known user id is sent as the n query
		// parameter, e.g. CN with user id 42 gives news_cn.php?n=42.
		string url = hostip + "news_cns.php";
		switch (GameData.GetLanguage())
		{
		case Constant.Language.CNS:
			if (LocalData.UserData.HaveUserId())
			{
				url = hostip + "news_cns.php?n=" + LocalData.UserData.UserId();
			}
			else {
				url = hostip + "news_cns.php";
			}
			break;
		case Constant.Language.CN:
			if (LocalData.UserData.HaveUserId())
			{
				url = hostip + "news_cn.php?n=" + LocalData.UserData.UserId();
			} 
			else 
			{
				url = hostip + "news_cn.php";
			}
			break;
		default:
			if (LocalData.UserData.HaveUserId()) 
			{
				url = hostip + "news_en.php?n=" + LocalData.UserData.UserId();
			} 
			else 
			{
				url = hostip + "news_en.php";
			}
			break;
		}

		Debug.Log( url );
		WWW www = new WWW( url );
		yield return www;
		string result = www.text;
		// Responses shorter than ten characters are ignored and leave the label as it is; longer
		// ones carry a five-character item code, then a five-character background name, then the
		// news text.
		if (www.text.Length >= 10)
		{
			string	code = result.Substring( 0, 5 );
			
			// An item code is H or C plus four digits, e.g. H0012 gives head id 12; ids above 27
			// are skipped, and a slot that is already unlocked grants nothing and leaves freeitem
			// unset.
			if (code[0] == 'H' || code[0] == 'C' )
			{
				int	equipmentId = 0;
				
				if( int.TryParse( code.Substring( 1,4 ), out equipmentId ))
				{
					if( equipmentId <= 27 )
					{
						if( code[0] == 'H' && !GameData.isUnlockHeadSlot( (EQ_HEAD) equipmentId ) )
						{
							GameData.UnlockHeadSlot( (EQ_HEAD) equipmentId );
							freeitem = code;
						}
						
						if( code[0] == 'C' && !GameData.isUnlockClothSlot( (EQ_CLOTH) equipmentId ) )
						{
							GameData.UnlockClothSlot( (EQ_CLOTH) equipmentId );
							freeitem = code;
						}
					}
				}
			}
			
			
			code = result.Substring( 5, 5 );		
			GameObject addonBg = (GameObject)Resources.Load("AddonBG/" + code );
			if( addonBg != null )
			{
				// The last added background name is kept in PlayerPrefs, so a background is added
				// only when its name differs from the stored one.
				if( PlayerPrefs.GetString( "ADDBG", string.Empty ).Equals( code ) == false )
				{
					NGUITools.AddChild( transform.parent.gameObject, addonBg );
					PlayerPrefs.SetString( "ADDBG", code );
				}
			}
			
				
			result = result.Remove(0,10);
			content.text = result;
		}
	}

	void freeitemdone()
	{
		uiscr.gameObject.SetActive( true );
	}
	
	void	ShowEQCLOTHPopUp( EQ_CLOTH ecloth )
	{
		if( ecloth == EQ_CLOTH.EQ_NONE )
			return;
		
		GameObject 	eventObj = (GameObject)Resources.Load("prefabs/event/popup_reward" );
		GameObject 	popupObj = NGUITools.AddChild(this.gameObject, eventObj );
		EventPopUp	epop = popupObj.GetComponentInChildren<EventPopUp>();
		
		epop.callbackobj = gameObject;
		epop.function = "freeitemdone";
		
		// The name label is filled only when GetData runs this callback and an item with a
		// matching id is found.
		EqClothData.GetData((EqClothData[] items) => {
			foreach (EqClothData data in items){
				if(data.id == ecloth ){
					epop.tutorialtext.text = data.name;
					break;
				}
			}
		});
		
		epop.SetItem( ecloth );
		Destroy( epop.itemicon );
	}
	void	ShowEQPopUp( EQ_HEAD eqhead )
	{
		if( eqhead == EQ_HEAD.CL_NONE )
			return;
		
		GameObject 	eventObj = (GameObject)Resources.Load("prefabs/event/popup_reward" );
		GameObject 	popupObj = NGUITools.AddChild(this.gameObject, eventObj );
		EventPopUp	epop = popupObj.GetComponentInChildren<EventPopUp>();
		
		epop.callbackobj = gameObject;
		epop.function = "freeitemdone";
		
		EqHeadData.GetData((EqHeadData[] items) => {
			foreach (EqHeadData data in items){
				if(data.id == eqhead ){
					epop.tutorialtext.text = data.name;
					break;
				}
			}
		});
		
		epop.SetItem( eqhead );
		Destroy( epop.itemicon );
	}
	
	// POPUP events.
	void ButtonCancel()
	{
		if( freeitem != null )
		{
			int 	equipmentId = 0;
			
			if( int.TryParse(freeitem.Substring( 1, 4 ), out equipmentId ))
			{
				uiscr.gameObject.SetActive( false );
				
				if( freeitem[0] == 'H' )
					ShowEQPopUp( (EQ_HEAD) equipmentId );
					
				if( freeitem[0] == 'C' )
					ShowEQCLOTHPopUp( (EQ_CLOTH) equipmentId );
					
				freeitem = null;
			}
		}
		else
		{
			DestroyObject( this.gameObject );
			instance = null;
		}
	}
}
