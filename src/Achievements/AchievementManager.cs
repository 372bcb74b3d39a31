// Stand-in for the project's achievement service: each achievement is recorded once, on this machine (PlayerPrefs).
using UnityEngine;

namespace Achievements
{
	/// <summary>
	/// Each public method unlocks one fixed id through Unlock; CompleteStatue builds it from the
	/// number, so statue 2 gives Statue2.
	/// </summary>
	public class AchievementManager : SingletonMonoBehaviour<AchievementManager>
	{
		void Unlock(string id)
		{
			// Key example: Achievement[Combo20]. A key already set returns before saving or
			// logging.
			if (PlayerPrefs.GetInt("Achievement[" + id + "]", 0) != 0) return;
			PlayerPrefs.SetInt("Achievement[" + id + "]", 1);
			// Written to disk at once rather than left for quit.
			PlayerPrefs.Save();
			Debug.Log("Achievement unlocked: " + id);
		}

		public void Combo0() { Unlock("Combo0"); }
		public void Combo20() { Unlock("Combo20"); }
		public void Combo50() { Unlock("Combo50"); }
		public void Combo100() { Unlock("Combo100"); }
		public void HighStakes() { Unlock("HighStakes"); }
		public void KillBird() { Unlock("KillBird"); }
		public void KillBat() { Unlock("KillBat"); }
		public void CompleteStatue(int statue) { Unlock("Statue" + statue); }
		public void UnlockEndlessCity() { Unlock("EndlessCity"); }
		public void UnlockEndlessWreck() { Unlock("EndlessWreck"); }
		public void UnlockEndlessRuins() { Unlock("EndlessRuins"); }
		public void UnlockEndlessMines() { Unlock("EndlessMines"); }
	}
}
