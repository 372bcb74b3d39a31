// One row of the leaderboard stand-in (SocialBB.Leaderboard).
public class PlayerScore
{
	public string playername;
	public string playerid;
	public int rank;
	public int points;
}
