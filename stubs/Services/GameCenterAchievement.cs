// Stand-in for Game Center: an achievement as the service reports it back.
public class GameCenterAchievement
{
	public string identifier;
	public float percentComplete;
	public bool completed;
}
