/*
 * Singleton network client that queues requests, finds a server through the Unity MasterServer,
 * connects, and routes replies back to per-request callbacks. AddRequest stores a request with its
 * callback and a timeout. FixedUpdate runs a connection state machine (Disconnected, NotConnected,
 * Connecting, Connected) and, once connected, sends one queued request per step. MessageReceived
 * deserializes each reply by its type name and calls the callback matched by requestId.
 * FixedUpdate's timeout pass calls any callback still waiting after TIMEOUT seconds with null, and
 * the Unity network callbacks move the state on connect, failure and disconnect.
 */
using UnityEngine;
using Constant;
using NetworkData;

namespace NetworkConnector
{
    public class RAMScoreClient : NetworkBase
    {
        public delegate void ResponseDelegate(Response response);

        /// <summary>
        /// Measured in seconds and counted down by Time.fixedDeltaTime; it covers discovery and
        /// connection time as well as the wait for the reply.
        /// </summary>
        const float TIMEOUT = 15;
        /// <summary>
        /// Set by Awake or Instance(); a second component destroys its own GameObject.
        /// </summary>
        static RAMScoreClient instance;

        enum ConnectionStatus
        {
            NotConnected,
            Connecting,
            Connected,
            Disconnecting,
            Disconnected
        }

        /// <summary>
        /// The host picked from the MasterServer list; null means none has been chosen yet, which
        /// the NotConnected state keeps polling for.
        /// </summary>
        HostData hostData;
        private ConnectionStatus connectionStatus;

        /// <summary>
        /// Requests waiting to be sent, oldest first; an entry leaves either when it is sent or
        /// when its timeout expires.
        /// </summary>
        private System.Collections.Generic.List<Request> requestList = new System.Collections.Generic.List<Request>();
        /// <summary>
        /// Callbacks keyed by requestId; an entry is removed before its callback runs, so a reply
        /// arriving after a timeout is ignored.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, ResponseDelegate> responseDict = new System.Collections.Generic.Dictionary<int, ResponseDelegate>();
        /// <summary>
        /// Remaining seconds per requestId, added and removed together with responseDict.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, float> responseTimeout = new System.Collections.Generic.Dictionary<int, float>();

        /// <summary>
        /// Creates a GameObject carrying the component on first use; AddComponent runs Awake at
        /// once, which registers the instance.
        /// </summary>
        public static RAMScoreClient Instance()
        {
            if (null == instance)
            {
                GameObject go = new GameObject("RAM Client");
                instance = go.AddComponent<RAMScoreClient>();
            }
            return instance;
        }

        protected override void Awake()
        {
            base.Awake();
            // Keeps a single client: a later duplicate destroys its own GameObject.
            if (null != instance) Destroy(this.gameObject);
            else instance = this;

            // Starting Disconnected means the first queued request triggers server discovery.
            connectionStatus = ConnectionStatus.Disconnected;
        }

        void FixedUpdate()
        {
            switch (connectionStatus)
            {
                case ConnectionStatus.Connected:
                    if (requestList.Count > 0)
                    {
                        // Sends only the oldest request per fixed step; with a 0.02 s step, five
                        // queued requests go out over 0.1 s.
                        var request = requestList[0];
                        requestList.RemoveAt(0);
                        SendRequest(RPCMode.Server, request);
                    }
                    break;
                case ConnectionStatus.Connecting:
                case ConnectionStatus.Disconnecting:
                    break;
                case ConnectionStatus.Disconnected:
                    // Discovery starts only when work is waiting, so an idle client stays
                    // disconnected.
                    if (requestList.Count > 0)
                    {
                        MasterServer.ipAddress = MasterServerIP;
                        MasterServer.port = 50000;
                        // Clearing before the new query keeps results from an earlier one out of
                        // the poll.
                        MasterServer.ClearHostList();
                        MasterServer.RequestHostList(GAME_TYPE);
                        hostData = null;
                        connectionStatus = ConnectionStatus.NotConnected;
                    }
                    break;
                case ConnectionStatus.NotConnected:
                    if (null != hostData)
                    {
                        connectionStatus = ConnectionStatus.Connecting;
                        // Connects directly, without NAT punch-through, using GAME_PASSWORD.
                        hostData.useNat = false;
                        Network.Connect(hostData, GAME_PASSWORD);
                        connectionStatus = ConnectionStatus.Connecting;
                    }
                    else if (0 != MasterServer.PollHostList().Length)
                    {
                        HostData[] hosts = MasterServer.PollHostList();
                        // Sorted ascending by connectedPlayers, so the first host named GAME_NAME
                        // has the fewest players. With hosts of 7, 2 and 4 players, where the
                        // 2-player host has another name, the 4-player host is taken.
                        System.Array.Sort(hosts, (HostData x, HostData y) =>
                        {
                            return x.connectedPlayers.CompareTo(y.connectedPlayers);
                        });

                        foreach (var h in hosts)
                        {
                            if (h.gameName == GAME_NAME)
                            {
                                hostData = h;
                                break;
                            }
                        }
                        // If no host matched, hostData stays null and the cleared list polls
                        // empty. The client then waits here until a request times out and resets
                        // the state to Disconnected.
                        MasterServer.ClearHostList();
                    }
                    break;
            }

            // The keys are copied because entries are removed while iterating.
            var resKeyList = new System.Collections.Generic.List<int>(responseTimeout.Keys);
            foreach (var key in resKeyList)
            {
                responseTimeout[key] -= Time.fixedDeltaTime;
                if ((responseTimeout[key] <= 0) && responseDict.ContainsKey(key))
                {
                    var cb = responseDict[key];
                    responseDict.Remove(key);
                    responseTimeout.Remove(key);

                    // A null response tells the caller the request timed out.
                    cb(null);

                    // Drops the request if it was never sent, so it is not sent after its caller
                    // has been told it timed out.
                    var index = requestList.FindIndex(temp => temp.requestId == key);
                    if (index >= 0)
                    {
                        requestList.RemoveAt(index);
                    }

                    // With no host chosen, discovery restarts on the next step; an established
                    // connection is left alone.
                    if(null == hostData)
                    {
                        connectionStatus = ConnectionStatus.Disconnected;
                    }
                }
            }
        }

