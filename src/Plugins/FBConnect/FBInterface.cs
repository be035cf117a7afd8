/*
 * Static facade over the Facebook Unity SDK, bound to the one scene instance that Awake stores.
 * InitPrivate runs FB.Init at most once and queues callers until it completes. Login runs after
 * init, checks the user_friends permission through the permissions endpoint, and logs out and
 * retries when the permission is missing. Each Get, Send and Delete method needs an existing login
 * and answers its callback once: with parsed data on success, or with an empty array, null or
 * false on error, parse failure or no login. Every public method wraps its callback in a no-op
 * delegate, so passing null is allowed.
 */
using UnityEngine;
using Facebook;
using Plugins;
using Plugins.Json;

namespace Plugins.FBConnect{
public class FBInterface : MonoBehaviour
{
    public delegate void DeleteAppRequestDelegate(bool success);

    public delegate void FriendListDelegate(FBFriend[] friends);

    public delegate void GetAppRequestDelegate(FBAppRequest[] requests);

    public delegate void GetUserProfileDelegate(FBFriend profile);

    public delegate void InvitableFriendListDelegate(FBInvitableFriend[] friends);

    public delegate void LoginDelegate(bool success);

    public delegate void SendAppRequestDelegate(bool success);

    /// <summary>
    /// Set only in Awake. Every static method dereferences it, so calling one before Awake throws
    /// NullReferenceException.
    /// </summary>
    private static FBInterface instance;

    /// <summary>
    /// Joined with commas for FB.Login, then checked entry by entry in GetPermission.
    /// </summary>
    private readonly string[] PERMISSION_STR = new string[]{
		"user_friends"
	};
    private delegate void PermissionDelegate(bool success);
    /// <summary>
    /// Becomes true only once FB.Init's callback has run. Until then, initWaiting collects every
    /// delegate that must run after init.
    /// </summary>
    private bool isInit;
    private global::Facebook.InitDelegate initWaiting;

    public FBInterface()
	{
    }

    private void Awake()
    {
        instance = this;
        isInit = false;
    }

    public static void Init()
    {
        // InitPrivate already puts OnInitComplete at the head of the chain, so this callback only
        // sets the flag a second time.
        instance.InitPrivate(instance.OnInitComplete);
    }

    public static bool IsLogin()
    {
        // Init may complete asynchronously, and FB.IsLoggedIn is read without waiting for it.
        Init();
		return FB.IsLoggedIn;
    }

    private void InitPrivate(global::Facebook.InitDelegate initCallback)
    {
        // Multicast delegates run in the order they were added, so isInit is set before the
        // caller's callback runs. Callbacks that call InitPrivate again therefore take the
        // synchronous branch.
        global::Facebook.InitDelegate def = this.OnInitComplete;
        def += initCallback;

        if (!this.isInit)
        {
            // Calls made while FB.Init is pending wait with the first and run when it completes.
            bool pending = this.initWaiting != null;
            this.initWaiting += def;
            if (!pending)
				FB.Init (delegate() {
					// The queue is copied and cleared before it is invoked, so anything added
					// during invocation is not run by this pass.
					global::Facebook.InitDelegate waiting = this.initWaiting;
					this.initWaiting = null;
					waiting();
				}, null, null);
        }
        else
        {
            // Already initialised: the chain runs synchronously inside this call.
            def();
        }
    }

    private void OnInitComplete()
    {
        this.isInit = true;
    }

