// Stand-in for Play Game Services: a loaded score (the game never loads scores, only declares the handler).
public class GPGScore
{
}
