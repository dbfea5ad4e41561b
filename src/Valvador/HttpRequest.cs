/*
 * A request is configured with headers and options, then started once by Send, SendObject or
 * DownloadTo. Start opens the transport, which runs on a worker task and records progress in
 * pendingState under the sync lock. Each frame Pump copies pendingState to State, enforces the
 * timeout and starts retries. On a final state, Complete collects the body, hash and result class,
 * and moves or deletes the download file. The body is then read as bytes, text, or JSON parsed and
 * cached per type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Valvador.LitJson;
using Debug = UnityEngine.Debug;

namespace Valvador
{
	/// <summary>
	/// One HTTP exchange. The transport reports through the OnInternal* callbacks from any thread;
	/// HttpRequestUpdater polls the request every frame on the main thread, where State follows
	/// the transport and OnStateChange is raised, never inside Send and once for the final state.
	/// The base class carries the transport over .NET's HttpClient; subclasses replace
	/// InternalOpen, InternalAbort and InternalUpdateState.
	/// </summary>
	public class HttpRequest : IDisposable
	{
		public delegate void StateChangeHandler(HttpRequest request);

		public delegate string SignatureFunction(HttpRequest request, Dictionary<string, string> requestHeaders, byte[] data);

		/// <summary>
		/// Decompression is fixed per handler, so there is one shared client for each setting,
		/// chosen per request by DecompressGZip.
		/// </summary>
		private static readonly HttpClient gzipClient = CreateClient(DecompressionMethods.GZip | DecompressionMethods.Deflate);
		private static readonly HttpClient plainClient = CreateClient(DecompressionMethods.None);

		public event StateChangeHandler OnStateChange;

		/// <summary>
		/// Case-insensitive, so "content-type" and "Content-Type" are one entry, and the later
		/// assignment replaces the earlier one.
		/// </summary>
		protected Dictionary<string, string> requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Guards pendingState, the retry flags, the response buffers and the response headers,
		/// which the transport thread writes while the main thread reads.
		/// </summary>
		private readonly object sync = new object();
		/// <summary>
		/// What the transport has reported so far. State catches up with it on the next Pump step,
		/// up to a frame later.
		/// </summary>
		private HttpRequestStates pendingState;
		/// <summary>
		/// Set by the transport on a retriable failure and consumed once by Pump, which then
		/// resends the request.
		/// </summary>
		private bool retryPending;
		private int retryCount;
		private Dictionary<string, string> responseHeaders;
		private MemoryStream responseStream;
		private FileStream fileStream;
		private IncrementalHash hash;
		private string responseHash;
		private byte[] responseBytes;
		private byte[] requestData;
		private string downloadPath;
		private readonly Stopwatch watch = new Stopwatch();
		/// <summary>
		/// Holds one parsed result per requested type, including a null result.
		/// </summary>
		private readonly Dictionary<Type, object> jsonCache = new Dictionary<Type, object>();
		private CancellationTokenSource cancel;
		private bool disposed;
		private bool useCaches = true;
		private bool keepAlive = true;

		public HttpRequest()
		{
			Timeout = HttpRequestFactory.Timeout;
			ConnectTimeout = 10000;
			// Allows one resend after a retriable error: the first failure retries and the second
			// is final.
			MaxRetry = 1;
			DecompressGZip = true;
		}

		public HttpRequest(string method, string url) : this()
		{
			Initialize(method, new Uri(url));
		}

		public HttpRequest(string method, Uri uri) : this()
		{
			Initialize(method, uri);
		}

		internal void Initialize(string method, Uri uri)
		{
			Method = method;
			Uri = uri;
		}

		public string Method { get; private set; }
		public Uri Uri { get; private set; }
		public string Url { get { return Uri == null ? null : Uri.AbsoluteUri; } }
		public object Tag { get; set; }
		public Hashtable Tags { get; set; }

		public HttpRequestStates State { get; private set; }
		public HttpResultStates ResultState { get; private set; }
		public int StatusCode { get; private set; }
		public Exception Exception { get; private set; }

		/// <summary>Milliseconds from Send to the final state; 0 or less waits forever.</summary>
		public int Timeout { get; set; }
		public int ConnectTimeout { get; set; }
		public int MaxRetry { get; set; }
		public bool DecompressGZip { get; set; }
		public bool ComputeHash { get; set; }
		public bool UseJsonUtility { get; set; }
		public Type ExpectedResponseJsonType { get; set; }
		public string SignatureHeaderName { get; set; }
		public SignatureFunction SignatureHandler { get; set; }

		public bool KeepAlive
		{
			// True only when both the caller and the class allow it.
			get { return keepAlive && CanKeepAlive; }
			set { keepAlive = value; }
		}

		public bool UseCaches
		{
			// CanCache is false in this class, so UseCaches is false and Start always adds
			// "Cache-Control: no-cache" unless a subclass overrides CanCache.
			get { return useCaches && CanCache; }
			set { useCaches = value; }
		}

		protected virtual bool CanCache
		{
			get { return false; }
		}

		protected virtual bool CanKeepAlive
		{
			get { return true; }
		}

		public long ExpectedResponseLength { get; private set; }
		public long TotalRead { get; private set; }

		public byte[] ResponseBytes
		{
			get { return responseBytes; }
		}

		public string ResponseText
		{
			get { return responseBytes == null ? null : Encoding.UTF8.GetString(responseBytes); }
		}

		/// <summary>Lower-case hex MD5 of the body, also of a body written by DownloadTo.</summary>
		public string ResponseHash
		{
			get
			{
				if (responseHash == null && responseBytes != null)
				{
					// For a DownloadTo body, responseBytes stays null, so a hash exists there only
					// if ComputeHash was set before sending.
					responseHash = ToHex(MD5.HashData(responseBytes));
				}
				return responseHash;
			}
		}

		public string GetResponseHeader(string name)
		{
			string value = null;
			// Read under sync because the transport replaces the whole dictionary when headers
			// arrive.
			lock (sync)
			{
				if (responseHeaders != null)
				{
					responseHeaders.TryGetValue(name, out value);
				}
			}
			return value;
		}

		public T ResponseJson<T>()
		{
			object value = ResponseJson(typeof(T));
			return value == null ? default(T) : (T)value;
		}

		/// <summary>
		/// Parses the body once per type; a null type means ExpectedResponseJsonType, and an empty
		/// body gives null.
		/// </summary>
		public object ResponseJson(Type type)
		{
			type = type ?? ExpectedResponseJsonType;
			if (type == null)
			{
				return null;
			}
			// The lock lets callers on any thread share one parse per type.
			lock (jsonCache)
			{
				object value;
				if (!jsonCache.TryGetValue(type, out value))
				{
					string text = ResponseText;
					if (!string.IsNullOrEmpty(text))
					{
						value = UseJsonUtility ? JsonUtility.FromJson(text, type) : JsonMapper.ToObject(text, type);
					}
					// Also stores null, so an empty body is not read again for that type.
					jsonCache[type] = value;
				}
				return value;
			}
		}

		public T GetResponse<T>()
		{
			return HttpApiUtils.GetResponse<T>(this);
		}

		public BRIDEREN.ErrorResult GetErrorResult()
		{
			return HttpApiUtils.GetErrorResult(this);
		}

		/// <summary>Reports this request to DataHttp.OnHttpError, as a failed API call does.</summary>
		public void FireHttpError()
		{
			DataHttp.FireHttpError(this);
		}

		/// <summary>
		/// With replace false, a value the caller already set is kept.
		/// </summary>
		internal void SetRequestHeader(string name, string value, bool replace)
		{
			lock (requestHeaders)
			{
				if (replace || !requestHeaders.ContainsKey(name))
				{
					requestHeaders[name] = value;
				}
			}
		}

		public void Send()
		{
			Start(null);
		}

		/// <summary>
		/// Null sends no body; anything else goes as JSON (a byte array as it is, a form).
		/// </summary>
		public void SendObject(object obj)
		{
			byte[] data = null;
			if (obj is byte[])
			{
				data = (byte[])obj;
				// A byte array goes out unchanged, labelled as form data.
				requestHeaders["Content-Type"] = "application/x-www-form-urlencoded";
			}
			else if (obj != null)
			{
				data = Encoding.UTF8.GetBytes(JsonMapper.ToJson(obj));
				requestHeaders["Content-Type"] = "application/json";
			}
			Start(data);
		}

		/// <summary>
		/// Writes the body to path (through a temporary file that replaces it only on a 2xx reply)
		/// instead of keeping it in memory.
		/// </summary>
		public void DownloadTo(string path)
		{
			downloadPath = path;
			Start(null);
		}

		private string TemporaryFile
		{
			// For example "cache/a.png" is written to "cache/a.png.download" first.
			get { return downloadPath == null ? null : downloadPath + ".download"; }
		}

		private void Start(byte[] data)
		{
			// A request is single-use. A second start throws even after the first one finished.
			if (State != HttpRequestStates.Unsent)
			{
				throw new InvalidOperationException("HttpRequest already sent");
			}
			if (!KeepAlive)
			{
				requestHeaders["Connection"] = "close";
			}
			if (!UseCaches)
			{
				requestHeaders["Cache-Control"] = "no-cache";
			}
			// Runs after the Connection and Cache-Control lines, so the handler sees those headers
			// too. A missing body is passed as an empty array, never as null. The signature is
			// computed once and reused on retries.
			if (SignatureHandler != null && !string.IsNullOrEmpty(SignatureHeaderName))
			{
				requestHeaders[SignatureHeaderName] = SignatureHandler(this, requestHeaders, data ?? new byte[0]);
			}
			requestData = data;
			// State is set without an event. The first Pump step sees Sending, which differs from
			// Opened, and raises it.
			State = HttpRequestStates.Opened;
			pendingState = HttpRequestStates.Sending;
			// Fresh buffers must exist before InternalOpen, because the transport may deliver data
			// at once from another thread.
			ResetResponse();
			watch.Start();
			InternalOpen(data, TemporaryFile);
			SingletonMonoBehaviour<HttpRequestUpdater>.Instance.UpdateState(this, Pump());
		}

		private void ResetResponse()
		{
			lock (sync)
			{
				responseHeaders = null;
				Exception = null;
				StatusCode = 0;
				ExpectedResponseLength = -1;
				TotalRead = 0;
				// The body goes either to memory or to the temporary file, never to both.
				// FileMode.Create truncates any leftover file, including the one from a failed
				// attempt.
				responseStream = downloadPath == null ? new MemoryStream() : null;
				if (fileStream != null)
				{
					fileStream.Dispose();
				}
				fileStream = downloadPath == null ? null : new FileStream(TemporaryFile, FileMode.Create);
				// A new hash per attempt, so a retry discards the partial data of the attempt that
				// failed.
				hash = ComputeHash ? IncrementalHash.CreateHash(HashAlgorithmName.MD5) : null;
			}
		}

		/// <summary>
		/// Runs on the main thread one step per frame until the final state has been raised.
		/// </summary>
		private IEnumerator Pump()
		{
			for (;;)
			{
				// Yields before doing anything, so no state change is ever raised inside Send.
				yield return null;
				HttpRequestStates next;
				lock (sync)
				{
					next = pendingState;
				}
				if (!next.IsFinal())
				{
					InternalUpdateState();
					// The stopwatch is never restarted, so the timeout spans all attempts. With
					// Timeout 5000 and a first attempt failing at 4000 ms, the retry has about
					// 1000 ms left. Abort is sent only if the timeout was the first final state.
					if (Timeout > 0 && watch.ElapsedMilliseconds > Timeout && Finish(HttpRequestStates.TimedOut))
					{
						InternalAbort();
					}
					bool retry = false;
					lock (sync)
					{
						// retryPending makes each failure cause exactly one resend.
						if (pendingState == HttpRequestStates.Retrying && retryPending)
						{
							retryPending = false;
							retryCount++;
							retry = true;
						}
						// Read again so a timeout or failure set during this step is seen in the
						// same frame.
						next = pendingState;
					}
					if (retry)
					{
						ResetResponse();
						// Resends the same body and headers over a new transport.
						InternalOpen(requestData, TemporaryFile);
					}
				}
				// Runs before State changes, so handlers of the final event already see
				// ResultState and the body.
				if (next.IsFinal())
				{
					Complete(next);
				}
				// Only the latest state per frame is raised. If Sent and HeaderReceived both
				// arrive between two frames, handlers get HeaderReceived alone.
				if (next != State)
				{
					State = next;
					RaiseStateChange();
				}
				if (next.IsFinal())
				{
					yield break;
				}
			}
		}

		private void Complete(HttpRequestStates final)
		{
			watch.Stop();
			lock (sync)
			{
				if (responseStream != null)
				{
					responseBytes = responseStream.ToArray();
					responseStream = null;
				}
				if (fileStream != null)
				{
					fileStream.Dispose();
					fileStream = null;
				}
				if (hash != null)
				{
					responseHash = ToHex(hash.GetHashAndReset());
					hash.Dispose();
					hash = null;
				}
			}
			switch (final)
			{
			case HttpRequestStates.Done:
				// For example 204 gives OK, 404 ClientError and 503 ServerError. A status of 0,
				// when no headers came back, or one of 600 or more gives Exception.
				ResultState = StatusCode >= 200 && StatusCode < 300 ? HttpResultStates.OK
					: StatusCode >= 300 && StatusCode < 400 ? HttpResultStates.Redirected
					: StatusCode >= 400 && StatusCode < 500 ? HttpResultStates.ClientError
					: StatusCode >= 500 && StatusCode < 600 ? HttpResultStates.ServerError
					: HttpResultStates.Exception;
				break;
			case HttpRequestStates.Aborted:
				ResultState = HttpResultStates.Aborted;
				break;
			case HttpRequestStates.TimedOut:
				ResultState = HttpResultStates.TimedOut;
				break;
			default:
				ResultState = HttpResultStates.Exception;
				break;
			}
			if (downloadPath != null && File.Exists(TemporaryFile))
			{
				if (ResultState.IsOK())
				{
					// Overwrites an existing file at the destination. On any other result the
					// temporary file is deleted and the destination is left as it was.
					File.Move(TemporaryFile, downloadPath, true);
				}
				else
				{
					File.Delete(TemporaryFile);
				}
			}
		}

		private void RaiseStateChange()
		{
			if (OnStateChange == null || disposed)
			{
				return;
			}
			// Each handler runs in its own try, so one that throws is logged and the rest still
			// run.
			foreach (StateChangeHandler handler in OnStateChange.GetInvocationList())
			{
				try
				{
					handler(this);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}

		/// <summary>
		/// Sets the final state unless one is set already; false when it was.
		/// </summary>
		private bool Finish(HttpRequestStates final)
		{
			lock (sync)
			{
				// The first final state wins. If the transport finishes and Abort is called in the
				// same frame, whichever takes the lock first decides the result.
				if (pendingState.IsFinal())
				{
					return false;
				}
				pendingState = final;
				return true;
			}
		}

		private void Advance(HttpRequestStates state)
		{
			lock (sync)
			{
				// Progress reports that arrive after a final state are ignored, so a late Sent
				// cannot undo Aborted.
				if (!pendingState.IsFinal())
				{
					pendingState = state;
				}
			}
		}

		public void Abort()
		{
			// A request that was never sent ends at once. State is set directly, and no event is
			// raised because Pump never ran.
			if (State == HttpRequestStates.Unsent)
			{
				State = HttpRequestStates.Aborted;
				ResultState = HttpResultStates.Aborted;
			}
			else if (Finish(HttpRequestStates.Aborted))
			{
				// The Aborted state itself is raised by Pump on the next frame.
				InternalAbort();
			}
		}

		/// <summary>
		/// Aborts a running request; no state change is raised after this.
		/// </summary>
		public void Dispose()
		{
			if (!disposed)
			{
				// Abort comes first so the transport stops. Pump still runs to the final state but
				// raises nothing because of the disposed flag.
				Abort();
				disposed = true;
				OnStateChange = null;
			}
		}

		#region transport callbacks (thread-safe)

		protected void OnInternelSent()
		{
			Advance(HttpRequestStates.Sent);
		}

		protected void OnInternalHeaderReceived(int statusCode, Dictionary<string, string> headers, int contentLength,
			out string contentEncoding, out bool useBufferedReceiver)
		{
			lock (sync)
			{
				StatusCode = statusCode;
				responseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
				if (headers != null)
				{
					foreach (var kv in headers)
					{
						if (kv.Key != null)
						{
							responseHeaders[kv.Key] = kv.Value;
						}
					}
				}
				ExpectedResponseLength = contentLength;
				string encoding;
				responseHeaders.TryGetValue("Content-Encoding", out encoding);
				// Only the exact value "gzip" counts, and only when DecompressGZip is on.
				contentEncoding = DecompressGZip && encoding == "gzip" ? "gzip" : null;
				useBufferedReceiver = false;
			}
			Advance(HttpRequestStates.HeaderReceived);
		}

		/// <summary>
		/// Copies length bytes of data; rawLength is what they took on the wire.
		/// </summary>
		protected void OnInternalReceiveData(byte[] data, int length, int rawLength)
		{
			lock (sync)
			{
				// Data that arrives after a final state, for example after Abort or a timeout, is
				// dropped.
				if (pendingState.IsFinal())
				{
					return;
				}
				if (responseStream != null)
				{
					responseStream.Write(data, 0, length);
				}
				if (fileStream != null)
				{
					fileStream.Write(data, 0, length);
				}
				if (hash != null)
				{
					hash.AppendData(data, 0, length);
				}
				// Counts wire bytes, not decoded ones. The HttpClient transport passes the same
				// count for both.
				TotalRead += rawLength;
				pendingState = HttpRequestStates.Loading;
			}
		}

		protected void OnInternalFinishLoading(string message)
		{
			Finish(HttpRequestStates.Done);
		}

		/// <summary>
		/// An Error with canRetry is sent again (next frame) while MaxRetry allows.
		/// </summary>
		protected void OnInternalFailWithError(Exception ex, HttpRequestStates state, bool canRetry)
		{
			lock (sync)
			{
				if (pendingState.IsFinal())
				{
					return;
				}
				Exception = ex;
				// Only Error can be retried; cancellations arrive as Aborted and are final. Once
				// retryCount reaches MaxRetry, the failure state becomes final.
				if (canRetry && state == HttpRequestStates.Error && retryCount < MaxRetry)
				{
					pendingState = HttpRequestStates.Retrying;
					retryPending = true;
				}
				else
				{
					pendingState = state;
				}
			}
		}

		#endregion

		#region transport over HttpClient

		private static HttpClient CreateClient(DecompressionMethods decompression)
		{
			// No cookies are kept or sent between requests.
			var handler = new SocketsHttpHandler
			{
				UseCookies = false,
				AutomaticDecompression = decompression,
			};
			// Infinite, because Pump enforces Timeout and cancels through the token.
			return new HttpClient(handler) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
		}

		protected virtual void InternalOpen(byte[] data, string temporaryFile)
		{
			var message = new HttpRequestMessage(new HttpMethod(Method), Uri);
			if (data != null)
			{
				message.Content = new ByteArrayContent(data);
			}
			lock (requestHeaders)
			{
				foreach (var kv in requestHeaders)
				{
					// Headers the request refuses, such as Content-Type, move to the content
					// headers, replacing any value there. Without a body they are dropped.
					if (!message.Headers.TryAddWithoutValidation(kv.Key, kv.Value) && message.Content != null)
					{
						message.Content.Headers.Remove(kv.Key);
						message.Content.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
					}
				}
			}
			// A new token source for each attempt, so InternalAbort cancels only the attempt that
			// is running.
			cancel = new CancellationTokenSource();
			var client = DecompressGZip ? gzipClient : plainClient;
			var token = cancel.Token;
			// Runs on the thread pool, so all OnInternal* callbacks come from there.
			Task.Run(() => Transfer(client, message, token));
		}

		protected virtual void InternalAbort()
		{
			if (cancel != null)
			{
				cancel.Cancel();
			}
		}

		/// <summary>
		/// Polled every frame on the main thread while the request runs.
		/// </summary>
		protected virtual void InternalUpdateState()
		{
		}

		private async Task Transfer(HttpClient client, HttpRequestMessage message, CancellationToken token)
		{
			try
			{
				// Disposed after the transfer, whether it succeeds or fails.
				using (message)
				using (var response = await client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, token))
				{
					// ResponseHeadersRead returns as soon as the headers arrive, so Sent is
					// reported only then and the body is streamed rather than buffered.
					OnInternelSent();
					var headers = new Dictionary<string, string>();
					foreach (var header in response.Headers)
					{
						// Several values are joined with ", ". Content headers are copied second
						// and win over a response header of the same name.
						headers[header.Key] = string.Join(", ", header.Value);
					}
					foreach (var header in response.Content.Headers)
					{
						headers[header.Key] = string.Join(", ", header.Value);
					}
					string contentEncoding;
					bool useBufferedReceiver;
					OnInternalHeaderReceived((int)response.StatusCode, headers,
						(int)(response.Content.Headers.ContentLength ?? -1), out contentEncoding, out useBufferedReceiver);
					// Read in 8 KB chunks, each reported as soon as it arrives.
					using (var stream = await response.Content.ReadAsStreamAsync(token))
					{
						var buffer = new byte[8192];
						int count;
						while ((count = await stream.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
						{
							OnInternalReceiveData(buffer, count, count);
						}
					}
					OnInternalFinishLoading(string.Empty);
				}
			}
			catch (Exception ex)
			{
				// A cancelled token marks Aborted, which is never retried. A failure after a final
				// state is ignored by the callback.
				OnInternalFailWithError(ex, token.IsCancellationRequested ? HttpRequestStates.Aborted : HttpRequestStates.Error, true);
			}
		}

		#endregion

		private static string ToHex(byte[] bytes)
		{
			// For example {0xAB, 0x01} becomes "AB-01", then "ab01".
			return BitConverter.ToString(bytes).Replace("-", string.Empty).ToLower();
		}
	}
}
