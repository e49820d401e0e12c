// Stand-in for Play Game Services: the signed-in player.
public class GPGPlayerInfo
{
	public string playerId;
	public string name;
}
