// Stand-in for the Facebook SDK: an in-memory sign-in. The local user logs in at once; friends and
// app requests addressed to the user are kept in memory and filled by tests (AddFriend,
// AddIncomingRequest); sent app requests are recorded in SentRequests. As the SDK does, every call
// answers its callback on a later frame of the engine's loop, never inside the call.
using System;
using System.Collections.Generic;
using System.Globalization;
using Facebook;
using Facebook.MiniJSON;
using UnityEngine;

public static class FB
{
    public const string LocalUserId = "100000000000001";
    public const string LocalUserName = "Local Player";

    public class SentRequest
    {
        public string message;
        public string[] to;
        public string data;
    }

    private class Friend
    {
        public string id;
        public string name;
        public bool installed;
    }

    private class Request
    {
        public string id;
        public string fromId;
        public string fromName;
        public string data;
        public DateTime created;
    }

    private static readonly List<Friend> friends = new List<Friend>();
    private static readonly List<Request> incoming = new List<Request>();
    private static string grantedScope = string.Empty;
    private static int nextId;

    public static readonly List<SentRequest> SentRequests = new List<SentRequest>();

    public static bool IsLoggedIn { get; private set; }

    public static string UserId
    {
        get { return IsLoggedIn ? LocalUserId : string.Empty; }
    }

    public static void Reset()
    {
        IsLoggedIn = false;
        grantedScope = string.Empty;
        friends.Clear();
        incoming.Clear();
        SentRequests.Clear();
        nextId = 0;
    }

    public static void AddFriend(string id, string name, bool installed)
    {
        friends.Add(new Friend { id = id, name = name, installed = installed });
    }

    // Returns the new request's id; created defaults to now.
    public static string AddIncomingRequest(string fromId, string fromName, string data, DateTime? created = null)
    {
        Request request = new Request();
        request.id = NewId();
        request.fromId = fromId;
        request.fromName = fromName;
        request.data = data;
        request.created = created ?? DateTime.UtcNow;
        incoming.Add(request);
        return request.id;
    }

    public static void Init(InitDelegate onInitComplete, object onHideUnity, string authResponse)
    {
        Engine.NextFrame(() => onInitComplete());
    }

    public static void Login(string scope, FacebookDelegate callback)
    {
        grantedScope = scope ?? string.Empty;
        IsLoggedIn = true;
        Dictionary<string, object> answer = new Dictionary<string, object>();
        answer["user_id"] = LocalUserId;
        Answer(callback, answer);
    }

    public static void Logout()
    {
        IsLoggedIn = false;
    }

    public static void API(string query, HttpMethod method, FacebookDelegate callback)
    {
        if (!IsLoggedIn)
        {
            Fail(callback, "Not logged in.");
            return;
        }
        string path = query.Split('?')[0].Trim('/');
        if (method == HttpMethod.DELETE)
        {
            if (incoming.RemoveAll(r => r.id == path) == 0)
            {
                Fail(callback, "Unknown object: " + path);
                return;
            }
            Answer(callback, true);
            return;
        }
        if (method != HttpMethod.GET)
        {
            Fail(callback, "Unsupported method.");
            return;
        }
        if (path == "me/permissions" || path == LocalUserId + "/permissions")
        {
            List<object> data = new List<object>();
            data.Add(Permission("public_profile"));
            foreach (string name in grantedScope.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                data.Add(Permission(name.Trim()));
            }
            Answer(callback, Data(data));
        }
        else if (path == "me/friends" || path == "me/invitable_friends")
        {
            bool installed = path == "me/friends";
            List<object> data = new List<object>();
            foreach (Friend friend in friends)
            {
                if (friend.installed == installed)
                {
                    data.Add(Profile(friend.id, friend.name));
                }
            }
            Answer(callback, Data(data));
        }
        else if (path == "me/apprequests")
        {
            List<object> data = new List<object>();
            foreach (Request request in incoming)
            {
                Dictionary<string, object> item = new Dictionary<string, object>();
                item["id"] = request.id;
                item["to"] = Person(LocalUserId, LocalUserName);
                item["from"] = Person(request.fromId, request.fromName);
                item["data"] = request.data;
                item["created_time"] = request.created.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'+0000'", CultureInfo.InvariantCulture);
                data.Add(item);
            }
            Answer(callback, Data(data));
        }
        else if (path == "me" || path == LocalUserId)
        {
            Answer(callback, Profile(LocalUserId, LocalUserName));
        }
        else
        {
            Friend friend = friends.Find(f => f.id == path);
            if (friend == null)
            {
                Fail(callback, "Unknown object: " + path);
                return;
            }
            Answer(callback, Profile(friend.id, friend.name));
        }
    }

    public static void AppRequest(string message, string[] to, string filters, string[] excludeIds, int? maxRecipients, string data, string title, FacebookDelegate callback)
    {
        if (!IsLoggedIn)
        {
            Fail(callback, "Not logged in.");
            return;
        }
        SentRequest sent = new SentRequest();
        sent.message = message;
        sent.to = to ?? new string[0];
        sent.data = data;
        SentRequests.Add(sent);
        Dictionary<string, object> answer = new Dictionary<string, object>();
        answer["request"] = NewId();
        answer["to"] = new List<object>(sent.to);
        Answer(callback, answer);
    }

    public static class Canvas
    {
        // Grants nothing: payments always answer with an error.
        public static void Pay(string product, string action, int quantity, int? quantityMin, int? quantityMax, string requestId, string pricepointId, string testCurrency, FacebookDelegate callback)
        {
            Fail(callback, "Payments are not available.");
        }
    }

    private static string NewId()
    {
        nextId++;
        return nextId.ToString(CultureInfo.InvariantCulture);
    }

    private static Dictionary<string, object> Data(List<object> data)
    {
        Dictionary<string, object> answer = new Dictionary<string, object>();
        answer["data"] = data;
        return answer;
    }

    private static Dictionary<string, object> Permission(string name)
    {
        Dictionary<string, object> item = new Dictionary<string, object>();
        item["permission"] = name;
        item["status"] = "granted";
        return item;
    }

    private static Dictionary<string, object> Person(string id, string name)
    {
        Dictionary<string, object> item = new Dictionary<string, object>();
        item["name"] = name;
        item["id"] = id;
        return item;
    }

    // A profile with a blank picture: an empty url, which the picture loaders treat as no picture.
    private static Dictionary<string, object> Profile(string id, string name)
    {
        Dictionary<string, object> picture = new Dictionary<string, object>();
        picture["is_silhouette"] = true;
        picture["url"] = string.Empty;
        Dictionary<string, object> item = Person(id, name);
        item["picture"] = new Dictionary<string, object> { { "data", picture } };
        return item;
    }

    private static void Answer(FacebookDelegate callback, object answer)
    {
        if (callback != null)
        {
            FBResult result = new FBResult(Json.Serialize(answer), null);
            Engine.NextFrame(() => callback(result));
        }
    }

    private static void Fail(FacebookDelegate callback, string error)
    {
        if (callback != null)
        {
            Engine.NextFrame(() => callback(new FBResult(string.Empty, error)));
        }
    }
}
