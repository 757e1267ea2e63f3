// Stand-in for the host program's profile-password key classes _c225_ (key from a password) and
// _c226_ (password from stored data and a key), which XMLInOut.Preview's profile entries call. The host
// program and its key derivation are not in the first commit; this stand-in derives and decodes no
// key: it answers null, so no profile password is ever known.
public static class _c225_
{
    public static string _f3f1b_(string password)
    {
        return null;
    }
}

public static class _c226_
{
    public static string _f1bb8_(string data, string key)
    {
        return null;
    }
}
