// Stand-in for NGUI: a text label.
public class UILabel : UIWidget
{
	public string text = "";
	public int lineWidth;
}