    public static void Login(LoginDelegate callback){
        instance.InitPrivate(
        	delegate() {
	            instance.CallFBLogin(callback);
			});
    }
    /// <summary>
    /// When already logged in, only the permission is verified. When the permission is missing, the
    /// code logs out and restarts with the original callback; the user is now logged out, so this
    /// second pass goes through FB.Login.
    /// </summary>
    private void CallFBLogin(LoginDelegate callback)
    {
        LoginDelegate def = delegate(bool success) { };
        def += callback;
		if (FB.IsLoggedIn)
        {
            GetPermission(delegate(bool successPermission) {
                if (successPermission)
                {
                    def(successPermission);
                }
                else
                {
                    this.CallFBLogout();
                    this.CallFBLogin(callback);
                }
            });
            return;
        }
        // Builds a comma-separated list with the trailing comma stripped. For example,
        // {"user_friends"} becomes "user_friends,", then "user_friends".
        string permissionStr = string.Empty;
        foreach (string permission in PERMISSION_STR)
        {
            permissionStr += permission + ",";
        }
        if (permissionStr.Length > 0)
        {
            permissionStr = permissionStr.Substring(0, permissionStr.Length - 1);
        }

		FB.Login(permissionStr, delegate(FBResult result) {
			// A cancelled or failed dialog leaves FB.IsLoggedIn false, so success is false and the
			// permission check is skipped.
			bool success = true;
			success &= FB.IsLoggedIn;
            if (success)
            {
                GetPermission(delegate(bool successPermission) {
                    def(successPermission);
                });
            }
            else
            {
                def(success);
            }
        });
    }

    /// <summary>
    /// Asks the Graph API for the current user's permissions. Success needs no error, a successful
    /// parse and every entry of PERMISSION_STR granted.
    /// </summary>
    private void GetPermission(PermissionDelegate callback)
    {
        PermissionDelegate def = delegate(bool success) { };
        def += callback;
		if(FB.IsLoggedIn){
			FB.API(FB.UserId + "/permissions", Facebook.HttpMethod.GET, result => {				
				bool success = true;
				success &= string.IsNullOrEmpty(result.Error);
				if(success)
				{
					try{
                    FBPermission permissions = JsonInterface.JsonToObject<FBPermission>(result.Text);
                    foreach (string permission in PERMISSION_STR)
                    {
                        // The loop continues after a failure so that every missing permission gets
                        // logged.
                        success &= permissions.Granted(permission);
                        if (!permissions.Granted(permission))
                        {
                            Debug.Log("missing permission --- " + permission);
                        }
                    }
					}catch{
						Debug.Log("parse for permission error: ---- " + result.Text);
						success =false;
					}
                }
                def(success);
            });
		}else{
			def(false);
		}
    }

	private void CallFBLogout(){
		FB.Logout();
	}
    public static void GetFriendList(FriendListDelegate callback)
    {
        FriendListDelegate def = delegate(FBFriend[] friends) { };
        def += callback;
		// On any failure, the callback gets this empty array rather than null.
		FBFriend[] fbFriends = new FBFriend[0];
        if (FB.IsLoggedIn)
        {
			//be used for firendlist--only FRIEND IN LIST ,NOT EVERY FRIENDS
            FB.API("me/friends?fields=name,id,picture", Facebook.HttpMethod.GET, delegate(FBResult result)
            {
                if (!string.IsNullOrEmpty(result.Error))
                {
                    Debug.Log(result.Error);
                    def(fbFriends);
                }
                else
                {
                    try
                    {
                        FBFriendList list = JsonInterface.JsonToObject<FBFriendList>(result.Text);
                        def(list.data);
                    }
                    catch (System.Exception e)
                    {
                        Debug.LogError("retrieve fb friend----" + result.Text);
                        Debug.LogError(e);
                        def(fbFriends);
                    }
                }
            });
        }else{
            def(fbFriends);
        }
    }

    public static void GetInvitableFriendList(InvitableFriendListDelegate callback)
    {
		InvitableFriendListDelegate def = delegate(FBInvitableFriend[] friends) { };
        def += callback;
		FBInvitableFriend[] fbFriends = new FBInvitableFriend[0];
        if (FB.IsLoggedIn)
        {
			//be used for invitable friendlist. must return the app's friendlist(friend who hasn't played or has been deleted already)
			//https://developers.facebook.com/docs/graph-api/reference/user/invitable_friends/v2.0
            FB.API("me/invitable_friends", Facebook.HttpMethod.GET, delegate(FBResult result)
            {
                if (!string.IsNullOrEmpty(result.Error))
                {
                    Debug.Log(result.Error);
                    def.Invoke(fbFriends);
                }
                else
                {
                    try
                    {
                        FBInvitableFriendList list = JsonInterface.JsonToObject<FBInvitableFriendList>(result.Text);
                        def(list.data);
                    }
                    catch (System.Exception e)
                    {
                        Debug.LogError("retrieve fb invitable friend----" + result.Text);
                        Debug.LogError(e);
                        def(fbFriends);
                    }
                }
            });
        }else
        {
            def.Invoke(fbFriends);
        }
    }

