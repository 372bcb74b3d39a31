/*
 * Exercises the social plugin: waits for Face to leave Initializing, logs in if needed, then sends
 * a score of 8000 for test_level and prints the returned leaderboard, then fetches the global
 * board and prints it.
 */
using UnityEngine;
using SocialBB;
using System.Collections;
using static SocialBB.Leaderboard;

public class TestSocial : BaseMonoBehaviour {
	// Use this for initialization
	override protected void Start () {
		RunCoroutine( testSocialStuff() );
	}
	
	IEnumerator testSocialStuff() {
		//wait until we've initialized the Plugin
		while(Face.Instance.State == Face.ApiState.Initializing) {
			//this lets us wait for the next frame before checking again 
			yield return TickerWait.ForUpdate(TickerPriority.First);
		}
		
		//if we aren't logged in yet, login
		if(Face.Instance.State != Face.ApiState.LoggedIn) {
			//this lets us wait for the entirety of the Login() function
			yield return TickerWait.ForCoroutine(RunCoroutine( Face.Instance.Login() ));
			
			//if our login failed, then we just leave
			if( Face.Instance.State != Face.ApiState.LoggedIn ) {
				// A failed login ends the test before any leaderboard call.
				yield break;
			}
		}
		
		//if we got here, then we are logged in.
		//This means we can use Facebook!
		Debug.Log("Facebook name: " + Face.Instance.Name); //how to get Facebook stuff
		
		// Assigned after the log line, so the printed name is the value read before.
		Face.Instance.Name = "papa";

		//test sending score and receiving leaderboard
		SendAndGetLeaderboard sendScore = new SendAndGetLeaderboard("test_level", 8000);
		// The request object is yielded itself, and its leaderboard is read only after that yield
		// returns.
		yield return sendScore;
		
		foreach(PlayerScore score in sendScore.leaderboard) {
			print ( score.playername + " " + score.points ); //how to use PlayerScore data
		}
		
		//test sending score and receiving leaderboard
		GetGlobalLeaderboard get = new GetGlobalLeaderboard("test_level");
		yield return get;
		print ( "****globalll " );
		
		foreach(PlayerScore score in get.leaderboard) {
			print ( score.playername + " " + score.points ); //how to use PlayerScore data
		}

	}
	
	// Update is called once per frame
	void Update () {
				
	}
}
