/*
 * Wraps the HTTP layer with per-request options, JSON-in-header helpers, request shortcuts and
 * error logging. Options such as a disabled error handler or a custom handler are kept in the
 * request's Tags hashtable under fixed keys. Each getter falls back to a default when its key is
 * absent. Signed posts hook OnOpenRequest on HttpRequestFactory only while DataHttp.Post runs, so
 * requests opened during that call get a signature handler. GetResponse and GetErrorResult read
 * replies, and DumpError logs either the server's error payload or a message chosen by the
 * request's result state.
 */
using UnityEngine;
using BRIDEREN;
using Valvador;
using Valvador.LitJson;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Security.Cryptography;
using System.Text;

public static class HttpApiUtils {
	/// <summary>
	/// Keys into HttpRequest.Tags; each setter and its matching getter below must use the same key.
	/// </summary>
	const string ErrorHandlerDisabled = "ErrorHandlerDisabled";
	const string ResyncDisabled = "ResyncDisabled";
	const string CustomErrorHandler = "CustomErrorHandler";
	const string IsRetry = "IsRetry";

	/// <summary>
	/// Returns true only when every request has reached a final state; with no arguments the loop
	/// never runs and the result is true.
	/// </summary>
	public static bool IsFinal (params HttpRequest[] reqs) {
		foreach (var req in reqs)
			if (!req.State.IsFinal())
				return false;
		return true;
	}

	/// <summary>
	/// Checks ResultState rather than State, so it is meaningful once requests are final; an empty
	/// argument list returns true.
	/// </summary>
	public static bool IsOK (params HttpRequest[] reqs) {
		foreach (var req in reqs)
			if (!req.ResultState.IsOK())
				return false;
		return true;
	}

	/// <summary>
	/// Reverses SetRequestHeaderJson: the header is Base64-decoded as UTF-8 by default, then parsed
	/// as JSON; a value that is not valid Base64 makes Convert throw FormatException.
	/// </summary>
	public static T GetResponseHeaderJson<T>(HttpRequest req, string headerName, bool base64 = true) {
		var value = req.GetResponseHeader(headerName);
		if (base64)
			value = Encoding.UTF8.GetString(Convert.FromBase64String(value));
		return JsonMapper.ToObject<T>(value);
	}

	/// <summary>
	/// The header is registered on HttpRequestFactory under the host name rather than on one
	/// request; the JSON is Base64-encoded unless base64 is false, matching GetResponseHeaderJson.
	/// </summary>
	public static void SetRequestHeaderJson(string hostName, string headerName, object headerValue, bool base64 = true) {
		var jsonString = JsonMapper.ToJson(headerValue);
		if (base64)
			jsonString = Convert.ToBase64String(Encoding.UTF8.GetBytes(jsonString));
		HttpRequestFactory.SetHeader(hostName, headerName, jsonString);
	}

	/// <summary>
	/// Creates Tags on first use; a later call with the same name overwrites the earlier value.
	/// </summary>
	public static void SetHttpRequestOption(HttpRequest req, string name, object value) {
		if (req.Tags == null)
			req.Tags = new Hashtable();
		req.Tags[name] = value;
	}

	/// <summary>
	/// The stored value is cast directly to T, so reading a key as a different type than was stored
	/// throws InvalidCastException instead of returning the default.
	/// </summary>
	public static T GetHttpRequestOption<T>(HttpRequest req, string name, T defaultValue) {
		if (req.Tags != null && req.Tags.ContainsKey(name))
			return (T)req.Tags[name];
		else
			return defaultValue;
	}

	public static void DisableErrorHandler(this HttpRequest req) {
		SetHttpRequestOption(req, ErrorHandlerDisabled, true);
	}

	public static bool IsErrorHandlerDisabled(this HttpRequest req) {
		return GetHttpRequestOption(req, ErrorHandlerDisabled, false);
	}

	public static void DisableResync(this HttpRequest req) {
		SetHttpRequestOption(req, ResyncDisabled, true);
	}

	public static bool IsResyncDisabled(this HttpRequest req) {
		return GetHttpRequestOption(req, ResyncDisabled, false);
	}

	/// <summary>
	/// Stores the handler and its retry flag together; IsErrorHandlerRetry reads the flag back.
	/// </summary>
	public static void SetCustomErrorHandler(this HttpRequest req, Action<HttpRequest> handler, bool isRetry = false) {
		SetHttpRequestOption(req, CustomErrorHandler, handler);
		SetHttpRequestOption(req, IsRetry, isRetry);
	}

	public static Action<HttpRequest> GetCustomErrorHandler(this HttpRequest req) {
		return GetHttpRequestOption<Action<HttpRequest>>(req, CustomErrorHandler, null);
	}

	public static bool IsErrorHandlerRetry(this HttpRequest req) {
		return GetHttpRequestOption(req, IsRetry, false);
	}

