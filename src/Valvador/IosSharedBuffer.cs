/*
 * Keeps a 65536-byte array pinned at a fixed address, so that address can be handed to code
 * outside the managed heap. The array is split into a data region followed by a 256-byte control
 * region. Request state, lengths, totals and an MD5 digest are read from fixed offsets in the
 * control region, and single-byte flags near its end can be read or set. Write copies outgoing
 * bytes to the start of the data region, and ReadString decodes received bytes from there. Recycle
 * clears the control region, and Dispose releases the pin.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Valvador
{
	internal class IosSharedBuffer : IDisposable
	{
		public const int TotalSize = 65536;

		const int ControlRegionSize = 256;
		/// <summary>
		/// 65536 - 256 = 65280, so data occupies bytes 0–65279 and control occupies bytes
		/// 65280–65535.
		/// </summary>
		public const int BufferSize = TotalSize - ControlRegionSize;

		// パスの解決を MonoPInvokeCallback 属性の文字列引数に修正を加えるだけで行いたいため
		// 定数の定義をコード間で参照する機能の追加はしていない

		//メモ
		// * ダウンロードリクエストのレスポンスでも生産バッファを必要とする
		// * ただしデータの転送は別途ファイルアクセスを行うためサイズは抑制してよい
		// * ControlRegionSize よりも BufferSize を伸ばし 生産バッファと分離 できるようにする
		// _Header 構造が重なるので分離してもアライメント調整は不要
		private byte[] buffer;
		private GCHandle handle;

		/// <summary>
		/// Offsets below are relative to this position, so AbortFlagOffset 255 maps to byte 65535,
		/// the last one.
		/// </summary>
		const int ControlRegionPos = BufferSize;
		const int DataLengthOffset = 0;	// int        受信データの長さ
		const int DataReadOffset = 4;	// int        受信データの読み取りサイズ
		const int StateOffset = 8;		// int        リクエストの状態
		const int TotalReadOffset = 16;	// long 2     受信完了時の全受信データサイズ
		const int TotalWriteOffset = 24;// long 2     送信完了時の全送信データサイズ
		const int MD5Offset = 32;		// 16 byte    MD5 算出時の格納場所 16 byte

		// flag の実装案
		// eq(int, 0)       : false
		// not_eq(int, 0)   : true
		const int FileFlagOffset = 252; // flag       ダウンロード時にファイルへ書き込む
		const int MD5FlagOffset = 253;  // flag       間単な方法で改ざんチェックをする
		const int GZipFlagOffset = 254; // flag       ダウンロード時に GZip を伸長する
		const int AbortFlagOffset = 255;// flag       現在の処理をキャンセルする

		public IosSharedBuffer()
		{
			buffer = new byte[TotalSize];
			// The pin keeps AddrOfPinnedObject valid until Dispose frees the handle.
			handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);

			// All flags start false, and lengths and state start at zero.
			Recycle();
		}

		public byte[] Data
		{
			get { return buffer; }
		}

		public IntPtr AddrOfPinnedObject
		{
			get { return handle.AddrOfPinnedObject(); }
		}

		public bool Aborted
		{
			get { return GetFlag(AbortFlagOffset); }
			set { SetFlag(AbortFlagOffset, value); }
		}

		public bool InflateGZip
		{
			get { return GetFlag(GZipFlagOffset); }
			set { SetFlag(GZipFlagOffset, value); }
		}

		public bool ComputeMD5
		{
			get { return GetFlag(MD5FlagOffset); }
			set { SetFlag(MD5FlagOffset, value); }
		}

		public bool WriteToFile
		{
			get { return GetFlag(FileFlagOffset); }
			set { SetFlag(FileFlagOffset, value); }
		}

		public int DataLength
		{
			get { return GetInteger(DataLengthOffset); }
		}

		public int DataRead
		{
			get { return GetInteger(DataReadOffset); }
		}

		public HttpRequestStates State
		{
			// Reads four bytes but keeps only the low 16 bits before casting to the enum.
			get { return (HttpRequestStates)(ushort)GetInteger(StateOffset); }
		}

		public long TotalRead
		{
			get { return GetLong(TotalReadOffset); }
		}

		public long TotalWrite
		{
			get { return GetLong(TotalWriteOffset); }
		}

		public string MD5
		{
			get
			{
				if (!ComputeMD5) { return null; }
				// Formats the 16 digest bytes as 32 lowercase hex characters without dashes.
				return BitConverter.ToString(buffer, BufferSize + MD5Offset, 16).Replace("-", String.Empty).ToLower();
			}
		}

		~IosSharedBuffer()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private void Dispose(Boolean disposing)
		{
			handle.Free();
			// After this, any member that touches buffer throws NullReferenceException.
			buffer = null;
		}

		private Boolean GetFlag(Int32 pos)
		{
			// Any nonzero byte counts as true, while SetFlag writes only 0 or 1.
			return !(buffer[ControlRegionPos + pos] == 0);
		}

		private void SetFlag(Int32 pos, Boolean value)
		{
			buffer[ControlRegionPos + pos] = (Byte)((value) ? 1 : 0);
		}

		private Int32 GetInteger(Int32 pos)
		{
			// BitConverter uses the machine's byte order, so whatever fills these fields must use
			// the same order.
			return BitConverter.ToInt32(buffer, ControlRegionPos + pos);
		}

		private long GetLong(Int32 pos)
		{
			return BitConverter.ToInt64(buffer, ControlRegionPos + pos);
		}

		public String ReadString()
		{
			Int32 length = DataLength;
			if (length == 0) { return String.Empty; }
			return Encoding.UTF8.GetString(buffer, 0, length);
		}

		public void Write(Byte[] data)
		{
			// Exactly 65280 bytes fits; one more throws, which keeps the control region from being
			// overwritten.
			if (data.Length > BufferSize)
			{
				throw new ArgumentException("Too large data");
			}

			Buffer.BlockCopy(data, 0, buffer, 0, data.Length);
		}

		public void Recycle()
		{
			// Only the control region is zeroed; stale bytes stay in the data region.
			for (int i = ControlRegionPos; i < TotalSize; i++)
			{
				buffer[i] = 0;
			}
		}
	}
}
