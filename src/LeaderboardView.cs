/*
 * Leaderboard screen with friends and global tabs. Showing it with a score first logs in to the
 * social service, then submits the score and fills both lists, or raises LoginFailed if login did
 * not succeed. The inFriends flag decides which list's collider takes touches.
 */
using System.Collections;
using System;

public class LeaderboardView : Gui2View {
	public event Action LoginFailed;
	
	public UnityEngine.GameObject Processing;
	public LeaderboardViewList FriendsList;
	public LeaderboardViewList GlobalList;
	public Gui2Button GlobalButton;
	public Gui2Button FriendsButton;

	private bool inFriends = true;

	protected override void Start() {
		base.Start();

		// Starts posed at the end of the friends toggle, matching inFriends being true.
		GoToLastFrame("ToggleFriends");
		
		GlobalButton.Click = delegate {
			if (inFriends) {
				Play("ToggleGlobal");
				inFriends = false;
				UpdateListColliders();
			}
		};
		FriendsButton.Click = delegate {
			if (!inFriends) {
				Play("ToggleFriends");
				inFriends = true;
				UpdateListColliders();
			}
		};
		
		UpdateListColliders();
	}
	
	/// <summary>
	/// Only the shown list's collider is enabled, so drags scroll that list.
	/// </summary>
	void UpdateListColliders() {
		FriendsList.GetComponent<UnityEngine.Collider2D>().enabled = inFriends;
		GlobalList.GetComponent<UnityEngine.Collider2D>().enabled = !inFriends;
	}

	public override void ShowAnimated () {
		base.ShowAnimated();
	}
	
	public void ShowAnimatedWithScore(int score) {
		ShowAnimated();
		RunCoroutine(FacebookLogin(score));
	}
	
	IEnumerator FacebookLogin(int score) {
		FriendsList.DestroyItems();
		GlobalList.DestroyItems();
		Processing.gameObject.SetActive(true);
		yield return TickerWait.ForCoroutine(RunCoroutine(SingletonMonoBehaviour<SocialBB.Face>.Instance.Login()));
		Processing.gameObject.SetActive(false);
		if (SingletonMonoBehaviour<SocialBB.Face>.Instance.State == SocialBB.Face.ApiState.LoggedIn) ShowLeaderboard(score);
		else if (LoginFailed != null) LoginFailed();
	}
	
	public void ShowLeaderboard(int score) {
		RunCoroutine(ShowLeaderboardCoroutine(score));
	}
	
	/// <summary>
	/// Leaderboard key: the loaded resource name, or "level_" plus the index, e.g. "level_3".
	/// </summary>
	public static string GetCurrentLevelName() {
		string level = Runner.Instance.LoadResource;
		if (string.IsNullOrEmpty(level)) level = "level_" + Runner.Instance.LoadLevel;
		return level;
	}
	
	IEnumerator ShowLeaderboardCoroutine(int score) {
		string level = GetCurrentLevelName();
		Processing.gameObject.SetActive(true);	
		var sendAndGet = new SocialBB.Leaderboard.SendAndGetLeaderboard(level, score);
		var getGlobal = new SocialBB.Leaderboard.GetGlobalLeaderboard(level);
		
		// Waits on the submit-and-fetch request, then on the global one, before hiding the spinner
		// and filling both lists.
		yield return sendAndGet;
		yield return getGlobal;
		Processing.gameObject.SetActive(false);
		FriendsList.ShowScores(sendAndGet.leaderboard);
		GlobalList.ShowScores(getGlobal.leaderboard);
	}
}
