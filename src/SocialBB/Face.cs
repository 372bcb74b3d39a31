// Stand-in for the project's Facebook wrapper: the SDK is absent; Login signs the local player in, with no network.
using System.Collections;
using UnityEngine;

namespace SocialBB
{
	public class Face : SingletonMonoBehaviour<Face>
	{
		public enum ApiState
		{
			Initializing,
			LoggedOut,
			LoggedIn
		}

		public ApiState State { get; private set; }
		public string Name { get; set; }

		protected override void Awake()
		{
			base.Awake();
			State = ApiState.LoggedOut;
		}

		public IEnumerator Login()
		{
			State = ApiState.LoggedIn;
			Name = "You";
			Debug.Log("Facebook: signed in as " + Name);
			yield return TickerWait.ForUpdate();
		}

		public IEnumerator Logout()
		{
			State = ApiState.LoggedOut;
			yield return TickerWait.ForUpdate();
		}

		public IEnumerator FacebookInvite()
		{
			Debug.Log("Facebook: invites are not available here");
			yield return TickerWait.ForUpdate();
		}
	}
}
