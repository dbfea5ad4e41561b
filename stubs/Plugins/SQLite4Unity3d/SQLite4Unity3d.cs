// Stand-in for the SQLite4Unity3d plug-in (namespace SQLite4Unity3d): a thin shim over the NuGet package
// sqlite-net-pcl (namespace SQLite), which does the work. Written from the project's callers.
//
// The attribute names are global aliases of the package's own attributes, because sqlite-net finds
// [PrimaryKey] and [AutoIncrement] by exact type, so a subclass would be ignored. Aliases win over the
// types of an imported namespace, so `using SQLite4Unity3d;` plus [PrimaryKey] means SQLite's own.
global using PrimaryKeyAttribute = SQLite.PrimaryKeyAttribute;
global using AutoIncrementAttribute = SQLite.AutoIncrementAttribute;
global using IndexedAttribute = SQLite.IndexedAttribute;
global using IgnoreAttribute = SQLite.IgnoreAttribute;

namespace SQLite4Unity3d
{
	[System.Flags]
	public enum SQLiteOpenFlags
	{
		ReadOnly = 1,
		ReadWrite = 2,
		Create = 4
	}

	public class SQLiteConnection : SQLite.SQLiteConnection
	{
		public SQLiteConnection(string databasePath, SQLiteOpenFlags openFlags)
			: base(databasePath, (SQLite.SQLiteOpenFlags)openFlags)
		{
		}
	}
}
