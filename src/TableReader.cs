/*
 * Reads delimited text tables row by row, tab-separated by default, and converts each cell on
 * demand. Opening reads the first row at once. Callers then pull cells left to right with the Next
 * methods and move on with NextRow, which drops any unread cells. Blank lines and lines starting
 * with "#" are skipped, a "-" or empty cell counts as null, and "=" repeats the previous cell of
 * the row. Reading past the last cell throws TableReaderException with the line and column.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using UnityEngine;
using BRIDEREN;
using Valvador;

public class TableReaderException : Exception {
	public TableReaderException (int line, int column) {
		Line = line;
		Column = column;
	}

	public TableReaderException (int line, int column, string msg, params object[] args)
		: base(string.Format(msg, args))
	{
		Line = line;
		Column = column;
	}
	
	public int Line { get; private set; }
	public int Column { get; private set; }
}

public class TableReader {
	const char defaultDelim = '\t';
	const string defaultNullValue = "-";
	const string equal = "=";
	const string comment = "#";

	readonly char delim;
	readonly string nullValue;

	StringReader reader;



	/// <summary>
	/// Row state: its cells, the last raw value for "=", the physical line count and the index of
	/// the next cell.
	/// </summary>
	string[] columns;
	string prevColumn;
	int numLine, column;

	public TableReader () : this(defaultDelim, defaultNullValue) {}

	public TableReader (char delim, string nullValue) {
		this.delim = delim;
		this.nullValue = nullValue;
	}

    public bool IsNullValue(string value)
    {
        return value.Length == 0 || value.Equals(nullValue);
    }

	public bool Open (string resourcePath) {
		return OpenString(SingletonMonoBehaviour<TextAssetLoader>.Instance.LoadString(resourcePath));
	}

	public bool Open (TextAsset asset) {
		return OpenString(asset.text);
	}

	public bool OpenString (string str) {
		reader = new StringReader(str);
		return NextRow();
	}

	/// <summary>
	/// numLine counts every physical line read, skipped ones included, so it matches the line in
	/// the source text. The line is trimmed before splitting, so with the tab delimiter empty cells
	/// at either end are dropped.
	/// </summary>
	public bool NextRow () {
		string line = string.Empty;
		prevColumn = null;
		column = 0;
		columns = null;
		while (line.Length == 0) {
			line = reader.ReadLine();
			if (line == null)
				return false;
			numLine++;
			line = line.Trim();
			if (line.Length > 0 && line.StartsWith(comment))
				line = string.Empty;
		}
		columns = line.Split(delim);
		return true;
	}

	public bool IsEndOfTable {
		get { return columns == null; }
	}

	public bool IsEndOfLine {
		get { return columns == null || columns.Length <= column; }
	}

	public int NumberOfLine {
		get { return numLine; }
	}

	public string NextString () {
		if (column >= columns.Length)
			throw new TableReaderException(numLine, column, "No more columns.");
		string value = columns[column++].Trim();
		// "=" returns the previous cell's raw text and does not update it, so a run of "=" all
		// repeat the same earlier value; in the first cell there is nothing to repeat and "="
		// itself is returned.
		if (value.Equals(equal) && prevColumn != null)
			return prevColumn;
		prevColumn = value;
		return IsNullValue(value) ? string.Empty : value;
	}

	public List<string> NextStringList (char separater) {
		var list = new List<string>();
		string value = NextString();
		// A null cell gives null rather than an empty list.
		if (IsNullValue(value))
			return null;
		foreach (var element in value.Split(separater))
			list.Add(element.Trim());
		return list;
	}
	
	/// <summary>
	/// A trailing "%" divides by 100, e.g. "12.5%" gives 0.125; the invariant culture makes "." the
	/// decimal point on every device.
	/// </summary>
	public double NextDouble (double defaultValue = 0.0) {
		var str = NextString();
		if (IsNullValue(str))
			return defaultValue;
		else if (str.EndsWith("%"))
			return double.Parse(str.Substring(0, str.Length - 1), CultureInfo.InvariantCulture) * 0.01;
		else
			return double.Parse(str, CultureInfo.InvariantCulture);
	}

	public double[] NextDoubleArray (int length) {
		var array = new double[length];
		for (int i=0; i<length; i++)
			array[i] = this.NextDouble(0.0);
		return array;
	}

	public float NextFloat (float defaultValue = 0.0f) {
		var str = NextString();
		if (IsNullValue(str))
			return defaultValue;
		else if (str.EndsWith("%"))
			return float.Parse(str.Substring(0, str.Length - 1), CultureInfo.InvariantCulture) * 0.01f;
		else
			return float.Parse(str, CultureInfo.InvariantCulture);
	}

	public float[] NextFloatArray (int length) {
		var array = new float[length];
		for (int i=0; i<length; i++)
			array[i] = this.NextFloat(0.0f);
		return array;
	}

	/// <summary>
	/// There is no null handling here: an empty or "-" cell reaches int.Parse as an empty string
	/// and throws FormatException.
	/// </summary>
	public int NextInt () {
		return int.Parse(this.NextString());
	}

	public int[] NextIntArray (int length) {
		var array = new int[length];
		for (int i=0; i<length; i++)
			array[i] = this.NextInt();
		return array;
	}

	public List<int> NextIntList (char separater) {
		var list = new List<int>();
		string value = NextString();
		if (IsNullValue(value))
			return null;
		foreach (var element in value.Split(separater))
			list.Add(int.Parse(element.Trim()));
		return list;
	}

	// 참, 거짓 반환
	public bool NextBool () {
		var value = this.NextString();
		if (IsNullValue(value))
			return false;
		
		if (value.Equals("Y", StringComparison.OrdinalIgnoreCase) ||
		    value.Equals("O", StringComparison.OrdinalIgnoreCase) ||
		    value.Equals("true", StringComparison.OrdinalIgnoreCase))
			return true;
		
		if (value.Equals("N", StringComparison.OrdinalIgnoreCase) ||
		    value.Equals("X", StringComparison.OrdinalIgnoreCase) ||
		    value.Equals("false", StringComparison.OrdinalIgnoreCase))
			return false;

		return false;
	}

	public bool[] NextBoolArray (int length) {
		var array = new bool[length];
		for (int i = 0; i < length; i++)
			array[i] = this.NextBool();
		return array;
	}

	public T NextEnum<T> () {
		return (T)Enum.Parse(typeof(T), this.NextString());
	}

	/// <summary>
	/// Unlike NextEnum, a null cell gives null instead of throwing from Enum.Parse.
	/// </summary>
	public T? NextNullableEnum<T> () where T : struct {
		string value = NextString();
		if (IsNullValue(value))
			return null;
		return (T)Enum.Parse(typeof(T), value);
	}

	public T[] NextEnumArray<T> (int length) {
		var array = new T[length];
		for (int i = 0; i < length; i++)
			array[i] = this.NextEnum<T>();
		return array;
	}

	public List<T> NextEnumList<T> (char separater) {
		var list = new List<T>();
		string value = NextString();
		if (IsNullValue(value))
			return null;
		foreach (var element in value.Split(separater))
			list.Add((T)Enum.Parse(typeof(T), element.Trim()));
		return list;
	}

	public Vector3 NextVector3 () {
		// Arguments are evaluated left to right, so the cells map to x, y and z in order.
		return new Vector3(NextFloat(), NextFloat(), NextFloat());
	}

	public void SkipColumns (int count) {
		while (count-- > 0)
			NextString();
	}

	/// <summary>
	/// The action runs once per row, the first row included; an empty table never calls it.
	/// </summary>
	public static void ReadAll (string resourcePath, Action<TableReader> action) {
		var reader = new TableReader();
		if (!reader.Open(resourcePath))
			return;
		do {
			action(reader);
		} while (reader.NextRow());
	}

	public static void ReadAll (TextAsset asset, Action<TableReader> action) {
		var reader = new TableReader();
		if (!reader.Open(asset))
			return;
		do {
			action(reader);
		} while (reader.NextRow());
	}
}
