// Stand-in for Game Center: achievement descriptions (the game only declares a list of them).
public class GameCenterAchievementMetadata
{
}
