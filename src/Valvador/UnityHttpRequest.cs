using System;

#if !(UNITY_ANDROID || UNITY_IOS)
#endif

#if UNITY_ANDROID || UNITY_IOS
using UnityEngine;
using UnityEngine.Networking;
#endif

namespace Valvador
{
	public class UnityHttpRequest : HttpRequest
	{
#if UNITY_ANDROID || UNITY_IOS
		private UnityWebRequest request;
		private Boolean sent;
		private Boolean headerReceived;

		public UnityHttpRequest()
			: base()
		{

		}

		public UnityHttpRequest(string method, string url)
			: base(method, url)
		{

		}

		public UnityHttpRequest(string method, Uri uri)
			: base(method, uri)
		{

		}

		protected override bool CanCache
		{
			get
			{
				return AndroidHttpResponseCache.Enabled;
			}
		}

		protected override bool CanKeepAlive
		{
			get
			{
				return AndroidHttpKeepAlive.Enabled;
			}
		}

		protected override void InternalOpen(byte[] data, string temporaryFile)
		{
			request = new UnityWebRequest(this.Url);
			if (Timeout > 0)
			{
				request.timeout = Mathf.RoundToInt(0.001f * Timeout) + 1;
			}

			request.method = Method;

			foreach (var pair in requestHeaders)
			{
				// NOTE: 固定でセットする、以下のヘッダは設定から除外しています。
				// Content-Type : UploadHandlerRaw#contextType にてセットします。
				// Content-Length
				// Connection
				switch (pair.Key)
				{
					case "Content-Type":
					case "Content-Length":
					case "Connection":
						break;
					default:
						request.SetRequestHeader(pair.Key, pair.Value);
						break;
				}
			}

			// 送信時は、UploadHandlerRaw を使用します。
			if (data != null && data.Length > 0)
			{
				var handler = new UploadHandlerRaw(data);

				if (requestHeaders.ContainsKey("Content-Type"))
				{
					handler.contentType = requestHeaders["Content-Type"];
				}

				request.uploadHandler = handler;
			}

			// 取得時は、DownloadHandlerScript を継承した、独自の DownloadHandler クラスで、
			// 受信データをキャプチャし、自クラスにセットしています。
			request.downloadHandler = new DownloadHandlerEx(this);

			request.SendWebRequest();
		}

		protected override void InternalAbort()
		{
			if (!request.isDone)
			{
				request.Abort();
			}
		}

		protected void FireSent()
		{
			if (!sent)
			{
				if (request.uploadHandler != null && request.uploadProgress < 1f) { return; }
				sent = true;
				OnInternelSent();
			}
		}

		protected void FireHeaderReceived()
		{
			FireSent();

			if (!headerReceived)
			{
				headerReceived = true;
				string contentEncoding;
				Boolean contentLengthDone;
				OnInternalHeaderReceived((int)request.responseCode, request.GetResponseHeaders(), -1, out contentEncoding, out contentLengthDone);
			}
		}

		protected void FireReceiveData(Byte[] data, Int32 dataLength)
		{
			FireHeaderReceived();
			OnInternalReceiveData(data, dataLength, dataLength);
		}

		protected override void InternalUpdateState()
		{
			FireSent();
			if (request.isDone)
			{
				FireHeaderReceived();
				if (request.responseCode > 0)
				{
					OnInternalFinishLoading(string.Empty);
				}
				else
				{
					OnInternalFailWithError(new Exception(request.error), HttpRequestStates.Error, true);
				}
			}
		}

		/// <summary>
		/// UnityWebReqest 専用の CustomHandler、DownloadEx に受信データをセットします。
		/// </summary>
		public class DownloadHandlerEx : DownloadHandlerScript
		{
			/// <summary>
			/// Http リクエストクラスの UnityHttpRequest 型の変数
			/// </summary>
			private UnityHttpRequest request;

			/// <summary>
			/// UnityWebRequets にキャプチャした値を、自クラスへセットできるようにするためのコンストラクター
			/// </summary>
			public DownloadHandlerEx(UnityHttpRequest request)
			{
				this.request = request;
			}

			protected override System.Byte[] GetData() { return this.request.ResponseBytes; }

			protected override string GetText() { return this.request.ResponseText; }

			protected override void ReceiveContentLength(int contentLength)
			{
				this.request.FireHeaderReceived();
			}

			protected override bool ReceiveData(byte[] data, int dataLength)
			{
				this.request.FireReceiveData(data, dataLength);
				return true;
			}
		}
#endif
	}
}
