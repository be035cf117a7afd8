// Stand-in for NGUI: UILabel, a text widget that holds its text.
public class UILabel : UIWidget
{
    public string text = "";
    public int fontSize;
}
