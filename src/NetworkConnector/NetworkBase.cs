/*
 * Base MonoBehaviour for legacy Unity networking peers: it survives scene loads and sends requests
 * and responses as RPCs to a MessageReceived method that each subclass implements. Every message
 * carries the sender's NetworkPlayer, the object serialized to JSON and its runtime type name.
 */
using UnityEngine;
using System.Net;
using Plugins.Json;

namespace NetworkConnector
{
    [RequireComponent(typeof(NetworkView))]
    public abstract class NetworkBase : MonoBehaviour
    {
        protected const string GAME_TYPE = "Race_A_Maze";
        protected const string GAME_NAME = "Score";
        protected const string GAME_PASSWORD = "GAME_PASSWORD_PLACEHOLDER";

        /// <summary>
        /// Resolves the host by DNS on every read and returns its first address; any failure,
        /// including an empty result whose ips[0] throws, falls back to the loopback address.
        /// </summary>
        protected string MasterServerIP
        {
            get
            {
                try
                {
                    string address = "scores.example";
                    IPAddress[] ips = Dns.GetHostAddresses(address);

                    return ips[0].ToString();
                }
                catch
                {
                    return "127.0.0.1";
                }
            }
        }

        /// <summary>
        /// Subclasses implement this; the send methods invoke it remotely by its name string, so
        /// renaming it breaks all three of them.
        /// </summary>
        [RPC]
        protected abstract void MessageReceived(NetworkPlayer networkPlayer, string message, string requestType);

        protected virtual void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }

        public void SendRequest(NetworkPlayer networkPlayer, NetworkData.Request request)
        {
            // GetType().ToString() gives the full type name, such as
            // NetworkData.UploadScoreRequest, sent alongside the JSON.
            networkView.RPC("MessageReceived", networkPlayer,
                Network.player, JsonInterface.ObjectToJson(request, false), request.GetType().ToString());
        }

        public void SendRequest(RPCMode rpcMode, NetworkData.Request request)
        {
            networkView.RPC("MessageReceived", rpcMode,
                Network.player, JsonInterface.ObjectToJson(request, false), request.GetType().ToString());
        }

        public void SendResponse(NetworkPlayer networkPlayer, NetworkData.Response response)
        {
            networkView.RPC("MessageReceived", networkPlayer,
                Network.player, JsonInterface.ObjectToJson(response, false), response.GetType().ToString());
        }
    }
}
