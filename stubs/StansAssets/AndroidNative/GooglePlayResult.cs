// Stand-in for GooglePlayResult and GP_GamesResult of Stan's Assets Android Native: the outcome
// passed to the Google Play request callbacks.

public class GooglePlayResult
{
    public GooglePlayResult(bool isSuccess)
    {
        this.isSuccess = isSuccess;
    }

    public bool isSuccess { get; private set; }
}

public class GP_GamesResult : GooglePlayResult
{
    public GP_GamesResult(bool isSuccess) : base(isSuccess)
    {
    }
}
