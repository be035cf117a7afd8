// Stand-in for the Facebook SDK: the answer handed to every callback.
public delegate void FacebookDelegate(FBResult result);

public class FBResult
{
    internal FBResult(string text, string error)
    {
        Text = text;
        Error = error;
    }

    public string Text { get; private set; }

    // Null on success.
    public string Error { get; private set; }
}
