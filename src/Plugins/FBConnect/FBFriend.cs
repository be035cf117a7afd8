/*
 * Plain data: one friend, and a list wrapping a friend array.
 */
namespace Plugins.FBConnect
{
	public class FBFriend
	{
		public string name;
		public string id;
		public FBPicture picture;
	}

	public class FBFriendList
	{
		public FBFriend[] data {get;set;}	
	}
}
