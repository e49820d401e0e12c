// Stand-in for Game Center: a score challenge (never raised here; the game only logs one).
public class GameCenterChallenge
{
}
