// Stand-in for Game Center: a player in the friends list.
public class GameCenterPlayer
{
	public string playerId;
}
