/*
 * Wire models for sync entries, using short JSON keys. The value of a DataSync is deserialized as
 * whatever type DataHttp.GetDataType reports for its path, through the private ValueType property
 * that JsonDynamic names. This means the registered processors decide how incoming values are
 * typed.
 */
using UnityEngine;
using Valvador.LitJson;
using System;
using System.Collections.Generic;

namespace Valvador
{
    public class DataSync
    { 
		[JsonProperty ("pth")]
		public string path;

		[JsonProperty ("mtd")]
		public DataSyncMethods method;

		[JsonDynamic("ValueType")]
		[JsonProperty ("val")]
		public object value;

		private System.Type ValueType
		{
			get { return DataHttp.GetDataType(path); }
		}
    }

	public class DataSyncResponse
	{
		[JsonProperty("snc")]
		public List<DataSync> sync;
	}

	public class DataSyncResponse<T> : DataSyncResponse
	{
		[JsonProperty("rst")]
		public T result;
	}
}
