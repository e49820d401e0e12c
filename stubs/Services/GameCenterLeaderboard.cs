// Stand-in for Game Center: a leaderboard (the game only declares a list of them).
public class GameCenterLeaderboard
{
}
