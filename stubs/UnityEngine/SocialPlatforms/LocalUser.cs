// Stand-in for the Unity engine: the local player; signing in succeeds for the machine's user.
using System;

namespace UnityEngine.SocialPlatforms
{
	internal class LocalUser : ILocalUser
	{
		public bool authenticated { get; private set; }
		public string id { get { return authenticated ? Environment.UserName : "0"; } }
		public string userName { get { return authenticated ? Environment.UserName : ""; } }
		public UserState state { get { return authenticated ? UserState.Online : UserState.Offline; } }

		public void Authenticate(Action<bool> callback) { authenticated = true; Social.Later(callback, true); }
	}
}
