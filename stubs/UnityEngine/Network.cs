// Stand-in for Unity's networking (Network, MasterServer, NetworkView, RPCs), in process: the host
// plugs a server object in, MasterServer lists it, RPCs to the server reach its [RPC] methods and
// its replies call [RPC] methods on the client's NetworkView objects. Everything sent is delivered
// at the start of the next frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum RPCMode { Server }

    public enum NetworkConnectionError { NoError, ConnectionFailed }

    public enum NetworkDisconnection { LostConnection, Disconnected }

    /// <summary>A peer: 0 is the server, 1 the (only) client.</summary>
    public struct NetworkPlayer
    {
        readonly int index;

        internal NetworkPlayer(int index) { this.index = index; }

        public override string ToString() { return index.ToString(); }
    }

    public sealed class HostData
    {
        public string gameType;
        public string gameName;
        public int connectedPlayers;
        public bool useNat;
    }

    public static class MasterServer
    {
        static HostData[] hosts = new HostData[0];

        public static string ipAddress;
        public static int port;

        public static void ClearHostList() { hosts = new HostData[0]; }

        /// <summary>Lists the plugged-in server when its game type matches; nothing when none is plugged in.</summary>
        public static void RequestHostList(string gameType)
        {
            hosts = Network.server != null && Network.serverType == gameType
                ? new[] { new HostData { gameType = gameType, gameName = Network.serverName, connectedPlayers = Network.connected ? 1 : 0 } }
                : new HostData[0];
        }

        public static HostData[] PollHostList() { return (HostData[])hosts.Clone(); }
    }

    public static class Network
    {
        static readonly NetworkPlayer serverPlayer = new NetworkPlayer(0);
        static readonly NetworkPlayer clientPlayer = new NetworkPlayer(1);
        internal static object server;
        internal static string serverType, serverName;
        internal static bool connected;

        public static NetworkPlayer player { get { return clientPlayer; } }

        public static NetworkPlayer[] connections { get { return connected ? new[] { serverPlayer } : new NetworkPlayer[0]; } }

        public static NetworkConnectionError Connect(HostData host, string password)
        {
            bool found = server != null && host.gameType == serverType && host.gameName == serverName;
            Post(() =>
            {
                connected = found;
                if (found) SendToAll("OnConnectedToServer", null);
                else SendToAll("OnFailedToConnect", NetworkConnectionError.ConnectionFailed);
            });
            return NetworkConnectionError.NoError;
        }

        public static void CloseConnection(NetworkPlayer target, bool sendDisconnectionNotification)
        {
            if (!connected) return;
            connected = false;
            Post(() => SendToAll("OnDisconnectedFromServer", NetworkDisconnection.Disconnected));
        }

        /// <summary>Host entry: plugs a server in. RPCs sent to the server call its [RPC] methods by name.</summary>
        public static void RegisterServer(string gameType, string gameName, object serverObject)
        {
            serverType = gameType;
            serverName = gameName;
            server = serverObject;
        }

        /// <summary>Host entry: unplugs the server; a connected client loses its connection.</summary>
        public static void UnregisterServer()
        {
            server = null;
            if (!connected) return;
            connected = false;
            Post(() => SendToAll("OnDisconnectedFromServer", NetworkDisconnection.LostConnection));
        }

        /// <summary>Server entry: calls the [RPC] method on the components of every live NetworkView's object.</summary>
        public static void SendToClient(NetworkPlayer target, string method, params object[] args)
        {
            Post(() =>
            {
                if (!connected || !target.Equals(clientPlayer)) return;
                foreach (GameObject go in Engine.SceneObjects())
                {
                    if (!go.activeInHierarchy || !go.GetComponents<NetworkView>().Any(v => v.enabled)) continue;
                    foreach (Component c in go.components.ToArray())
                        if (c is MonoBehaviour && !c.destroyed) CallRpc(c, method, args);
                }
            });
        }

        internal static void SendToServer(string method, object[] args)
        {
            if (!connected)
            {
                Debug.LogError("Can't send RPC function since no connection was started");
                return;
            }
            Post(() =>
            {
                if (connected && server != null) CallRpc(server, method, args);
            });
        }

        /// <summary>Engine hook for Engine.Reset: drops the connection (Engine.Reset drops pending messages); the server stays plugged in.</summary>
        internal static void Reset()
        {
            connected = false;
            MasterServer.ClearHostList();
        }

        // Delivered on the next frame: what was sent before a frame arrives in it.
        static void Post(Action a) { Engine.NextFrame(a); }

        static void SendToAll(string message, object arg)
        {
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour && ((MonoBehaviour)c).enabled && !c.destroyed) Engine.Send(c, message, arg);
            }
        }

        static void CallRpc(object target, string method, object[] args)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                MethodInfo m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == method && !x.IsAbstract && x.GetParameters().Length == args.Length && Attribute.IsDefined(x, typeof(RPC), true));
                if (m == null) continue;
                m.Invoke(target, args);
                return;
            }
        }
    }

    public sealed class NetworkView : Behaviour
    {
        public void RPC(string name, RPCMode mode, params object[] args) { Network.SendToServer(name, args); }

        public void RPC(string name, NetworkPlayer target, params object[] args)
        {
            if (target.Equals(Network.player)) Network.SendToClient(target, name, args);
            else Network.SendToServer(name, args);
        }
    }

    public partial class Component
    {
        public NetworkView networkView { get { return owner.GetComponent<NetworkView>(); } }
    }
}
