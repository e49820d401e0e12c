// Stand-in for the Unity engine: the signed-in player of the Social API.
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
		string id { get; }
		string userName { get; }
		UserState state { get; }
	}
}
