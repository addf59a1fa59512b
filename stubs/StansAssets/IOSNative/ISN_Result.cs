// Stand-in for ISN_Result and ISN_UserInfoLoadResult of Stan's Assets iOS Native: the outcome
// passed to the Game Center callbacks.

public class ISN_Result
{
    public ISN_Result(bool isSucceeded)
    {
        IsSucceeded = isSucceeded;
    }

    public bool IsSucceeded { get; private set; }
}

public class ISN_UserInfoLoadResult : ISN_Result
{
    public ISN_UserInfoLoadResult(bool isSucceeded) : base(isSucceeded)
    {
    }
}
