// Stand-in for the Facebook SDK's Facebook.Unity result interfaces (IResult and the typed results of
// login, Graph API, share, app request and app link calls), with the one local result they all are.
namespace Facebook.Unity
{
	public interface IResult
	{
		string Error { get; }

		string RawResult { get; }
	}

	public interface ILoginResult : IResult
	{
	}

	public interface IGraphResult : IResult
	{
	}

	public interface IShareResult : IResult
	{
	}

	public interface IAppRequestResult : IResult
	{
	}

	public interface IAppLinkResult : IResult
	{
	}

	internal sealed class Result : ILoginResult, IGraphResult, IShareResult, IAppRequestResult, IAppLinkResult
	{
		public Result(string rawResult, string error = null)
		{
			RawResult = rawResult;
			Error = error;
		}

		public string Error { get; private set; }

		public string RawResult { get; private set; }
	}
}
