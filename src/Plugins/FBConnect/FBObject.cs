/*
 * Plain data classes marked JsonRequire, which JsonInterface.JsonToObject fills from Graph API
 * replies. Their property names follow the JSON keys as written.
 */
using UnityEngine;
using Plugins.Json;
using System.Collections.Generic;

namespace Plugins.FBConnect{
[JsonRequire]
public class FBPaging
{
	public FBPaging()
	{
	}

	public string next{ get; set;}
	public Dictionary<string, string> cursors{ get; set;}
}

[JsonRequire]
public class FBPermission
{
	public FBPermission()
	{
	}

	public class Datum
	{
		public Datum()
		{
		}

		public string permission{ get; set;}

		public string status{ get; set;}
	}

	public List<Datum> data{ get; set;}
	public bool Granted(string permission){
		// The first entry with a matching name decides. A missing entry, or any status other than
		// "granted" such as "declined", gives false. A null data list throws.
		Datum item = data.Find(datum=>datum.permission == permission);
		if(item!= null && item.status == "granted"){
			return true;
		}
		return false;
	}
}

[JsonRequire]
public class FBInvitableFriend
{
	public FBInvitableFriend()
	{

	}

	public string id{ get; set;}
	public string name{ get; set;}
	public FBPicture picture{ get; set;}
}

[JsonRequire]
public class FBInvitableFriendList{
	/// <summary>
	/// A public field rather than a property, unlike the other classes here.
	/// </summary>
	public FBInvitableFriend[] data;
}

[JsonRequire]
public class FBPicture
{
	public FBPicture()
	{
	}

	public class FBPictureData
	{
		public FBPictureData()
		{
		}

		public bool is_silhouette{ get; set;}

		public string url{ get; set;}
	}

	public FBPictureData data{ get; set;}
}



[JsonRequire]
public class FBRequestList
{
	public FBRequestList()
	{
	}

	public FBAppRequest[] data{ get; set;}

	public FBPaging paging{ get; set;}
}
}
