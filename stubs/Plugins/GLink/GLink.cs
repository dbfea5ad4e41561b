// Stand-in for the community (PLUG) SDK's GLink entry point, which SdkManager calls to open its help
// and community pages: it records each call and shows nothing. Written from the project's callers.
using System.Collections.Generic;

public class GLink
{
	static readonly GLink instance = new GLink();

	/// <summary>Each call made, e.g. "executeArticle 845234"; kept for inspection only.</summary>
	public static readonly List<string> Calls = new List<string>();

	public static GLink sharedInstance()
	{
		return instance;
	}

	public void executeHome()
	{
		Calls.Add("executeHome");
	}

	public void executeArticle(int articleId)
	{
		Calls.Add("executeArticle " + articleId);
	}

	public void executeMenu(int menuId)
	{
		Calls.Add("executeMenu " + menuId);
	}
}
