// Stand-in for the game's score server: answers the NetworkData requests that RAMScoreClient sends
// (user info, Facebook binding, display name, scores, leaderboards, friends, invites, record
// breaks) from an in-memory store, plugged into the engine stand-in's Network.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LocalData;
using NetworkData;
using Plugins.Json;
using UnityEngine;

namespace Servers
{
    public sealed class ScoreServer
    {
        public const string GAME_TYPE = "Race_A_Maze";
        public const string GAME_NAME = "Score";
        public const int LEADERBOARD_SIZE = 10;

        static readonly MethodInfo jsonToObject = typeof(JsonInterface).GetMethods()
            .First(m => m.Name == "JsonToObject" && m.IsGenericMethodDefinition);

        class User
        {
            public LocalData.UserData data;
            public bool invited;
            public int totalInvited;
            public int newInvites;
            public readonly List<BreakRecordData> breaks = new List<BreakRecordData>();
        }

        class Run
        {
            public int id;
            public string userId;
            public int zoneId;
            public int stageId;
            public double time;
            public DateTime at;
        }

        readonly List<User> users = new List<User>();
        readonly List<Run> runs = new List<Run>();

        /// <summary>Plugs this server into the Network stand-in, where MasterServer lists it.</summary>
        public void Start() { Network.RegisterServer(GAME_TYPE, GAME_NAME, this); }

        public void Stop() { Network.UnregisterServer(); }

        [RPC]
        void MessageReceived(NetworkPlayer sender, string message, string requestType)
        {
            Type type = typeof(Request).Assembly.GetType(requestType);
            var request = (Request)jsonToObject.MakeGenericMethod(type).Invoke(null, new object[] { message });
            Response response = Handle(request);
            response.requestId = request.requestId;
            Network.SendToClient(sender, "MessageReceived",
                new NetworkPlayer(), JsonInterface.ObjectToJson(response, false), response.GetType().ToString());
        }

        /// <summary>Answers one request as it arrives over the network (tests may call it to act as other players).</summary>
        public Response Handle(Request request)
        {
            if (request is UserInfoRequest) return new UserInfoResponse { userData = UserInfo(((UserInfoRequest)request).userId) };
            if (request is CheckFbBoundRequest)
            {
                string fbId = ((CheckFbBoundRequest)request).fbId;
                return new CheckFbBoundResponse(users.Any(u => u.data.fbId == fbId));
            }
            if (request is BoundFbRequest) return BoundFb((BoundFbRequest)request);
            if (request is UpdateDisplayNameRequest) return UpdateDisplayName((UpdateDisplayNameRequest)request);
            if (request is UploadScoreRequest) return new UploadScoreResponse { success = UploadScore((UploadScoreRequest)request) };
            if (request is GetScoreRequest)
            {
                var r = (GetScoreRequest)request;
                return new GetScoreResponse(Score(Best(r.userId, r.zoneId, r.stageId)));
            }
            if (request is LeaderboardRequest) return Leaderboard((LeaderboardRequest)request);
            if (request is GetFriendScoreRequest) return FriendScores((GetFriendScoreRequest)request);
            if (request is GetFriendTopStageRequest) return FriendTopStages((GetFriendTopStageRequest)request);
            if (request is NumOfBreakRecordRequest)
            {
                User user = Find(((NumOfBreakRecordRequest)request).userId);
                return new NumOfBreakRecordResponse(user == null ? 0 : user.breaks.Count);
            }
            if (request is GetBreakRecordRequest)
            {
                User user = Find(((GetBreakRecordRequest)request).userId);
                BreakRecordData[] breaks = user == null ? new BreakRecordData[0] : user.breaks.ToArray();
                if (user != null) user.breaks.Clear();
                return new GetBreakRecordResponse(breaks);
            }
            if (request is InvitePlayerRequest) return new InvitePlayerResponse(Invite((InvitePlayerRequest)request));
            if (request is GetInvitedRequest)
            {
                User user = Find(((GetInvitedRequest)request).userId);
                if (user == null) return new GetInvitedResponse(0, 0);
                var response = new GetInvitedResponse(user.totalInvited, user.newInvites);
                user.newInvites = 0;
                return response;
            }
            if (request is AlreadyInvitedRequest)
            {
                User user = Find(((AlreadyInvitedRequest)request).userId);
                return new AlreadyInvitedResponse(user != null && user.invited);
            }
            if (request is NumOfNewInviteRequest)
            {
                User user = Find(((NumOfNewInviteRequest)request).userId);
                return new NumOfNewInviteResponse(user == null ? 0 : user.newInvites);
            }
            throw new ArgumentException("Unknown request " + request.GetType());
        }

        User Find(string userId)
        {
            return users.FirstOrDefault(u => u.data.userId == userId);
        }

        /// <summary>An unknown or empty id gets a new user with its own invite code.</summary>
        LocalData.UserData UserInfo(string userId)
        {
            User user = Find(userId);
            if (user == null)
            {
                int id = users.Count + 1;
                user = new User { data = new LocalData.UserData { userId = id.ToString(), inviteCode = id.ToString("000000") } };
                users.Add(user);
            }
            return user.data;
        }

