/*
 * Defines the message classes exchanged with the score server: each Request subclass pairs with a
 * Response subclass of matching name, and NetworkBase sends them as JSON. Request carries a
 * requestId that GenerateRequestId fills in, Response carries a requestId field, and UserRequest
 * adds the userId shared by many requests. Every class has a public parameterless constructor; the
 * others copy arguments into fields, and some responses wrap LocalData objects in their Local
 * forms.
 */
using System;
using LocalData;

namespace NetworkData
{
    /// <summary>
    /// Derives from UserRequest, so userId comes from the base class.
    /// </summary>
    public class UploadScoreRequest : UserRequest
    {
        public int zoneId;

        public int stageId;

        public double timeUsed;

        public UploadScoreRequest()
        {

        }

        /// <summary>
        /// Copies all four fields of the upload record, including timeUsed, which arrives as
        /// float.MaxValue if it was never set.
        /// </summary>
        public UploadScoreRequest(LocalData.UploadScoreData data)
        {
            this.userId = data.userId;
            this.zoneId = data.zoneId;
            this.stageId = data.stageId;
            this.timeUsed = data.timeUsed;
        }
    }

    public class UploadScoreResponse : Response
    {
        public bool success;

        public UploadScoreResponse()
        {

        }
    }

    /// <summary>
    /// Derives from Request directly and declares its own userId, which UserData.GetUserInfo fills
    /// from the saved id.
    /// </summary>
    public class UserInfoRequest : Request
    {
        public string userId;

        public UserInfoRequest()
        {

        }
    }

    public class UserInfoResponse : Response
    {
        /// <summary>
        /// Carries a UserData object itself; UserData.GetUserInfo saves its userId.
        /// </summary>
        public LocalData.UserData userData;

        public UserInfoResponse()
        {

        }
    }

    public class CheckFbBoundRequest : Request
    {
        public string fbId;

        public CheckFbBoundRequest()
        {

        }

        public CheckFbBoundRequest(string fbId)
        {
            this.fbId = fbId;
        }
    }

    public class CheckFbBoundResponse : Response
    {
        public bool exist;

        public CheckFbBoundResponse()
        {

        }

        public CheckFbBoundResponse(bool exist)
        {
            this.exist = exist;
        }
    }

    /// <summary>
    /// Declares userId itself instead of inheriting it from UserRequest.
    /// </summary>
    public class BoundFbRequest : Request
    {
        public string userId;

        public string fbId;

        public BoundFbRequest()
        {

        }

        public BoundFbRequest(string userId, string fbId)
        {
            this.userId = userId;
            this.fbId = fbId;
        }
    }

    public class BoundFbResponse : Response
    {
        public bool success;
        public string userId;

        public BoundFbResponse()
        {

        }
        
        /// <summary>
        /// The exist argument is stored in success.
        /// </summary>
        public BoundFbResponse(bool exist, string userId)
        {
            this.success = exist;
            this.userId = userId;
        }
    }

    public class UpdateDisplayNameRequest : UserRequest
    {
        public string displayName;
        
        public UpdateDisplayNameRequest()
        {
            
        }
        
        public UpdateDisplayNameRequest(string userId, string displayName)
        {
            this.userId = userId;
            this.displayName = displayName;
        }
    }

    public class UpdateDisplayNameResponse : Response
    {
        public bool success;
        
        public UpdateDisplayNameResponse()
        {
            
        }
        
        public UpdateDisplayNameResponse(bool success)
        {
            this.success = success;
        }
    }

    public class GetScoreRequest : UserRequest
    {
        public int zoneId;

        public int stageId;

        public GetScoreRequest()
        {

        }

        public GetScoreRequest(string userId, int zoneId, int stageId)
        {
            this.userId = userId;
            this.zoneId = zoneId;
            this.stageId = stageId;
        }
    }

    public class GetScoreResponse : Response
    {
        public LocalData.ScoreData.Local scoreData;

        public GetScoreResponse()
        {

        }

        /// <summary>
        /// A null record leaves scoreData null; otherwise it is wrapped in ScoreData.Local.
        /// </summary>
        public GetScoreResponse(LocalData.ScoreData data)
        {
            if(data != null)
                this.scoreData = new LocalData.ScoreData.Local(data);
        }
    }

    public class LeaderboardRequest : Request
    {
        public LocalData.LearderboardData.Type type;
        public int zoneId;
        public int stageId;

        public LeaderboardRequest()
        {

        }

        public LeaderboardRequest(LocalData.LearderboardData.Type type, int zoneId, int stageId)
        {
            this.type = type;
            this.zoneId = zoneId;
            this.stageId = stageId;
        }
    }

    public class LeaderboardResponse : Response
    {
        public LocalData.LearderboardData.Local[] data;

        public LeaderboardResponse()
        {

        }

        /// <summary>
        /// Builds a Local array of the same length, wrapping each entry at the same index.
        /// </summary>
        public LeaderboardResponse(LocalData.LearderboardData[] data)
        {
            LocalData.LearderboardData.Local[] newData = new LocalData.LearderboardData.Local[data.Length];
            for (int i = 0; i < data.Length; i++)
			{
			    newData[i] = new LocalData.LearderboardData.Local(data[i]);
			}
            this.data = newData;
        }
    }

    /// <summary>
    /// Has only a parameterless constructor, so the caller sets zoneId, stageId and friendsFbId
    /// field by field.
    /// </summary>
    public class GetFriendScoreRequest : UserRequest
    {
        public int zoneId;
        public int stageId;
        public string[] friendsFbId;

