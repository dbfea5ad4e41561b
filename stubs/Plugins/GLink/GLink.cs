// Stand-in for the community (PLUG) SDK's GLink entry point, which SdkManager calls to open its help
// and community pages: it records each call and shows nothing. Its page covers the player as the SDK's own
// page does (the player pauses) and, showing nothing, is closed at the next frame (the player resumes).
// Written from the project's callers.
using System.Collections.Generic;
using UnityEngine;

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
		ShowPage();
	}

	public void executeArticle(int articleId)
	{
		Calls.Add("executeArticle " + articleId);
		ShowPage();
	}

	public void executeMenu(int menuId)
	{
		Calls.Add("executeMenu " + menuId);
		ShowPage();
	}

	static void ShowPage()
	{
		EngineLoop.ApplicationPause(true);
		EngineLoop.Post(() => EngineLoop.ApplicationPause(false));
	}
}
