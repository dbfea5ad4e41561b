/*
 * Runs each HTTP request on its own Java thread through HttpURLConnection via JNI, reporting
 * progress to the HttpRequest base through its OnInternal* callbacks. InternalOpen adjusts headers
 * and starts the thread. Worker retries JniWorker. JniWorker connects, writes the body, collects
 * headers, then streams the response (through GZIP when needed) in fixed-size chunks.
 * InternalAbort interrupts the thread and flags the request so that any failure is reported as
 * Aborted rather than Error.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Valvador
{
	public class AndroidHttpRequest : HttpRequest
	{
		const int DefaultReceiveBufferSize = 2048;
		const int GZipReceiveBufferSize = 4096;
		/// <summary>
		/// Number of JniWorker attempts made when the connection closes before a response arrives;
		/// only that EOF case is retried.
		/// </summary>
		const int MaxKeepAliveFailRetry = 5;

		private byte[] requestBody;
		/// <summary>
		/// Written by InternalAbort on the calling thread and read on the worker thread, hence
		/// volatile.
		/// </summary>
		private volatile bool interrupted;
		private AndroidJavaObject thread;

		public AndroidHttpRequest() { }

		public AndroidHttpRequest(string method, string url) : base(method, url) { }

		public AndroidHttpRequest(string method, Uri uri) : base(method, uri) { }

		protected override bool CanCache
		{
			get { return AndroidHttpResponseCache.Enabled; }
		}

		protected override bool CanKeepAlive
		{
			get { return AndroidHttpKeepAlive.Enabled; }
		}

		protected override void InternalOpen(byte[] data, string temporaryFile)
		{
			// The worker thread also reads requestHeaders under the same lock, so these additions
			// are applied atomically with respect to it.
			lock (requestHeaders)
			{
				if (!AndroidHttpKeepAlive.Enabled)
				{
					requestHeaders["Connection"] = "Close";
				}
				if (!UseCaches)
				{
					requestHeaders["Cache-Control"] = "no-cache";
				}
			}
			requestBody = data;
			interrupted = false;

			// The Java thread runs Worker; the reference is kept only so InternalAbort can
			// interrupt and release it.
			thread = new AndroidJavaObject("java.lang.Thread", new AndroidJavaRunnable(Worker));
			thread.Call("start");
		}

		protected override void InternalAbort()
		{
			if (thread != null)
			{
				if (thread.Call<bool>("isAlive"))
				{
					// Set before interrupting so that the exception the interrupt causes in
					// JniWorker is classified as Aborted.
					interrupted = true;
					thread.Call("interrupt");
				}
				DisposeJavaObject(thread);
				thread = null;
			}
		}

		private void DisposeJavaObject(AndroidJavaObject obj)
		{
			if (obj != null)
			{
				obj.Dispose();
			}
		}

		/// <summary>
		/// Five attempts at most: the loop ends as soon as JniWorker returns true, which it does
		/// for success and for every failure except an EOF from getInputStream. After five EOFs the
		/// request fails with a synthetic EOF exception.
		/// </summary>
		private void Worker()
		{
			int maxFail = MaxKeepAliveFailRetry;
			while (maxFail-- > 0)
			{
				if (JniWorker())
				{
					// stop retrying
					return;
				}
			}
			OnInternalFailWithError(new Exception("java.io.EOFException: connection closed before a response was received"),
				interrupted ? HttpRequestStates.Aborted : HttpRequestStates.Error, true);
		}

		/// <summary>
		/// Returns false only for the retryable EOF case; every other outcome, including errors
		/// already reported through OnInternalFailWithError, returns true. The finally block
		/// disconnects and releases all Java objects on every path.
		/// </summary>
		private bool JniWorker()
		{
			AndroidJavaObject url = null;
			AndroidJavaObject connection = null;
			AndroidJavaObject stream = null;
			AndroidJavaObject stream2 = null;
			IntPtr buffer = IntPtr.Zero;
			try
			{
				url = new AndroidJavaObject("java.net.URL", Url);
				connection = url.Call<AndroidJavaObject>("openConnection");
				connection.Call("setRequestMethod", Method);

				// override default read timeout
				// note: IOException(SocketTimeoutException) would be occurred after ReadTimeout
				if (Timeout > 0)
				{
					// Java timeouts are in milliseconds; both are set one second beyond the
					// request's own values, and only when Timeout is positive, otherwise the Java
					// defaults stay.
					connection.Call("setConnectTimeout", ConnectTimeout + 1000);
					connection.Call("setReadTimeout", Timeout + 1000);
				}

				connection.Call("setUseCaches", UseCaches);

				lock (requestHeaders)
				{
					foreach (var kv in requestHeaders)
					{
						connection.Call("setRequestProperty", kv.Key, kv.Value);
					}
					connection.Call("setRequestProperty", "Accept-Encoding", "gzip");
				}

				// write content if it presents
				if (requestBody != null)
				{
					connection.Call("setDoOutput", true);
					// Fixed-length streaming sends the body with a Content-Length equal to
					// requestBody.Length.
					connection.Call("setFixedLengthStreamingMode", requestBody.Length);
					using (AndroidJavaObject outputStream = connection.Call<AndroidJavaObject>("getOutputStream"))
					{
						outputStream.Call("write", requestBody, 0, requestBody.Length);
					}
				}

				// receive
				try
				{
					stream = connection.Call<AndroidJavaObject>("getInputStream");
				}
				catch (Exception ex)
				{
					// An EOF here means the connection closed early, typically a stale kept-alive
					// socket; returning false makes Worker try again with a fresh connection.
					if (ex.Message.Contains("EOFException"))
					{
						Debug.LogException(ex);
						return false;
					}
					else
					{
						// For HTTP error statuses getInputStream throws, but the body is still
						// readable from the error stream, which is then processed like a normal
						// response.
						stream = connection.Call<AndroidJavaObject>("getErrorStream");

						// if no error stream available, then check exception to determine
						if (stream == null)
						{
							throw ex;
						}
					}
				}

				// response detected
				OnInternelSent();

				// collect headers
				var headers = new Dictionary<string, string>();
				int headerIndex = 0;
				// Header keys are enumerated by index until the first null key; a repeated key
				// ends up holding whatever getHeaderField returns for that name.
				for (;;)
				{
					string key = connection.Call<string>("getHeaderFieldKey", headerIndex);
					if (key == null)
					{
						break;
					}
					string value = connection.Call<string>("getHeaderField", key);
					headers[key] = value;
					headerIndex++;
				}

				// callback and let user know what to do and what headers we got
				// by setting out values
				string contentEncoding;
				bool useBufferedReceiver;
				// The base class sees status, headers and content length, and returns through the
				// out parameters the content encoding to assume and a buffering choice.
				OnInternalHeaderReceived(
					connection.Call<int>("getResponseCode"),
					headers,
					connection.Call<int>("getContentLength"),
					out contentEncoding,
					out useBufferedReceiver);

				int receiveBufferSize = DefaultReceiveBufferSize;

				if (stream != null)
				{
					// gzip stream required, use our buffered stream
					if (contentEncoding == "gzip" || connection.Call<string>("getContentEncoding") == "gzip")
					{
						receiveBufferSize = GZipReceiveBufferSize;
						// The GZIP stream wraps a buffered copy of the raw stream. Its "inf" field
						// is kept so the number of compressed bytes consumed can be read after
						// each chunk.
						using (var tempStream = new AndroidJavaObject("java.io.BufferedInputStream", stream, receiveBufferSize))
						{
							DisposeJavaObject(stream);
							stream = new AndroidJavaObject("java.util.zip.GZIPInputStream", tempStream, receiveBufferSize);
							stream2 = stream.Get<AndroidJavaObject>("inf");
						}
					}
				}

				// read content
				if (stream != null)
				{
					long inflated = 0;
					buffer = AndroidJNI.NewByteArray(receiveBufferSize);
					// The read method is resolved once and called directly through JNI, reusing a
					// single Java byte array for every chunk instead of allocating one per call.
					var methodRead = AndroidJNI.GetMethodID(stream.GetRawClass(), "read", "([BII)I");
					jvalue[] parameters = new jvalue[3];
					parameters[0].l = buffer;
					parameters[1].i = 0;
					parameters[2].i = receiveBufferSize;
					for (;;)
					{
						int count = 0;
						try
						{
							count = AndroidJNI.CallIntMethod(stream.GetRawObject(), methodRead, parameters);
						}
						finally
						{
							// A Java exception thrown by read stays pending rather than being
							// raised in C#. It is cleared, turned into a C# Exception carrying its
							// toString text, and the local references are released before that
							// exception reaches the outer catch.
							IntPtr ex = AndroidJNI.ExceptionOccurred();
							if (ex != IntPtr.Zero)
							{
								AndroidJNI.ExceptionClear();
								IntPtr classThrowable = AndroidJNI.FindClass("java/lang/Throwable");
								try
								{
									var methodToString = AndroidJNI.GetMethodID(classThrowable, "toString", "()Ljava/lang/String;");
									string message = AndroidJNI.CallStringMethod(ex, methodToString, new jvalue[] { });
									throw new Exception(message);
								}
								finally
								{
									if (classThrowable != IntPtr.Zero)
									{
										AndroidJNI.DeleteLocalRef(classThrowable);
									}
									if (ex != IntPtr.Zero)
									{
										AndroidJNI.DeleteLocalRef(ex);
									}
								}
							}
						}
						// Java's read returns -1 at end of stream, which ends the loop.
						if (count <= 0)
						{
							break;
						}
						// The third argument is the number of wire bytes this chunk cost. Without
						// GZIP that equals count. With GZIP it is the growth of the inflater's
						// bytes read; for example, 4096 inflated bytes produced from 1200
						// compressed bytes report 1200.
						if (stream2 == null)
						{
							OnInternalReceiveData(AndroidJNI.FromByteArray(buffer), count, count);
						}
						else
						{
							long newInflated = stream2.Call<long>("getBytesRead");
							OnInternalReceiveData(AndroidJNI.FromByteArray(buffer), count, (int)(newInflated - inflated));
							inflated = newInflated;
						}
					}
				}

				// done
				OnInternalFinishLoading(string.Empty);
			}
			catch (Exception ex)
			{
				OnInternalFailWithError(ex, interrupted ? HttpRequestStates.Aborted : HttpRequestStates.Error, true);
			}
			finally
			{
				if (connection != null)
				{
					connection.Call("disconnect");
				}
				if (buffer != IntPtr.Zero)
				{
					AndroidJNI.DeleteLocalRef(buffer);
				}
				DisposeJavaObject(stream2);
				DisposeJavaObject(stream);
				DisposeJavaObject(url);
				DisposeJavaObject(connection);
			}
			return true;
		}
	}
}