        /// <summary>An fbId already bound answers with its user, so the player moves to that account.</summary>
        BoundFbResponse BoundFb(BoundFbRequest request)
        {
            User owner = users.FirstOrDefault(u => u.data.fbId == request.fbId);
            if (owner != null) return new BoundFbResponse(true, owner.data.userId);
            User user = Find(request.userId);
            if (user == null) return new BoundFbResponse(false, null);
            user.data.fbId = request.fbId;
            return new BoundFbResponse(true, user.data.userId);
        }

        UpdateDisplayNameResponse UpdateDisplayName(UpdateDisplayNameRequest request)
        {
            User user = Find(request.userId);
            if (user == null || string.IsNullOrEmpty(request.displayName)) return new UpdateDisplayNameResponse(false);
            user.data.displayName = request.displayName;
            return new UpdateDisplayNameResponse(true);
        }

        /// <summary>Keeps the run; a run that beats a world best (widest period first), or else the
        /// player's own best, leaves a record break for the player.</summary>
        bool UploadScore(UploadScoreRequest request)
        {
            User user = Find(request.userId);
            if (user == null) return false;
            DateTime now = DateTime.UtcNow;
            BreakRecordData.Type broken = BreakRecordData.Type.NONE;
            foreach (BreakRecordData.Type type in new[] { BreakRecordData.Type.ALL, BreakRecordData.Type.MONTH, BreakRecordData.Type.WEEK })
            {
                DateTime since = Since(type.ToString(), now);
                if (!runs.Any(r => r.zoneId == request.zoneId && r.stageId == request.stageId && r.at >= since && r.time <= request.timeUsed))
                {
                    broken = type;
                    break;
                }
            }
            Run best = Best(user.data.userId, request.zoneId, request.stageId);
            if (broken != BreakRecordData.Type.NONE || best == null || request.timeUsed < best.time)
                user.breaks.Add(new BreakRecordData(user.data.userId, request.zoneId, request.stageId, broken));
            runs.Add(new Run { id = runs.Count + 1, userId = user.data.userId, zoneId = request.zoneId, stageId = request.stageId, time = request.timeUsed, at = now });
            return true;
        }

        /// <summary>Start of a period named as in both enums: WEEK 7 days, MONTH 30 days, else all time.</summary>
        static DateTime Since(string period, DateTime now)
        {
            switch (period)
            {
                case "WEEK": return now.AddDays(-7);
                case "MONTH": return now.AddDays(-30);
                default: return DateTime.MinValue;
            }
        }

        Run Best(string userId, int zoneId, int stageId)
        {
            return runs.Where(r => r.userId == userId && r.zoneId == zoneId && r.stageId == stageId)
                .OrderBy(r => r.time).FirstOrDefault();
        }

        static ScoreData Score(Run run)
        {
            if (run == null) return null;
            return new ScoreData
            {
                scoreId = run.id.ToString(), userId = run.userId, zoneId = run.zoneId, stageId = run.stageId,
                bestTime = (float)run.time, lastUpdate = run.at
            };
        }

        /// <summary>Each player's best time on the stage within the period, fastest first.</summary>
        LeaderboardResponse Leaderboard(LeaderboardRequest request)
        {
            DateTime since = Since(request.type.ToString(), DateTime.UtcNow);
            LearderboardData[] rows = runs
                .Where(r => r.zoneId == request.zoneId && r.stageId == request.stageId && r.at >= since)
                .GroupBy(r => r.userId)
                .Select(g => new LearderboardData { displayName = Find(g.Key).data.displayName ?? string.Empty, bestTime = (float)g.Min(r => r.time) })
                .OrderBy(d => d.bestTime)
                .Take(LEADERBOARD_SIZE)
                .ToArray();
            return new LeaderboardResponse(rows);
        }

        GetFriendScoreResponse FriendScores(GetFriendScoreRequest request)
        {
            var scores = new List<FriendScoreData.Local>();
            foreach (string fbId in request.friendsFbId ?? new string[0])
            {
                User friend = users.FirstOrDefault(u => u.data.fbId == fbId);
                Run best = friend == null ? null : Best(friend.data.userId, request.zoneId, request.stageId);
                if (best != null)
                    scores.Add(new FriendScoreData.Local { fbId = fbId, zoneId = best.zoneId, stageId = best.stageId, bestTime = best.time });
            }
            return new GetFriendScoreResponse { scoreDatas = scores.ToArray() };
        }

        /// <summary>Each friend's furthest stage with a time in the zone.</summary>
        GetFriendTopStageResponse FriendTopStages(GetFriendTopStageRequest request)
        {
            var stages = new List<FriendTopStageData>();
            foreach (string fbId in request.friendsFbId ?? new string[0])
            {
                User friend = users.FirstOrDefault(u => u.data.fbId == fbId);
                if (friend == null) continue;
                Run[] played = runs.Where(r => r.userId == friend.data.userId && r.zoneId == request.zoneId).ToArray();
                if (played.Length > 0)
                    stages.Add(new FriendTopStageData { fbId = fbId, zoneId = request.zoneId, stageId = played.Max(r => r.stageId) });
            }
            return new GetFriendTopStageResponse { friendData = stages.ToArray() };
        }

        /// <summary>A player may enter one other player's invite code, once.</summary>
        bool Invite(InvitePlayerRequest request)
        {
            User user = Find(request.userId);
            User inviter = users.FirstOrDefault(u => u.data.inviteCode == request.inviteCode);
            if (user == null || inviter == null || inviter == user || user.invited) return false;
            user.invited = true;
            inviter.totalInvited++;
            inviter.newInvites++;
            return true;
        }
    }
}
