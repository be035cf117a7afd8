/*
 * Provides one shared client component that carries out account and game-data operations and
 * reports each result through a typed callback. Account steps (checking a name, listing servers,
 * registering, logging in, choosing a server) go over HTTP to the login host: a Unity WWW request
 * is started as a coroutine through the inherited SendRequest, and its JSON reply is parsed into a
 * response object. Login must succeed before SelectServer, because Login stores the userId and
 * accessToken that SelectServer checks and that every later request object is built from.
 * Game-data operations send nothing. The request object only gates the work through a non-empty
 * GenerateSendString. They then read and rewrite JSON arrays kept in PlayerPrefs under path-like
 * keys, and they change the coin balance through UserData.GetData and UserData.Save. Every public
 * method first combines the caller's callback with a do-nothing delegate, so invoking it never
 * throws when the caller passed null.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using RequestLocal;
using ResponseLocal;
using Plugins.Json;

namespace Connection
{
    /* RAMClient
     * 
     * Data management for RAM community
     */
    public class RAMClient : BasicClient
    {
        #region DELEGATES
        /// <summary>
        /// Each delegate type is the callback signature for one operation and receives either the
        /// parsed server reply or a response object built in this class.
        /// </summary>
        public delegate void CheckUserExistResponse(UserExistResponseData response);
        public delegate void CreateUserResponse(CreateUserResponseData response);
        public delegate void GetServerListResponse(ServerListResponseData response);
        public delegate void LoginResponse(LoginResponseData response);
        public delegate void SelectServerResponse(SelectServerResponseData response);
        public delegate void GetUserItemsResponse(GetUserItemsResponseData response);
        public delegate void GetItemListResponse(GetItemListResponseData response);
        public delegate void SetUserDataResponse(SetUserDataResponseData response);
        public delegate void CheckItemExistResponse(CheckItemExistResponseData response);
        public delegate void SetBonusItemResponse(SetBonusItemResponseData response);
        public delegate void SetGameResultResponse(SetGameResultResponseData response);
        public delegate void GetCompositeItemListDelegate(GetCompositeItemListResponseData response);
        public delegate void SetComposeItemDelegate(SetComposeItemResponseData response);
        public delegate void GetUserComposedItemListDelegate(GetUserComposedItemListResponseData response);
        public delegate void SetSellUserItemDelegate(SetSellUserItemResponseData response);
        public delegate void GetUserStageDelegate(GetUserStageResponseData response);
        public delegate void UseItemDelegate(UseItemResponseData useItemReponse);
        #endregion

        #region PROPERTIES
        /// <summary>
        /// The login port and host are used in each of the five HTTP calls below. The data port is
        /// handed to the base class.
        /// </summary>
        protected override int PORT_LOGIN { get { return Constant.Server.PORT_AUTHORIZATION; } }

        protected override int PORT_DATA { get { return Constant.Server.PORT_DATA; } }

        protected override string HOST_LOGIN
        {
            get { return Constant.Server.IP_AUTHORIZATION; }
        }
        #endregion

        #region SINGLETON
        /// <summary>
        /// The getter creates the instance on first use by attaching the component to a new
        /// GameObject, which StartCoroutine needs in order to run. Later calls return the same
        /// object.
        /// </summary>
        public static RAMClient instance
        {
            get
            {
                if (BasicClient.instance == null)
                {
                    GameObject go = new GameObject("RAMClientScene");
                    BasicClient.instance = go.AddComponent<RAMClient>();
                }
                // The `as` cast gives null if BasicClient.instance already holds some other
                // BasicClient subclass.
                return BasicClient.instance as RAMClient;
            }
        }
        #endregion
        #region CONTROLLER
        /// <summary>
        /// Check if the specified username exists on data server.
        /// </summary>
        /// <param name='username'>
        /// Username.
        /// </param>
        /// <param name='callback'>
        /// Callback.
        /// </param>
        public void CheckUserExist(string username, CheckUserExistResponse callback)
        {
            // With a null callback, `+=` yields just this no-op, so `callback(...)` below can
            // always be invoked.
            CheckUserExistResponse defaultResponse = new CheckUserExistResponse(
                (UserExistResponseData response) =>
            {
                /* Do nothing */
            });
            callback += defaultResponse;

            WWWForm newForm = new WWWForm();
            newForm.AddField("username", username);
            WWW www = new WWW(string.Format("http://{0}:{1}{2}",
                HOST_LOGIN, PORT_LOGIN, "/checkuserexist"), newForm);

            // SendRequest runs as a coroutine, so this method returns at once and the callback
            // fires later, when the request finishes.
            StartCoroutine(SendRequest(www, new ResponseDelegate(
                    delegate(string error, string responseText) {
                        UserExistResponseData userData = null;
                        // A non-null error skips parsing, so the callback then receives null.
                        // Callers must null-check before reading fields.
                        if (null == error)
                        {
                            userData = responseText.JsonToObject<UserExistResponseData>();
                        }
                        callback(userData);

                        // Taking the no-op out again leaves the captured variable holding only
                        // what the caller passed, which is null if nothing was passed.
                        callback -= defaultResponse;
                    }
            )));
        }

        /// <summary>
        /// Gets the server list.
        /// </summary>
        /// <param name='callback'>
        /// Callback.
        /// </param>
        public void GetServerList(GetServerListResponse callback)
        {
            GetServerListResponse defaultResponse = new GetServerListResponse(
                (ServerListResponseData response) =>
            {
                /* Do nothing */
            });
            callback += defaultResponse;

            // Without a form, WWW issues a GET request to the server-list path.
            WWW www = new WWW(string.Format("http://{0}:{1}{2}",
                HOST_LOGIN, PORT_LOGIN, "/retrieveserverlist"));

            StartCoroutine(SendRequest(www, new ResponseDelegate(
                delegate(string error, string responseText)
                {
                    ServerListResponseData serverList = null;
                    if (null == error)
                    {
                        serverList = responseText.JsonToObject<ServerListResponseData>();
                    }
                    // As in CheckUserExist, the list is null when the request reported an error.
                    callback(serverList);

                    callback -= defaultResponse;
                }
            )));
        }

        /// <summary>
        /// Create a new user and save to data server.
        /// </summary>
        /// <param name='username'>
        /// Username.
        /// </param>
        /// <param name='password'>
        /// Password.
        /// </param>
        /// <param name='callback'>
        /// Callback.
        /// </param>
        public void CreateUser(string username, string password, CreateUserResponse callback)
        {
            CreateUserResponse defaultResponse = new CreateUserResponse(
                (CreateUserResponseData response) =>
            {
                /* Do nothing */
            });
            callback += defaultResponse;

            // A name or password shorter than 6 characters is refused locally, without a request,
            // and the callback fires synchronously before the method returns.
            // ERROR_USERNAME_LENGTH is reported even when only the password is short. A null name
            // or password throws on `.Length`.
            if (username.Length < 6 || password.Length < 6)
            {
                CreateUserResponseData response = new CreateUserResponseData();
                response.success = false;
                response.error = Constant.Error.ERROR_USERNAME_LENGTH;
                callback(response);
            }
            else
            {
                // The credentials are serialized by the request object and sent as one form field
                // named "data", not as separate fields.
                CreateUserRequest request = new CreateUserRequest(username, password);
                string parameter = request.GenerateSendString();
                WWWForm newForm = new WWWForm();
                newForm.AddField("data", parameter);
                WWW www = new WWW(string.Format("http://{0}:{1}{2}",
                    HOST_LOGIN, PORT_LOGIN, "/registeruser"), newForm);

                StartCoroutine(SendRequest(www, new ResponseDelegate(
                    delegate(string error, string responseText)
                    {
                        CreateUserResponseData response = null;
                        if (null == error)
                        {
                            response = responseText.JsonToObject<CreateUserResponseData>();
                        }
                        callback(response);

                        callback -= defaultResponse;
                    }
                )));
            }
        }

        /// <summary>
        /// Login the specified username using the password.
        /// </summary>
        /// <param name='username'>
        /// Username.
        /// </param>
        /// <param name='password'>
        /// Password.
        /// </param>
        /// <param name='callback'>
        /// Callback.
        /// </param>
        public void Login(string username, string password, LoginResponse callback)
        {
            LoginResponse defaultResponse = new LoginResponse(
                (LoginResponseData response) =>
            {
                /* Do nothing */
            });
            callback += defaultResponse;

            // The same local length check as in CreateUser applies: for example, a 5-character
            // password gets success=false and ERROR_USERNAME_LENGTH, and no request is made.
            if (username.Length < 6 || password.Length < 6)
            {
                LoginResponseData response = new LoginResponseData();
                response.success = false;
                response.error = Constant.Error.ERROR_USERNAME_LENGTH;
                callback(response);
            }
            else
            {
                LoginRequest request = new LoginRequest(username, password);
                string parameter = request.GenerateSendString();
                WWWForm newForm = new WWWForm();
                newForm.AddField("data", parameter);
                WWW www = new WWW(string.Format("http://{0}:{1}{2}",
                    HOST_LOGIN, PORT_LOGIN, "/login"), newForm);

                StartCoroutine(SendRequest(www, new ResponseDelegate(
                    delegate(string error, string responseText)
                    {
                        LoginResponseData response = null;
                        if (null == error)
                        {
                            response = responseText.JsonToObject<LoginResponseData>();
                            // The id and token are kept only when the parsed reply carries no
                            // error, so a failed login leaves any earlier session values in place.
                            if (null == response.error)
                            {
                                this.userId = response.user_id;
                                this.accessToken = response.accessToken;
                            }
                        }
                        callback(response);

                        callback -= defaultResponse;
                    }
                )));
            }
        }

        /// <summary>
        /// Selects a server.
        /// </summary>
        /// <param name='serverId'>
        /// ServerID
        /// </param>
        /// <param name='callback'>
        /// Callback.
        /// </param>
        public void SelectServer(uint serverId, SelectServerResponse callback)
        {
            SelectServerResponse defaultResponse = new SelectServerResponse(
                (SelectServerResponseData response) =>
            {
                /* Do nothing */
            });
            callback += defaultResponse;

            // Without a stored id and token from Login, the call is answered synchronously with
            // ERROR_NOT_LOGIN, on a response built by SelectServerResponseData.Default.
            if (userId == 0 || accessToken == string.Empty)
            {
                SelectServerResponseData response = SelectServerResponseData.Default();
                response.error = Constant.Error.ERROR_NOT_LOGIN;
                callback(response);
                callback -= defaultResponse;
            }
            else
            {
                ServerSelectRequest request = new ServerSelectRequest(userId, accessToken, serverId);
                string parameter = request.GenerateSendString();
                WWWForm newForm = new WWWForm();
                newForm.AddField("data", parameter);
                WWW www = new WWW(string.Format("http://{0}:{1}{2}",
                    HOST_LOGIN, PORT_LOGIN, "/selectserver"), newForm);

                // The request carries the user id, the access token and the chosen server id,
                // serialized into the "data" field.
                StartCoroutine(SendRequest(www, new ResponseDelegate(
                    delegate(string error, string responseText)
                    {
                        SelectServerResponseData response = null;
                        if (null == error)
                        {
                            response = responseText.JsonToObject<SelectServerResponseData>();
                            // On success the reply's ip becomes HOST_DATA, the data-server host
                            // kept in the base class. It is only set when a reply exists and has
                            // no error.
                            if (null != response && null == response.error)
                                HOST_DATA = response.ip; /* Set data server host */
                        }
                        callback(response);

                        callback -= defaultResponse;
                    }
                )));
            }
        }

        /// <summary>
        /// Gets the user items.
        /// </summary>
        /// <param name='callback'>
        /// Callback.
        /// </param>
        public void GetUserItems(GetUserItemsResponse callback)
        {
            GetUserItemsResponse defaultResponse = new GetUserItemsResponse(
                (GetUserItemsResponseData response) =>
            {
                /* Do nothing */
            });
            // Here the caller's callback is appended after the no-op rather than the other way
            // round. It still runs, and a null callback is tolerated.
            defaultResponse += callback;

            GetUserItemsRequest request = new GetUserItemsRequest(userId, accessToken);
            string parameter = request.GenerateSendString();
            // GenerateSendString serves only as a gate. When it returns an empty string the
            // callback is never invoked, so a caller waiting on it gets no answer.
            if (false == string.IsNullOrEmpty(parameter))
            {
                GetUserItemsResponseData response = GetUserItemsResponseData.Default();
                // Items come from the locally stored JSON array under "/getuseritems". If that key
                // is missing, the items are whatever Default() put in the response.
                if (PlayerPrefs.HasKey("/getuseritems"))
                {
                    string json = PlayerPrefs.GetString("/getuseritems");
                    response.items = json.JsonToObject<UserItemData[]>();
                }
                // This is invoked synchronously, before GetUserItems returns, so the methods below
                // that chain through it run their continuation inline.
                defaultResponse(response);
            }
        }

        /// <summary>
        /// Gets the item list master data, including the 
        /// things that users haven't got.
        /// </summary>
        /// <param name='callback'>
        /// Callback.
        /// </param>
        public void GetItemList(GetItemListResponse callback)
        {
            GetItemListResponse defaultResponse = new GetItemListResponse(
                (GetItemListResponseData response) =>
            {
                // Do nothing
            });
            defaultResponse += callback;
            // The master item list comes from ItemListData.GetItemList, and each time its delegate
            // delivers a result the array is wrapped into a response for the caller.
            ItemListData.GetItemList(
                delegate(ItemListData[] items) {
                    GetItemListResponseData response = GetItemListResponseData.Default();
                    response.items = items;
                    defaultResponse(response);
                }
            );
        }

        /// <summary>
        /// Sets the user's data.
        /// </summary>
        /// <param name='user'>
        /// User.
        /// </param>
        /// <param name='callback'>
        /// Callback.
        /// </param>
        public void SetUserData(UserData user, SetUserDataResponse callback)
        {
            SetUserDataResponse defaultResponse = new SetUserDataResponse(
                (SetUserDataResponseData response) =>
            {
                /* Do nothing */
            });
            callback += defaultResponse;

            SetUserDataRequest request = new SetUserDataRequest(userId, accessToken, user);
            string parameter = request.GenerateSendString();
            // Nothing is sent. The whole user object is stored as JSON under "/getuserdata", and
            // success is reported once PlayerPrefs.Save has been called.
            if (false == string.IsNullOrEmpty(parameter))
            {
                PlayerPrefs.SetString("/getuserdata", user.ObjectToJson());
                PlayerPrefs.Save();
                SetUserDataResponseData response = SetUserDataResponseData.Default();
                response.success = true;
                callback(response);
                callback -= defaultResponse;
            }
        }

        /// <summary>
        /// Check if item id is in the user's inventory.
        /// </summary>
        /// <param name='itemId'>
        /// Item ID
        /// </param>
        /// <param name='callback'>
        /// Callback.
        /// </param>
        public void CheckItemExist(Constant.ITEMID itemId, CheckItemExistResponse callback)
        {
            CheckItemExistResponse defaultResponse = new CheckItemExistResponse(
                (CheckItemExistResponseData response) =>
            {
                // Do nothing
            });
            callback += defaultResponse;
            CheckItemExistRequest request = new CheckItemExistRequest(userId, accessToken, itemId);
            string parameter = request.GenerateSendString();
            // Ownership is checked against the local item list returned by GetUserItems, not
            // against a server.
            if (false == string.IsNullOrEmpty(parameter))
            {
                GetUserItems(
                    delegate(GetUserItemsResponseData userItemResponse) {
                        UserItemData[] items = userItemResponse.items;
                        CheckItemExistResponseData response = CheckItemExistResponseData.Default();
                        // The check matches by itemType, so any single stored item of that type
                        // makes exist true.
                        try
                        {
                            response.exist = Array.Exists(items, 
                                new Predicate<UserItemData>((temp) => { return (temp.itemType == itemId); }));
                        }
                        catch
                        {
                            // An exception from the search is reported as ERROR_UNKNOWN instead of
                            // being raised; Array.Exists throws ArgumentNullException for a null
                            // items array, for example. The callback still fires.
                            response.error = Constant.Error.ERROR_UNKNOWN;
                        }
                        callback(response);
                        callback -= defaultResponse;
                    }
                );
            }
        }

        /// <summary>
        /// Sets the bonus item.
        /// </summary>
        /// <param name='itemId'>
        /// Item ID.
        /// </param>
        /// <param name='callback'>
        /// Callback.
        /// </param>
        public void SetBonusItem(Constant.ITEMID itemId, SetBonusItemResponse callback)
        {
            SetBonusItemResponse defaultResponse = new SetBonusItemResponse(
                (SetBonusItemResponseData responseTemp) =>
            {
                // Do nothing
            });
            callback += defaultResponse;

            SetBonusItemRequest request = new SetBonusItemRequest(userId, accessToken, itemId);
            string parameter = request.GenerateSendString();
            SetBonusItemResponseData response = SetBonusItemResponseData.Default();
            if (false == string.IsNullOrEmpty(parameter))
            {
                List<UserItemData> listItems = new List<UserItemData>();
                // If nothing has been stored yet, the list starts empty and the new item's id
                // becomes 1.
                if (PlayerPrefs.HasKey("/getuseritems"))
                {
                    string json = PlayerPrefs.GetString("/getuseritems");
                    listItems.AddRange(json.JsonToObject<UserItemData[]>());
                }
                // This loop searches for the lowest positive id not yet used. With stored ids 1, 2
                // and 4 it stops at 3. With 1, 2 and 3 it stops at 4.
                uint idItem = 1;
                for (idItem = 1; idItem < uint.MaxValue; ++idItem)
                {
                    if (false == listItems.Exists(new Predicate<UserItemData>((temp) => { return temp.id == idItem; })))
                    {
                        break;
                    }
                }
                // The item type goes into the constructor as the enum member's name string, and
                // the creation time comes from Data.CurrentTimeString.
                UserItemData newItem = new UserItemData(idItem, request.itemId.ToString(), Data.CurrentTimeString());
                // Only types from LIFE_GAME_PLAY through _MONSTER_MAX are stored. For any other
                // type the list is written back unchanged, yet success is still reported.
                if (newItem.itemType >= Constant.ITEMID.LIFE_GAME_PLAY && newItem.itemType <= Constant.ITEMID._MONSTER_MAX)
                {
                    listItems.Add(newItem);
                }
                // Keeping the list sorted by id means the stored JSON stays in id order.
                listItems.Sort(
                    new Comparison<UserItemData>((x, y) => { return x.id.CompareTo(y.id); })
                );
                PlayerPrefs.SetString("/getuseritems", listItems.ObjectToJson());
                PlayerPrefs.Save();
                response.success = true;
                // UserItemData.Clear is called after the new list is written and before the caller
                // is told of success.
                UserItemData.Clear();
                callback(response);
                callback -= defaultResponse;
            }
        }

        /// <summary>
        /// Sets the game result.
        /// </summary>
        /// <param name='zoneId'>
        /// Zone ID
        /// </param>
        /// <param name='stageId'>
        /// Stage ID.
        /// </param>
        /// <param name='coin'>
        /// Coin.
        /// </param>
        /// <param name='star'>
        /// Star.
        /// </param>
        /// <param name='timeUsed'>
        /// Time used.
        /// </param>
        /// <param name='items'>
        /// Items.
        /// </param>
        /// <param name='callback'>
        /// Callback.
        /// </param>
        public void SetGameResult(int zoneId, int stageId, int coin, int star, int timeUsed,
                                  Constant.ITEMID[] items, bool win, SetGameResultResponse callback)
        {
            // Zone and stage are joined as "zone-stage", so zone 2 and stage 5 give "2-5". The
            // private overload later splits that string back on '-'. The int-to-uint casts are
            // unchecked, so a negative value wraps: -1 becomes 4294967295.
            this.SetGameResult(string.Format("{0}-{1}", zoneId, stageId),
                               (uint)coin, (uint)star, (uint)timeUsed, items, win, callback);
        }

        /// <summary>
        /// Sets the game result.
        /// </summary>
        /// <param name='gameId'>
        /// Game ID.
        /// </param>
        /// <param name='coin'>
        /// Coin.
        /// </param>
        /// <param name='star'>
        /// Star.
        /// </param>
        /// <param name='timeUsed'>
        /// Time used.
        /// </param>
        /// <param name='items'>
        /// Items.
        /// </param>
        /// <param name='callback'>
        /// Callback.
        /// </param>
        private void SetGameResult(string gameId, uint coin, uint star, uint timeUsed,
                                   Constant.ITEMID[] items, bool win, SetGameResultResponse callback)
        {
            SetGameResultResponse defaultResponse = new SetGameResultResponse(
                (SetGameResultResponseData response) =>
            {
                // Do nothing
            });
            callback += defaultResponse;
            SetGameResultRequest request = new SetGameResultRequest(userId, accessToken,
                gameId, coin, star, timeUsed, items, win);
            string parameter = request.GenerateSendString();
            // The work runs through UserData.GetData, then user.Save, and only after a successful
            // save are the items and stages updated. The callback fires from inside the save
            // callback.
            if (false == string.IsNullOrEmpty(parameter))
            {
                SetGameResultResponseData response = SetGameResultResponseData.Default();
                UserData.GetData(
                    delegate(UserData user) {
                        // The earned coins are added before saving, so the new balance is what
                        // Save persists.
                        user.coin += coin;
                        user.Save(
                            delegate(bool success) {
                                // Items and stages are changed only after the coin balance has
                                // been saved. A failed save leaves both lists untouched.
                                if (true == success)
                                {
                                    /* Update user item list */
                                    List<UserItemData> userItemList = new List<UserItemData>();
                                    if (PlayerPrefs.HasKey("/getuseritems"))
                                    {
                                        string json = PlayerPrefs.GetString("/getuseritems");
                                        userItemList.AddRange(json.JsonToObject<UserItemData[]>());
                                    }

                                    // idItem is declared outside the loops, so each new item's
                                    // search for a free id resumes where the previous one stopped.
                                    // For example, with stored ids {1, 3} and one entry with Value
                                    // 2, the new items get ids 2 and 4.
                                    uint idItem = 1;
                                    foreach (var item in request.items)
                                    {
                                        // Each entry in request.items is read as an item-type name
                                        // (Key) and a count (Value), and Value copies of that type
                                        // are created.
                                        for (int i = 0; i < item.Value; ++i)
                                        {
                                            for (; idItem < uint.MaxValue; ++idItem)
                                            {
                                                if (false == userItemList.Exists(
                                                                new Predicate<UserItemData>((temp) => { return temp.id == idItem; })))
                                                {
                                                    break;
                                                }
                                            }
                                            UserItemData newItem = new UserItemData(idItem, item.Key, Data.CurrentTimeString());
                                            // The same type range as in SetBonusItem decides which
                                            // rewards are stored. Out-of-range entries are
                                            // dropped, and the id they were given can be used
                                            // again by the next item.
                                            if (newItem.itemType >= Constant.ITEMID.LIFE_GAME_PLAY && newItem.itemType <= Constant.ITEMID._MONSTER_MAX)
                                            {
                                                userItemList.Add(newItem);
                                            }
                                        }
                                    }
                                    userItemList.Sort(
                                        new Comparison<UserItemData>((x, y) => { return x.id.CompareTo(y.id); })
                                    );
                                    PlayerPrefs.SetString("/getuseritems", userItemList.ObjectToJson());

                                    /* Update user stage */
                                    List<UserStageData> userStages = new List<UserStageData>();
                                    if (PlayerPrefs.HasKey("/getuserstage"))
                                    {
                                        userStages = new List<UserStageData>(PlayerPrefs.GetString("/getuserstage").JsonToObject<UserStageData[]>());
                                    }
                                    // Zone and stage numbers are parsed back out of gameId. For a
                                    // stage, bestTime holds this run's timeUsed and star holds
                                    // this run's star count.
                                    UserStageData currStage = new UserStageData(uint.Parse(gameId.Split('-')[0]),
                                                                                uint.Parse(gameId.Split('-')[1]),
                                                                                timeUsed, star);
                                    UserStageData storedStage = userStages.Find(
                                        new Predicate<UserStageData>((temp) => { return (temp.id == currStage.id); }));
                                    // A stage with no stored record is added as played. Otherwise
                                    // the stored record and this run are merged.
                                    if (null == storedStage)
                                    {
                                        userStages.Add(currStage);
                                    }
                                    else
                                    {
                                        // The merge keeps the faster time and the higher star
                                        // count. For example, stored 40 s with 2 stars and a run
                                        // of 35 s with 1 star give 35 s and 2 stars.
                                        UserStageData bestStage = new UserStageData(currStage.zone, currStage.stage,
                                                                                  (uint)Mathf.Min((int)storedStage.bestTime, (int)currStage.bestTime),
                                                                                  (uint)Mathf.Max((int)storedStage.star, (int)currStage.star));
                                        userStages.Remove(storedStage);
                                        // Every remaining record with the same id is removed too,
                                        // so each stage id appears only once after the merged
                                        // record is added.
                                        for (int i = userStages.Count - 1; i >= 0; --i)
                                        {
                                            if (userStages[i].id == bestStage.id)
                                            {
                                                userStages.RemoveAt(i);
                                            }
                                        }
                                        userStages.Add(bestStage);
                                    }
                                    PlayerPrefs.SetString("/getuserstage", userStages.ObjectToJson());

                                    // One Save call writes both the item key and the stage key set
                                    // above.
                                    PlayerPrefs.Save();
                                    response.success = true;
                                    callback(response);
                                    callback -= defaultResponse;
                                }
                                else
                                {
                                    // A failed save of the user's coins is reported as
                                    // ERROR_BAD_REQUEST, and neither local list is changed.
                                    response.error = Constant.Error.ERROR_BAD_REQUEST;
                                    callback(response);
                                    callback -= defaultResponse;
                                }
                            }
                        );
                    }
                );
            }
        }

        /// <summary>
        /// Gets the composite item list.
        /// </summary>
        /// <param name='callback'>
        /// Callback.
        /// </param>
        public void GetCompositeItemList(GetCompositeItemListDelegate callback)
        {
            GetCompositeItemListDelegate defaultResponse = new GetCompositeItemListDelegate(
                (GetCompositeItemListResponseData response) =>
            {
                // Do nothing
            });
            defaultResponse += callback;
            // The recipe list comes from CompositeItemData.GetData and is returned without
            // filtering.
            CompositeItemData.GetData(
                delegate(CompositeItemData[] list) {
                    GetCompositeItemListResponseData response = GetCompositeItemListResponseData.Default();
                    response.items = list;
                    defaultResponse(response);
                }
            );
        }

        /// <summary>
        /// Sets the compose item.
        /// </summary>
        /// <param name='itemId'>
        /// Item ID.
        /// </param>
        /// <param name='amount'>
        /// Amount.
        /// </param>
        /// <param name='callback'>
        /// Callback.
        /// </param>
        public void SetComposeItem(Constant.ITEMID itemId, int amount, SetComposeItemDelegate callback)
        {
            SetComposeItemDelegate defaultResponse = new SetComposeItemDelegate(
                (SetComposeItemResponseData response) =>
            {
                // Do nothing
            });
            callback += defaultResponse;
            SetComposeItemRequest request = new SetComposeItemRequest(userId,
                accessToken, itemId, (uint)amount);

            string parameter = request.GenerateSendString();
            if (false == string.IsNullOrEmpty(parameter))
            {
                SetComposeItemResponseData response = SetComposeItemResponseData.Default();
                // The recipe (item) and the user are filled in by the steps below before the
                // lambdas that read them run. The lambdas are declared in reverse order of
                // execution because each step refers to the next one.
                CompositeItemData item = null;
                UserData user = null;
                // This last step records itemId in the composed-item list under
                // "/getusercomposeitemlist". A type that is already recorded is not added a second
                // time.
                GetUserComposedItemListDelegate getUserComposedItemListCallback = new GetUserComposedItemListDelegate(
                    (GetUserComposedItemListResponseData composedResponse) =>
                {
                    List<UserComposedItemData> composedItemList = new List<UserComposedItemData>(composedResponse.items);
                    if (false == composedItemList.Exists(
                        new Predicate<UserComposedItemData>(
                            (composed) => { return composed.GetItemId() == itemId; }
                        )))
                    {
                        composedItemList.Add(new UserComposedItemData(itemId));
                        PlayerPrefs.SetString("/getusercomposeitemlist",
                                              composedItemList.ObjectToJson());
                        PlayerPrefs.Save();
                    }
                }
                );

                // The third step checks materials against the local item list, then charges coins,
                // consumes materials and adds the composed items.
                GetUserItemsResponse getUserItemCallback = new GetUserItemsResponse(
                    (GetUserItemsResponseData userItemsResponse) =>
                {
                    UserItemData[] userItems = userItemsResponse.items;
                    bool hasEnough = true;
                    // Check if the user has enough materials
                    for (int i = 1; i <= 4; ++i)
                    {
                        // Each recipe has up to four material slots, numbered 1 to 4. A slot of
                        // ITEM_NONE needs nothing. Ownership is counted by item type: a slot
                        // needing 2 per unit with amount 3 requires at least 6 owned items of that
                        // type.
                        if (item.GetMaterialType(i) != Constant.ITEMID.ITEM_NONE)
                        {
                            int required = item.GetMaterialAmount(i) * amount;
                            int owned = Array.FindAll(userItems, 
                                            new Predicate<UserItemData>((it) => { return it.itemType == item.GetMaterialType(i); })).Length;
                            hasEnough &= (owned >= required);
                        }
                    }
                    
                    if (true == hasEnough)
                    {
                        // The coin cost scales with amount. With cost 50 and amount 3, 150 coins
                        // are deducted before saving.
                        user.coin -= (uint)(item.cost * amount);
                        user.Save(
                            delegate(bool success) {
                                if (false == success)
                                {
                                    // If the save fails, the deduction is undone on the in-memory
                                    // user, and the callback receives the response without success
                                    // being set. No items are changed.
                                    user.coin += (uint)(item.cost * amount);
                                    callback(response);
                                    callback -= defaultResponse;
                                    return;
                                }
                                // Update items
                                List<UserItemData> newItems = new List<UserItemData>(userItems);
                                for (int i = 1; i <= 4; ++i)
                                {
                                    Constant.ITEMID currId = item.GetMaterialType(i);
                                    // Consumption removes the first matching item once per unit
                                    // needed. Slots of ITEM_EMPTY or ITEM_NONE are skipped.
                                    if (currId != Constant.ITEMID.ITEM_EMPTY
                                        && currId != Constant.ITEMID.ITEM_NONE)
                                        // both the two are for 'not exist'. 
                                        // Getting an ITEM_EMPTY or ITEM_NONE means there is no item required
                                    {
                                        int amountOfCurrMaterial = item.GetMaterialAmount(i) * amount;
                                        for (int j = 0; j < amountOfCurrMaterial; ++j)
                                        {
                                            int toBeRemovedItem = newItems.FindIndex(
                                                (it) => { return it.itemType == currId; });
                                            newItems.RemoveAt(toBeRemovedItem);
                                        }
                                    }
                                }
                                // Each of the amount new items takes the lowest free id that
                                // remains after the materials were removed, so ids freed by
                                // consumed materials are reused first.
                                uint idItemNew = 1;
                                for (uint i = 0; i < amount; ++i)
                                {
                                    for (; idItemNew < uint.MaxValue; ++idItemNew)
                                    {
                                        if (false == newItems.Exists(
                                                        new Predicate<UserItemData>((temp) => { return temp.id == idItemNew; })))
                                        {
                                            break;
                                        }
                                    }
                                    UserItemData newItem = new UserItemData(idItemNew, itemId.ToString(), Data.CurrentTimeString());
                                    newItems.Add(newItem);
                                    newItems.Sort(
                                        new Comparison<UserItemData>((x, y) => { return x.id.CompareTo(y.id); })
                                    );
                                }
                                // The composed-type record is written here, before the new item
                                // list is stored. Because GetUserComposedItemList answers
                                // synchronously, that write finishes before the next line runs.
                                GetUserComposedItemList(getUserComposedItemListCallback);

                                PlayerPrefs.SetString("/getuseritems", newItems.ObjectToJson());
                                PlayerPrefs.Save();
                                response.success = true;
                                callback(response);
                                callback -= defaultResponse;
                            }
                        );
                    }
                    else
                    {
                        response.error = Constant.Error.ERROR_MATERIAL_NOT_ENOUGH;
                        callback(response);
                        callback -= defaultResponse;
                    }
                }
                );

                // The second step looks up the user. A null user is reported as
                // ERROR_FAIL_REACH_USER.
                UserData.GetUserDataDelegate getUserDataCallback = new UserData.GetUserDataDelegate(
                    (UserData tempUser) =>
                {
                    user = tempUser;
                    if (null != user)
                    {
                        // The balance must cover cost × amount before the materials are even
                        // checked. For example, 149 coins against a cost of 150 gives
                        // ERROR_MONEY_NOT_ENOUGH.
                        if (user.coin >= item.cost * amount)
                        {
                            GetUserItems(getUserItemCallback);
                        }
                        else
                        {
                            response.error = Constant.Error.ERROR_MONEY_NOT_ENOUGH;
                            callback(response);
                            callback -= defaultResponse;
                        }
                    }
                    else
                    {
                        response.error = Constant.Error.ERROR_FAIL_REACH_USER;
                        callback(response);
                        callback -= defaultResponse;
                    }
                }
                );

                // Get composite information
                GetCompositeItemList(
                    (GetCompositeItemListResponseData itemListResponse) => {
                        // The first step finds the recipe whose type matches itemId. When no
                        // recipe matches, the call ends with ERROR_BAD_REQUEST.
                        item = Array.Find(itemListResponse.items,
                                          new Predicate<CompositeItemData>((i) => { return i.type == itemId; }));
                        if (null != item)
                        {
                            UserData.GetData(getUserDataCallback);
                        }
                        else
                        {
                            response.error = Constant.Error.ERROR_BAD_REQUEST;
                            callback(response);
                            callback -= defaultResponse;
                        }
                    }
                );
            }
        }

        /// <summary>
        /// Gets the user composed item list.
        /// </summary>
        /// <param name='callback'>
        /// Callback.
        /// </param>
        public void GetUserComposedItemList(GetUserComposedItemListDelegate callback)
        {
            GetUserComposedItemListDelegate defaultResponse = new GetUserComposedItemListDelegate(
                (GetUserComposedItemListResponseData response) =>
            {
                // Do nothing
            });
            callback += defaultResponse;
            GetUserComposedItemListRequest request = new GetUserComposedItemListRequest(userId, accessToken);
            string parameter = request.GenerateSendString();
            if (false == string.IsNullOrEmpty(parameter))
            {
                GetUserComposedItemListResponseData response = GetUserComposedItemListResponseData.Default();
                // Without the key, items stays as set by Default().
                if (PlayerPrefs.HasKey("/getusercomposeitemlist"))
                {
                    string composedItemStr = PlayerPrefs.GetString("/getusercomposeitemlist");
                    response.items = composedItemStr.JsonToObject<UserComposedItemData[]>();
                }
                callback(response);
                callback -= defaultResponse;
            }
        }

        /// <summary>
        /// Sets the sell user item.
        /// </summary>
        /// <param name='userItemIds'>
        /// User item [ids].
        /// </param>
        /// <param name='callback'>
        /// Callback.
        /// </param>
        public void SetSellUserItem(uint[] userItemIds, SetSellUserItemDelegate callback)
        {
            SetSellUserItemDelegate defaultResponse = new SetSellUserItemDelegate(
                (SetSellUserItemResponseData response) =>
            {
                // Do nothing
            });
            callback += defaultResponse;
            SetSellUserItemRequest request = new SetSellUserItemRequest(userId, accessToken, userItemIds);

            string parameter = request.GenerateSendString();
            if (false == string.IsNullOrEmpty(parameter))
            {
                List<UserItemData> userItems;
                ItemListData[] itemDetail;
                UserData user;
                GetUserItems(
                    delegate(GetUserItemsResponseData userItemsResponse) {
                        // Items, the price list and the user are loaded one after another through
                        // nested callbacks, and the sale is worked out only once all three are
                        // present.
                        userItems = new List<UserItemData>(userItemsResponse.items);
                        GetItemList(
                            delegate(GetItemListResponseData itemListResponse) {
                                itemDetail = itemListResponse.items;
                                UserData.GetData(
                                    delegate(UserData userCurrent) {
                                        user = userCurrent;
                                        
                                        // Each id that matches a stored item is sold once. Ids
                                        // with no match are skipped. A repeated id finds nothing
                                        // the second time, because its item has already been
                                        // removed.
                                        foreach (uint currItemId in userItemIds)
                                        {
                                            UserItemData useritem = userItems.Find(
                                                new Predicate<UserItemData>(
                                                    (temp) => { return temp.id == currItemId; }));
                                            if (null != useritem)
                                            {
                                                userItems.Remove(useritem);
                                                // The sale price is the soldValue of the master-list
                                                // entry whose itemId equals the item's type. For
                                                // example, selling two items worth 10 and 25 adds 35
                                                // coins.
                                                int value = Array.Find(itemDetail, new Predicate<ItemListData>(
                                                    (temp) => { return temp.itemId == useritem.itemType; })).soldValue;
                                                user.coin += (uint)value;
                                            }
                                        }

                                        // Coins are saved before the shortened item list is
                                        // written. If the save fails, the stored item list stays
                                        // as it was.
                                        user.Save(
                                            delegate(bool success) {
                                                SetSellUserItemResponseData response = SetSellUserItemResponseData.Default();
                                                if (true == success)
                                                {
                                                    PlayerPrefs.SetString("/getuseritems", userItems.ObjectToJson());
                                                    PlayerPrefs.Save();
                                                    response.success = true;
                                                }
                                                else
                                                {
                                                    // A failed save is reported as ERROR_UNKNOWN.
                                                    response.error = Constant.Error.ERROR_UNKNOWN;
                                                }
                                                callback(response);
                                            }
                                        );
                                    }
                                );
                            }
                        );
                    }
                );
            }
        }

        /// <summary>
        /// Gets the user stage.
        /// </summary>
        /// <param name='callback'>
        /// Callback.
        /// </param>
        public void GetUserStage(GetUserStageDelegate callback)
        {
            GetUserStageDelegate defaultDelegate = new GetUserStageDelegate(
                (GetUserStageResponseData response) =>
            {
                // Do nothing
            });
            callback += defaultDelegate;
            GetUserStageRequest request = new GetUserStageRequest(userId, accessToken);
            string parameter = request.GenerateSendString();
            // Stage records come only from the locally stored "/getuserstage" array, which
            // SetGameResult keeps merged so there is one record per stage id.
            if (false == string.IsNullOrEmpty(parameter))
            {
                GetUserStageResponseData response = GetUserStageResponseData.Default();
                if (PlayerPrefs.HasKey("/getuserstage"))
                {
                    string userStageDataString = PlayerPrefs.GetString("/getuserstage");
                    response.stages = userStageDataString.JsonToObject<UserStageData[]>();
                }
                callback(response);
                callback -= defaultDelegate;
            }
        }

        /// <summary>
        /// Uses the item.
        /// </summary>
        /// <param name='itemId'>
        /// Item identifier.
        /// </param>
        /// <param name='callback'>
        /// Callback.
        /// </param>
        public void UserItem(Constant.ITEMID itemId, UseItemDelegate callback)
        {
            UseItemDelegate defaultDelegate = new UseItemDelegate(
                (UseItemResponseData useItemReponse) =>
            {
                // Do nothing
            });
            callback += defaultDelegate;
            UseItemRequest request = new UseItemRequest(userId, accessToken, itemId);
            string parameter = request.GenerateSendString();
            if (false == string.IsNullOrEmpty(parameter))
            {
                UseItemResponseData response = UseItemResponseData.Default();
                GetUserItems(
                    new GetUserItemsResponse(
                        (GetUserItemsResponseData getUserItemResponse) => {
                            List<UserItemData> itemset = new List<UserItemData>(getUserItemResponse.items);

                            // Only the first item of the requested type is consumed. Using three
                            // items takes three calls.
                            int removeIndex = itemset.FindIndex(
                                new Predicate<UserItemData>(
                                (temp) => { return temp.itemType == request.itemId; }));

                            // FindIndex returns -1 when the user owns no item of that type. That
                            // case is reported as ERROR_MATERIAL_NOT_ENOUGH, and nothing is
                            // written.
                            if (-1 == removeIndex)
                            {
                                response.error = Constant.Error.ERROR_MATERIAL_NOT_ENOUGH;
                            }
                            else
                            {
                                // After one item is removed, the full remaining list is written
                                // back to "/getuseritems" and saved before success is reported.
                                itemset.RemoveAt(removeIndex);
                                PlayerPrefs.SetString("/getuseritems", itemset.ObjectToJson());
                                PlayerPrefs.Save();
                                response.success = true;
                            }

                            callback(response);
                            callback -= defaultDelegate;
                    })
                );
            }
        }
        #endregion
    }
}