        public GetFriendScoreRequest()
        {

        }

    }

    public class GetFriendScoreResponse : Response
    {
        public LocalData.FriendScoreData.Local[] scoreDatas;

        public GetFriendScoreResponse()
        {

        }

    }

    public class NumOfBreakRecordRequest : UserRequest
    {
        public NumOfBreakRecordRequest()
        {
            
        }
        
        public NumOfBreakRecordRequest(string userId)
        {
            this.userId = userId;
        }
    }
    
    public class NumOfBreakRecordResponse : Response
    {
        /// <summary>
        /// The setter is private, so only the constructor assigns number here.
        /// </summary>
        public int number{get; private set;}
        
        public NumOfBreakRecordResponse()
        {
            
        }
        
        public NumOfBreakRecordResponse(int number)
        {
            this.number = number;
        }
    }

    public class GetBreakRecordRequest : UserRequest
    {
        public GetBreakRecordRequest()
        {

        }

        public GetBreakRecordRequest(string userId)
        {
            this.userId = userId;
        }
    }

    public class GetBreakRecordResponse : Response
    {
        /// <summary>
        /// Holds the LocalData records directly rather than a Local form, and only the constructor
        /// assigns it.
        /// </summary>
        public LocalData.BreakRecordData[] scoreDatas{get; private set;}

        public GetBreakRecordResponse()
        {

        }

        public GetBreakRecordResponse(LocalData.BreakRecordData[] scoreDatas)
        {
            this.scoreDatas = scoreDatas;
        }
    }
    
    /// <summary>
    /// Like GetFriendScoreRequest, it is filled field by field after construction.
    /// </summary>
    public class GetFriendTopStageRequest : UserRequest
    {
        public int    zoneId;
        public string[] friendsFbId;
        
        public GetFriendTopStageRequest()
        {
            
        }
        
    }
    
    public class GetFriendTopStageResponse : Response
    {
        public LocalData.FriendTopStageData[] friendData;
        
        public GetFriendTopStageResponse()
        {
            
        }
        
    }
    public class InvitePlayerRequest : UserRequest
    {
        public string inviteCode;

        public InvitePlayerRequest()
        {

        }

        /// <summary>
        /// Arguments come as invite code first, then user id; UserData.InvitePlayer passes them in
        /// that order.
        /// </summary>
        public InvitePlayerRequest(string inviteCode, string userId)
        {
            this.userId = userId;
            this.inviteCode = inviteCode;
        }
    }

    public class InvitePlayerResponse : Response
    {
        public bool success;

        public InvitePlayerResponse()
        {

        }

        public InvitePlayerResponse(bool success)
        {
            this.success = success;
        }
    }

    public class GetInvitedRequest : UserRequest
    {
        public GetInvitedRequest()
        {

        }

        public GetInvitedRequest(string userId)
        {
            this.userId = userId;
        }
    }
    

    /// <summary>
    /// Both counts are set only through the two-argument constructor; UserData.GetInvite hands them
    /// to its callback as total first, added second.
    /// </summary>
    public class GetInvitedResponse : Response
    {
        public int totalInvited{get; private set;}
        public int addedInvite{get; private set;}

        public GetInvitedResponse()
        {

        }

        public GetInvitedResponse(int totalInvited, int addedInvite)
        {
            this.totalInvited = totalInvited;
            this.addedInvite = addedInvite;
        }
    }

    public class AlreadyInvitedRequest : UserRequest
    {
        public AlreadyInvitedRequest()
        {

        }

        public AlreadyInvitedRequest(string userId)
        {
            this.userId = userId;
        }
    }
    

    public class AlreadyInvitedResponse : Response
    {
        public bool already;

        public AlreadyInvitedResponse()
        {

        }

        /// <summary>
        /// The exist argument is stored in already.
        /// </summary>
        public AlreadyInvitedResponse(bool exist)
        {
            this.already = exist;
        }
    }

    public class NumOfNewInviteRequest : UserRequest
    {
        public NumOfNewInviteRequest()
        {

        }

        public NumOfNewInviteRequest(string userId)
        {
            this.userId = userId;
        }
    }
    
    public class NumOfNewInviteResponse : Response
    {
        public int number{get; private set;}
        
        public NumOfNewInviteResponse()
        {
            
        }
        
        public NumOfNewInviteResponse(int number)
        {
            this.number = number;
        }
    }

    public abstract class Request
    {
        public int requestId{get; private set;}

        protected Request()
        {

        }

        public void GenerateRequestId()
        {
            // Joins the four ten-thousandths-of-a-second digits of the UTC time with a random int
            // from 100 to 998 (Range excludes its upper int bound): "0420" and "517" give
            // "0420517", parsed as 420517, so results lie between 100 and 9999998, within int
            // range.
            requestId = int.Parse(DateTime.UtcNow.ToString("ffff") + UnityEngine.Random.Range(100, 999));
        }
    }

    public abstract class Response
    {
        /// <summary>
        /// A public field rather than Request's privately set property, so any code can assign it.
        /// </summary>
        public int requestId;

        protected Response()
        {

        }
    }

    /// <summary>
    /// Base for requests that identify the player by userId.
    /// </summary>
    public abstract class UserRequest : Request
    {
        public string userId;

        protected UserRequest()
        {

        }
    }
}