        /// <summary>
        /// On pause, an open connection is closed and the state is held at Disconnecting;
        /// FixedUpdate skips that state until OnDisconnectedFromServer sets Disconnected.
        /// </summary>
        void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus)
            {
                if(ConnectionStatus.Connected == connectionStatus)
                {
                    if(0 < Network.connections.Length)
                        Network.CloseConnection(Network.connections[0], true);
                    connectionStatus = ConnectionStatus.Disconnecting;
                }
            }
        }

        void OnFailedToConnect(NetworkConnectionError error)
        {
            Debug.Log("Could not connect to server: " + error);
            connectionStatus = ConnectionStatus.Disconnected;
        }

        void OnConnectedToServer()
        {
            Debug.Log("Server connected");
            connectionStatus = ConnectionStatus.Connected;
        }

        /// <summary>
        /// Clearing hostData forces a fresh host search before the next connection.
        /// </summary>
        void OnDisconnectedFromServer(NetworkDisconnection info)
        {
            connectionStatus = ConnectionStatus.Disconnected;
            hostData = null;
        }

        [RPC]
        protected override void MessageReceived(NetworkPlayer networkPlayer, string message, string responseType)
        {
            // Type.GetType yields null for unknown names; that case falls to the final else, which
            // only prints the message.
            var type = System.Type.GetType(responseType);
            Response response = null;

            if (type == typeof(CheckFbBoundResponse))
                response = Plugins.Json.JsonInterface.JsonToObject<CheckFbBoundResponse>(message);
			else if (type == typeof(UserInfoResponse))
				response = Plugins.Json.JsonInterface.JsonToObject<UserInfoResponse>(message);
            else if (type == typeof(BoundFbResponse))
                response = Plugins.Json.JsonInterface.JsonToObject<BoundFbResponse>(message);
			else if (type == typeof(UploadScoreResponse))
                response = Plugins.Json.JsonInterface.JsonToObject<UploadScoreResponse>(message);
			else if (type == typeof(GetFriendScoreResponse))
                response = Plugins.Json.JsonInterface.JsonToObject<GetFriendScoreResponse>(message);
            else if (type == typeof(GetFriendTopStageResponse))
                response = Plugins.Json.JsonInterface.JsonToObject<GetFriendTopStageResponse>(message);
			else if (type == typeof(LeaderboardResponse))
                response = Plugins.Json.JsonInterface.JsonToObject<LeaderboardResponse>(message);
			else if (type == typeof(GetScoreResponse))
                response = Plugins.Json.JsonInterface.JsonToObject<GetScoreResponse>(message);
			else if (type == typeof(UpdateDisplayNameResponse))
                response = Plugins.Json.JsonInterface.JsonToObject<UpdateDisplayNameResponse>(message);
			else if (type == typeof(InvitePlayerResponse))
                response = Plugins.Json.JsonInterface.JsonToObject<InvitePlayerResponse>(message);
            else if (type == typeof(GetInvitedResponse))
                response = Plugins.Json.JsonInterface.JsonToObject<GetInvitedResponse>(message);
            else if (type == typeof(AlreadyInvitedResponse))
				response = Plugins.Json.JsonInterface.JsonToObject<AlreadyInvitedResponse>(message);
			else if (type == typeof(GetBreakRecordResponse))
				response = Plugins.Json.JsonInterface.JsonToObject<GetBreakRecordResponse>(message);
			else if (type == typeof(NumOfBreakRecordResponse))
				response = Plugins.Json.JsonInterface.JsonToObject<NumOfBreakRecordResponse>(message);
			else if (type == typeof(NumOfNewInviteResponse))
                 response = Plugins.Json.JsonInterface.JsonToObject<NumOfNewInviteResponse>(message);
            else
            {
                print(networkPlayer + "\n" + message + "\n" + responseType);
            }

            // The callback is removed before it runs, so a repeated reply with the same requestId
            // is ignored.
            if ((null != response) && responseDict.ContainsKey(response.requestId))
            {
				var method = responseDict[response.requestId];
				responseDict.Remove(response.requestId);
				responseTimeout.Remove(response.requestId);

				method(response);
            }
        }

        /// <summary>
        /// The empty starting delegate lets a null callback be invoked harmlessly. The reply must
        /// carry this requestId back for MessageReceived to find the callback, and a reused id
        /// overwrites the earlier callback and timeout.
        /// </summary>
        public void AddRequest(Request request, ResponseDelegate callback)
        {
            ResponseDelegate responseCallback = delegate (Response response) { };
            responseCallback += callback;

            request.GenerateRequestId();
            requestList.Add(request);
            responseDict[request.requestId] = responseCallback;
            responseTimeout[request.requestId] = TIMEOUT;
        }
    }

}
