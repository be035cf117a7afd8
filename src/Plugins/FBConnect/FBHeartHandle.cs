/*
 * Wraps Facebook app requests as heart records, each tagged gift, request or other according to
 * its data string. It then splits a batch so that each sender keeps only one request. Convert maps
 * requests one to one. RedundanceProcress sorts the requests newest first and keeps the first one
 * per sender fbId, putting that sender's older ones in the redundant set. It then appends every
 * gift to the available set. OTHER entries appear in neither output.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Plugins.FBConnect{
public class FBHeartHandle{
	public enum Type{
		GIFT,
		REQUEST,
		OTHER
	};
	public const string KEY_GIFT = "heart gift";
	public const string KEY_REQUEST = "heart request";
	public string requestId{ get; protected set;}
    public string fbId{ get; protected set;}
    public DateTime createDate{ get; protected set;}
	public Type type{ get; protected set;}
	public FBHeartHandle(FBAppRequest request){
        requestId = request.id;
        fbId = request.from.id;
		// Data matching neither key, such as a plain invite, is OTHER and neither gift nor request.
		switch(request.data){
		case KEY_GIFT:
			type = Type.GIFT;
			break;
		case KEY_REQUEST:
			type = Type.REQUEST;
			break;		
		default:
			type = Type.OTHER;
			break;
		}
        createDate = request.GetCreateTime();
    }
    /// <summary>
    /// The output has the same length and order as the input. A null element throws in the
    /// constructor when it reads request.id.
    /// </summary>
    public static FBHeartHandle[] Convert(FBAppRequest[] requests)
    {
        FBHeartHandle[] result = new FBHeartHandle[requests.Length];
        for (int i = 0; i < requests.Length; i++)
        {
            result[i] = new FBHeartHandle(requests[i]);
        }
        return result;
    }

    /// <summary>
    /// Redundances the procress./抓重複
    /// </summary>
    /// <param name="inArray">In array.</param>
    /// <param name="available">Available.</param>
    /// <param name="redundance">Redundance.</param>
    public static void RedundanceProcress(FBHeartHandle[] inArray, out FBHeartHandle[] available, out FBHeartHandle[] redundance)
    {
        List<FBHeartHandle> outAvailable = new List<FBHeartHandle>();
        List<FBHeartHandle> outRedundance = new List<FBHeartHandle>();
        // Only REQUEST entries take part in duplicate detection. Gifts are added later without any
        // check.
        FBHeartHandle[] requests = Array.FindAll<FBHeartHandle>(inArray, handle => handle.type == Type.REQUEST);
        // The negated comparison sorts by createDate in descending order. For example, two
        // requests from one fbId created on the 2nd and the 5th: the 5th is kept and the 2nd goes
        // to redundance.
        Array.Sort(requests, delegate(FBHeartHandle x, FBHeartHandle y)
        	{
                        return -x.createDate.CompareTo(y.createDate);
                    });
        for (int i = 0; i < requests.Length; i++)
        {
            FBHeartHandle cur = requests[i];
            // Duplicates are judged by fbId alone, with a linear scan of the handles kept so far.
            if(outAvailable.Exists(kept=>kept.fbId == cur.fbId))
            {
				outRedundance.Add(cur);
            }else
            {
                outAvailable.Add(cur);
            }
        }
		// Gifts are appended after the kept requests, so available lists requests first, newest
		// first, then gifts in input order.
		outAvailable.AddRange(Array.FindAll<FBHeartHandle>(inArray, handle => handle.type == Type.GIFT));
        available = outAvailable.ToArray();
        redundance = outRedundance.ToArray();
    }
}
}
