using UnityEngine;
using System.Collections;
using Popup;

public class PopUpNews : MonoBehaviour {

	public UILabel		content;
	public UIScrollView	uiscr;
	private string 		freeitem;
	private string 		hostip = "http://" + (System.Environment.GetEnvironmentVariable("NEWS_SERVER_HOST") ?? "game-news.example") + "/";

	public static PopUpNews instance = null;
	void Awake(){
		if( instance != null )
			DestroyObject( gameObject );
		
		instance = this;
		
		MainMenuHandler.friststart = false;
	}

	IEnumerator Start () {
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
		if (www.text.Length >= 10)
		{
			string	sz = result.Substring( 0, 5 );
			
			if (sz[0] == 'H' || sz[0] == 'C' )
			{
				int	ret = 0;
				
				if( int.TryParse( sz.Substring( 1,4 ), out ret ))
				{
					if( ret <= 27 )
					{
						if( sz[0] == 'H' && !GameData.isUnlockHeadSlot( (EQ_HEAD) ret ) )
						{
							GameData.UnlockHeadSlot( (EQ_HEAD) ret );
							freeitem = sz;
						}
						
						if( sz[0] == 'C' && !GameData.isUnlockClothSlot( (EQ_CLOTH) ret ) )
						{
							GameData.UnlockClothSlot( (EQ_CLOTH) ret );
							freeitem = sz;
						}
					}
				}
			}
			
			
			sz = result.Substring( 5, 5 );		
			GameObject tObj = (GameObject)Resources.Load("AddonBG/" + sz );
			if( tObj != null )
			{
				if( PlayerPrefs.GetString( "ADDBG", string.Empty ).Equals( sz ) == false )
				{
					GameObject bg = NGUITools.AddChild( transform.parent.gameObject, tObj );
					PlayerPrefs.SetString( "ADDBG", sz );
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
		GameObject 	t1 = NGUITools.AddChild(this.gameObject, eventObj );
		EventPopUp	epop = t1.GetComponentInChildren<EventPopUp>();
		
		epop.callbackobj = gameObject;
		epop.function = "freeitemdone";
		
		EqClothData.GetData((EqClothData[] items) => {
			foreach (EqClothData mItem in items){
				if(mItem.id == ecloth ){
					epop.tutorialtext.text = mItem.name;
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
		GameObject 	t1 = NGUITools.AddChild(this.gameObject, eventObj );
		EventPopUp	epop = t1.GetComponentInChildren<EventPopUp>();
		
		epop.callbackobj = gameObject;
		epop.function = "freeitemdone";
		
		EqHeadData.GetData((EqHeadData[] items) => {
			foreach (EqHeadData mItem in items){
				if(mItem.id == eqhead ){
					epop.tutorialtext.text = mItem.name;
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
			int 	ent = 0;
			
			if( int.TryParse(freeitem.Substring( 1, 4 ), out ent ))
			{
				uiscr.gameObject.SetActive( false );
				
				if( freeitem[0] == 'H' )
					ShowEQPopUp( (EQ_HEAD) ent );
					
				if( freeitem[0] == 'C' )
					ShowEQCLOTHPopUp( (EQ_CLOTH) ent );
					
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
