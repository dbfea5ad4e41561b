/*
 * Reads and writes clipboard text through a lazily created static IBoard; the accessor builds an
 * AndroidBoard, which forwards calls to a static Java class, while EditorBoard uses Unity's system
 * copy buffer instead.
 */
using UnityEngine;

public class UniClipboard
{
	private static IBoard _board;
	private static IBoard board
	{
		get
		{
			// The board is created on first use and reused by every later call.
			if ( _board == null )
				_board = new AndroidBoard();
			return _board;
		}
	}
	
	public static void SetText( string str )
	{
		board.SetText( str );
	}

	public static string GetText(  )
	{
		return board.GetText(  );
	}
}



interface IBoard
{
	void SetText( string str );
	string GetText(  );
}

class EditorBoard : IBoard
{
	public void SetText( string str )
	{
		GUIUtility.systemCopyBuffer = str;
	}


	public string GetText(  )
	{
		return GUIUtility.systemCopyBuffer;
	}
}

class AndroidBoard : IBoard
{
	AndroidJavaClass cb = new AndroidJavaClass("jp.ne.donuts.uniclipboard.Clipboard");
	
	public void SetText( string str )
	{
		cb.CallStatic( "setText", str );
	}
	
	public string GetText(  )
	{
		return cb.CallStatic<string>("getText");
	}
}
