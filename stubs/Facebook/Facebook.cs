// Stand-in for the Facebook SDK: the delegate and enum types of namespace Facebook.
namespace Facebook
{
    public delegate void InitDelegate();

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }
}
