// Stand-in for the game's login server (RAMClient: /checkuserexist, /retrieveserverlist,
// /registeruser, /login, /selectserver) and its news server (PopUpNews: news_en.php, news_cn.php,
// news_cns.php): one small HTTP server on 127.0.0.1, users kept in memory.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using Constant;
using Plugins.Json;
using RequestLocal;
using ResponseLocal;

namespace Servers
{
    public sealed class LoginNewsServer
    {
        public const int LOGIN_PORT = 25001;
        public const int NEWS_PORT = 80;
        const string DEFAULT_NEWS = "H0007BG000Welcome to the maze! A new hat waits in your wardrobe.";

        class User
        {
            public uint id;
            public string password;
            public string accessToken;
        }

        readonly HttpListener listener = new HttpListener();
        readonly object gate = new object();
        readonly Dictionary<string, User> users = new Dictionary<string, User>();
        uint lastUserId;

        /// <summary>The fixed server list that /retrieveserverlist answers and /selectserver picks from.</summary>
        public readonly ServerData[] servers =
        {
            new ServerData { id = 1, ip = "127.0.0.1", name = "Server 1", status = ServerData.Status.NORMAL },
            new ServerData { id = 2, ip = "127.0.0.1", name = "Server 2", status = ServerData.Status.CROWD },
            new ServerData { id = 3, ip = "127.0.0.1", name = "Server 3", status = ServerData.Status.SHUTDOWN },
        };

        /// <summary>News pages by path: 5 characters of reward ("H" head or "C" cloth and a 4-digit
        /// number), 5 of background name, then the text.</summary>
        public readonly ConcurrentDictionary<string, string> newsPages = new ConcurrentDictionary<string, string>();

        public LoginNewsServer() : this(LOGIN_PORT, NEWS_PORT) { }

        /// <summary>Every route answers on every port given.</summary>
        public LoginNewsServer(params int[] ports)
        {
            foreach (int port in ports)
                listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            foreach (string page in new[] { "/news_en.php", "/news_cn.php", "/news_cns.php" })
                newsPages[page] = DEFAULT_NEWS;
        }

        public void Start()
        {
            listener.Start();
            listener.BeginGetContext(Accept, null);
        }

        public void Stop()
        {
            listener.Close();
        }

        void Accept(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(result);
                listener.BeginGetContext(Accept, null);
            }
            catch (Exception)
            {
                return; // stopped
            }
            try
            {
                Answer(context);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("LoginNewsServer: " + e);
                context.Response.StatusCode = 500;
                context.Response.Close();
            }
        }

        void Answer(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            string news;
            if (newsPages.TryGetValue(path, out news))
            {
                Reply(context, 200, news);
                return;
            }
            NameValueCollection form = ReadForm(context.Request);
            object response;
            lock (gate)
            {
                switch (path)
                {
                    case "/checkuserexist": response = CheckUserExist(form["username"]); break;
                    case "/retrieveserverlist": response = ServerList(); break;
                    case "/registeruser": response = RegisterUser(form["data"]); break;
                    case "/login": response = Login(form["data"]); break;
                    case "/selectserver": response = SelectServer(form["data"]); break;
                    default: Reply(context, 404, "Not Found"); return;
                }
            }
            Reply(context, 200, JsonInterface.ObjectToJson(response, false));
        }

        static NameValueCollection ReadForm(HttpListenerRequest request)
        {
            if (!request.HasEntityBody) return new NameValueCollection();
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                return HttpUtility.ParseQueryString(reader.ReadToEnd());
        }

        static void Reply(HttpListenerContext context, int status, string body)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/plain; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        UserExistResponseData CheckUserExist(string username)
        {
            UserExistResponseData response = UserExistResponseData.Default();
            response.exist = username != null && users.ContainsKey(username);
            return response;
        }

        ServerListResponseData ServerList()
        {
            ServerListResponseData response = ServerListResponseData.Default();
            response.servers = servers;
            return response;
        }

        CreateUserResponseData RegisterUser(string data)
        {
            CreateUserResponseData response = CreateUserResponseData.Default();
            CreateUserRequest request = Decode<CreateUserRequest>(data, response);
            if (request == null) return response;
            if (users.ContainsKey(request.username))
            {
                response.error = Error.ERROR_USER_EXIST;
                return response;
            }
            users[request.username] = new User { id = ++lastUserId, password = request.password };
            response.success = true;
            return response;
        }

        LoginResponseData Login(string data)
        {
            LoginResponseData response = LoginResponseData.Default();
            LoginRequest request = Decode<LoginRequest>(data, response);
            if (request == null) return response;
            User user;
            if (!users.TryGetValue(request.username, out user) || user.password != request.password)
            {
                response.error = Error.ERROR_NO_USER_WRONG_PASSWORD;
                return response;
            }
            user.accessToken = Guid.NewGuid().ToString("N");
            response.success = true;
            response.user_id = user.id;
            response.accessToken = user.accessToken;
            return response;
        }

        SelectServerResponseData SelectServer(string data)
        {
            SelectServerResponseData response = SelectServerResponseData.Default();
            ServerSelectRequest request = Decode<ServerSelectRequest>(data, response);
            if (request == null) return response;
            User user = null;
            foreach (User u in users.Values)
                if (u.id == request.userId) user = u;
            if (user == null || user.accessToken == null || user.accessToken != request.accessToken)
            {
                response.error = Error.ERROR_INVALID_ACCESS;
                return response;
            }
            ServerData server = Array.Find(servers, s => s.id == request.serverId);
            if (server == null || server.status == ServerData.Status.SHUTDOWN)
            {
                response.error = Error.ERROR_SERVER_UNAVAILABLE;
                return response;
            }
            response.ip = server.ip;
            return response;
        }

        /// <summary>Reads the form's data with the game's own request decoding; on failure sets the
        /// response's error and gives null.</summary>
        static T Decode<T>(string data, BaseResponseData response) where T : BasicRequest
        {
            T request = data == null ? null : BasicRequest.ToRequest<T>(data);
            if (request == null) response.error = Error.ERROR_BAD_REQUEST;
            else if (request.ExpireDate()) { response.error = Error.ERROR_REQUEST_TIMEOUT; request = null; }
            return request;
        }
    }
}