	/// <summary>
	/// Signs with HMAC-SHA1 keyed by the current user's id (0 when CommonData.user is null), "x"
	/// and a fixed text, so the key differs per user. The message is the URI's path and query, a
	/// newline, then the body bytes. The hash is returned as lowercase hex without dashes, e.g.
	/// bytes AB 01 become "ab01".
	/// </summary>
	public static string SignatureFunction(HttpRequest req, Dictionary<string, string> requestHeaders, Byte[] data) {
		var key = string.Format("{0}{1}{2}", CommonData.user == null ? 0 : CommonData.user.id, "x", "SIGNATURE_SECRET_PLACEHOLDER");
		var hmac = new HMACSHA1(Encoding.UTF8.GetBytes(key));
		using (hmac) {
			var data1 = string.Format("{0}\n", req.Uri.PathAndQuery);
			var data1Bytes = Encoding.UTF8.GetBytes(data1);
			// The path line goes in first and TransformFinalBlock appends the body, so hmac.Hash
			// covers both in that order.
			hmac.TransformBlock(data1Bytes, 0, data1Bytes.Length, data1Bytes, 0);
			hmac.TransformFinalBlock(data, 0, data.Length);
			return BitConverter.ToString(hmac.Hash).Replace("-", string.Empty).ToLower();
		}
	}

	/// <summary>
	/// Sets the signature header name and SignatureFunction on a freshly opened request.
	/// </summary>
	public static void OnOpenRequest(HttpRequest req) {
		req.SignatureHeaderName = "X-Kbm-Envelope";
		req.SignatureHandler = SignatureFunction;
	}

	public static HttpRequest Get(string path) {
		return DataHttp.Get(path, null, false);
	}

	public static HttpRequest Get<T>(string path) {
		return DataHttp.Get(path, typeof(T), false);
	}

	public static HttpRequest Put(string path, object value) {
		return DataHttp.Put(path, value);
	}

	/// <summary>
	/// Non-GET replies come wrapped in DataSyncResponse, which GetResponse unwraps through its
	/// result field.
	/// </summary>
	public static HttpRequest Put<T>(string path, object value) {
		return DataHttp.Put<DataSyncResponse<T>>(path, value);
	}

	public static HttpRequest Delete(string path) {
		return DataHttp.Delete(path);
	}

	public static HttpRequest Post<T>(string path, string action, params object[] parameters) {
		return DataHttp.Post<DataSyncResponse<T>>(path, action, parameters);
	}

	public static HttpRequest Post(string path, string action, params object[] parameters) {
		return DataHttp.Post<DataSyncResponse>(path, action, parameters);
	}

	/// <summary>
	/// The finally block removes the handler even if Post throws, so requests opened later are not
	/// signed.
	/// </summary>
	public static HttpRequest PostWithSignature<T>(string path, string action, params object[] parameters) {
		try {
			HttpRequestFactory.OnOpenRequest += OnOpenRequest;
			return DataHttp.Post<DataSyncResponse<T>>(path, action, parameters);
		}
		finally {
			HttpRequestFactory.OnOpenRequest -= OnOpenRequest;
		}
	}

	public static HttpRequest PostWithSignature(string path, string action, params object[] parameters) {
		try {
			HttpRequestFactory.OnOpenRequest += OnOpenRequest;
			return DataHttp.Post<DataSyncResponse>(path, action, parameters);
		}
		finally {
			HttpRequestFactory.OnOpenRequest -= OnOpenRequest;
		}
	}

	/// <summary>
	/// GET replies are parsed as T directly; every other method expects a DataSyncResponse&lt;T&gt;
	/// envelope and returns its result.
	/// </summary>
	public static T GetResponse<T> (HttpRequest req) {
		if (req.Method == "GET")
			return req.ResponseJson<T>();
		var result = req.ResponseJson<DataSyncResponse<T>>();
		return result.result;
	}

	/// <summary>
	/// Any exception while parsing, such as a non-JSON body, yields null so DumpError can fall back
	/// to state-based messages.
	/// </summary>
	public static ErrorResult GetErrorResult (HttpRequest req) {
		try {
			return req.ResponseJson<ErrorResult>();
		}
		catch {
			return null;
		}
	}

	public static void DumpError(HttpRequest req) {
		var errorResult = GetErrorResult(req);
		if (errorResult != null) {
			Debug.LogWarningFormat("API error : code={0}, message={1}, action={2}", 
			                       errorResult.code, errorResult.message, errorResult.errorAction);
		}
		else {
			// Without a parsable error body, the message depends on the result state. Timeouts log
			// at normal level rather than as warnings, and states not listed here log nothing.
			switch (req.ResultState) {
			case HttpResultStates.Redirected:
				Debug.LogWarningFormat("HttpRequest redirected : action={0}, url={1}",
				                       req.Method, req.Url);
				break;
			case HttpResultStates.ClientError:
				Debug.LogWarningFormat("HttpRequest client error : action={0}, url={1}, statusCode={2}, responseText={3}",
				                       req.Method, req.Url, req.StatusCode, req.ResponseText);
				break;
			case HttpResultStates.ServerError:
				Debug.LogWarningFormat("HttpRequest server error : action={0}, url={1}, statusCode={2}, responseText={3}",
				                       req.Method, req.Url, req.StatusCode, req.ResponseText);
				break;
			case HttpResultStates.Aborted:
				Debug.LogWarningFormat("HttpRequest aborted : action={0}, url={1}",
				                       req.Method, req.Url);
				break;
			case HttpResultStates.TimedOut:
				Debug.LogFormat("HttpRequest timed out : action={0}, url={1}",
				                       req.Method, req.Url);
				break;
			case HttpResultStates.Exception:
				Debug.LogWarningFormat("HttpRequest exception : action={0}, url={1}",
				                       req.Method, req.Url);
				// Logs the stored exception on its own so its stack trace appears.
				Debug.LogException(req.Exception);
				break;
			}
		}
	}
}
