/*
 * Carries a synced game update from JSON with countdowns in milliseconds. SetReceived stamps the
 * local arrival time, and CalcMillisRemain and CalcBeginMillisRemain subtract the time elapsed
 * since then from the values that were sent.
 */
using System.Collections.Generic;
using Valvador.LitJson;

namespace BRIDEREN
{
	public class SimpleIngameSync
	{
		// allstarの場合は aleast_0 などprefix付きIDが戻る。
		[JsonProperty("org")]
		public string originVersion;

		[JsonProperty("ver")]
		public string version;

		[JsonProperty("gam")]
		public SimpleIngame game;
		
		[JsonProperty("pas")]
		public List<PlateAppearance> plateApperances;

		[JsonProperty("pst")]
		public PaState paState;

		[JsonProperty("hgd")]
		public GameDecision? homeGiveupDecision;

		// 指示を与えた人を conmmanded で参照してください
		[JsonProperty("cmd")]
		public bool[] commanded;

		[JsonProperty("lrp")]
		public int[] lastReadyPa;

		[JsonProperty("cpt")]
		public bool completed;

		// 使われた作戦。
		[JsonProperty("tac")]
		public IngameTactics tactics;

		// 実行した指示が完了するまでの残りミリ秒数。
		[JsonProperty("msr")]
		public long millisRemain;

		[JsonProperty("bmr")]
		public long beginMillisRemain;

		/// <summary>
		/// Zero until SetReceived runs; while it is zero, the countdowns return the sent value
		/// unchanged.
		/// </summary>
		float receivedTime;

		// originVersion が合致しているか。
		public bool EqualsOriginVersion( string v )
		{
			// Null and empty strings count as equal.
			return this.originVersion == v || ( string.IsNullOrEmpty( this.originVersion ) && string.IsNullOrEmpty( v ) );
		}

		public void SetReceived()
		{
			this.receivedTime = UnityEngine.Time.realtimeSinceStartup;
		}

		// クライアント側でメッセージを受け取ってからの経過時間
		public long CalcMillisElpased()
		{
			float t = UnityEngine.Time.realtimeSinceStartup - this.receivedTime;
			// Converts seconds to rounded milliseconds, e.g. 1.2 s gives 1200.
			return UnityEngine.Mathf.RoundToInt( t * 1000.0f );
		}

		long CalcMillisRemain( long remain )
		{
			if ( receivedTime == 0 )
			{
				return remain;
			}
			// Clamps at 0: 1500 sent with 400 elapsed gives 1100, while 500 sent with 800 elapsed
			// gives 0.
			if ( remain <= CalcMillisElpased() )
			{
				return 0;
			}

			return remain - CalcMillisElpased();
		}

		// クライアント側でメッセージを受け取ってからの経過を含めた残り時間
		public long CalcMillisRemain()
		{
			return CalcMillisRemain( this.millisRemain );
		}

		public long CalcBeginMillisRemain()
		{
			return CalcMillisRemain( this.beginMillisRemain );
		}
	}
}
