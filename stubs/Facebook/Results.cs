// Stand-in for the Facebook SDK for Unity (sign-in): the result interfaces and the one result class behind them.
namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
    }

    public interface IGraphResult : IResult { }
    public interface ILoginResult : IResult { }
    public interface IShareResult : IResult { }
    public interface IAppRequestResult : IResult { }
    public interface IAppLinkResult : IResult { }
    public interface IAccessTokenRefreshResult : IResult { }

    /// <summary>A finished call: an error, a cancel, or the raw JSON of a success.</summary>
    internal class Result : IGraphResult, ILoginResult, IShareResult, IAppRequestResult, IAppLinkResult, IAccessTokenRefreshResult
    {
        public string Error { get; private set; }
        public bool Cancelled { get; private set; }
        public string RawResult { get; private set; }

        public static Result Success(string raw) { return new Result { RawResult = raw }; }
        public static Result Cancel() { return new Result { Cancelled = true, RawResult = "{\"cancelled\":true}" }; }
        public static Result Failure(string error) { return new Result { Error = error, RawResult = "{\"error\":\"" + error + "\"}" }; }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string UserId { get; internal set; }
        public string TokenString { get; internal set; }
    }
}