    /// <summary>
    /// The callback receives null on error, parse failure or no login, so callers must check for
    /// null.
    /// </summary>
    public static void GetUserProfile(string fbId, GetUserProfileDelegate callback){
        GetUserProfileDelegate def = delegate(FBFriend profile) { };
        def += callback;
        if (FB.IsLoggedIn)
        {
			//https://developers.facebook.com/docs/graph-api/reference/user/
            FB.API("/" + fbId + "?fields=name,id,picture", Facebook.HttpMethod.GET, delegate(FBResult result)
            {
                if (!string.IsNullOrEmpty(result.Error))
                {
                    Debug.Log(result.Error);
                    def(null);
                }
                else
                {
                    try
                    {
                        FBFriend profile = JsonInterface.JsonToObject<FBFriend>(result.Text);
                        def(profile);
                    }
                    catch (System.Exception e)
                    {
                        Debug.Log("fb friend profile ----" + result.Text);
                        Debug.LogError(e);
                        def(null);
                    }
                }
            });
        }else
        {
            def(null);
        }
    }

    public static void GetAppRequests(GetAppRequestDelegate callback)
    {
        GetAppRequestDelegate def = delegate(FBAppRequest[] requests) { };
        def += callback;
        if (FB.IsLoggedIn)
        {
			//https://developers.facebook.com/docs/graph-api/reference/user/apprequests/v2.0
			FB.API("/me/apprequests", Facebook.HttpMethod.GET, delegate(FBResult result) {
				if (!string.IsNullOrEmpty(result.Error))
				{
					Debug.Log(result.Error);
					// Each failure path passes a new empty array, never null.
					def(new FBAppRequest[0]);
				}
				else
				{
					try
					{
						Debug.Log("retrieve fb request ----" + result.Text);
						FBRequestList reqList = JsonInterface.JsonToObject<FBRequestList>(result.Text);
						def(reqList.data);
					}
					catch (System.Exception e)
					{
                        Debug.LogError(e);
						def(new FBAppRequest[0]);
					}
				}
			});
        }else
        {
            def(new FBAppRequest[0]);
        }
    }
    /// <summary>
    /// dataTag is passed as the request's data field, which FBHeartHandle matches against KEY_GIFT
    /// and KEY_REQUEST when the request is read back.
    /// </summary>
    public static void SendAppRequest(string message, string[] ids, string dataTag, SendAppRequestDelegate callback)
    {
        SendAppRequestDelegate def = delegate(bool success) { };
        def += callback;
        if(FB.IsLoggedIn){
			FacebookDelegate resultCallback = delegate(FBResult result) {
				// This checks only for null, so here an empty but non-null Error string counts as
				// a failure.
				if (result.Error!=null){
					Debug.Log(result.Error);
					def(false);
				}else{
					def(true);
				}
			};
			//https://developers.facebook.com/docs/graph-api/reference/app/apprequests
			FB.AppRequest(message, ids, string.Empty, null, null, dataTag, string.Empty,resultCallback);
        }else
        {
            def(false);
        }
    }

    /// <summary>
    /// Deletes the request object with a Graph DELETE on its id. The callback reports only whether
    /// Error was null.
    /// </summary>
    public static void DeleteAppRequest(string id, DeleteAppRequestDelegate callback)
    {
        DeleteAppRequestDelegate def = delegate(bool success){};
        def += callback;
        if (FB.IsLoggedIn)
        {
			FacebookDelegate resultCallback = delegate(FBResult result) {
				if (result.Error!=null){
					Debug.Log(result.Error);
					def(false);
				}else{
					def(true);
				}
			};
			//https://developers.facebook.com/docs/graph-api/reference/v2.0/object/delete
			FB.API(id, Facebook.HttpMethod.DELETE ,resultCallback);
		}else
        {
            def(false);
        }
    }
}

}
