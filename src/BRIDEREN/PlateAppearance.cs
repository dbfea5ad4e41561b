/*
 * Carries one plate appearance from JSON: the state before it, each side's tactics, the result and
 * the pitcher decision. Read-only properties pass through to state and result. NextRunners replays
 * the result's runnings over the starting base occupancy to get the bases after it.
 */
using UnityEngine;
using Valvador.LitJson;

namespace BRIDEREN
{
public class PlateAppearance
{
	// この打席前の局面
	[JsonProperty("s")]
	public PaState state;

	// この打席で選択された作戦
	// 作戦を使わなければこのプロパティは出力されません。
	// （つまり、配列でも null が返る場合がございます。）
	// 配列の長さは 2 で、IngameConstants.HomeIndex … ホーム, IngameConstants.AwayIndex … アウェイ とアクセスして参照できます。
	// 実際に作戦を使用したかはシミュレーション結果の PitchResult.code で判断してください。（内容は説明参照）
	[JsonProperty("ts")]
    public PaTactics[] tactics;

	[JsonProperty("r")]
	public PaResult result;

	[JsonProperty("pdr")]
	public PitcherDecisionResult pitcherDecisionResult;

	public int Inning { get { return state.inning; } }
	public HomeAway Offense { get { return state.offense; } }
	public Runners Runners { get { return RunnersUtils.FromPaState( state ); } }
	/// <summary>
	/// B and S fall back to 0 when there is no pitching record.
	/// </summary>
	public int B { get { return result.pitching == null ? 0 : result.pitching.balls; } } 
	public int S { get { return result.pitching == null ? 0 : result.pitching.strikes; } }
	public NonPaResultCode NonPaCode { get { return result.code == PaResultCode.NONE ? result.nonPa : NonPaResultCode.NONE; } }
	public PaResultCode Code { get { return result.code; } }
	
	// この打席後の走者状態
	public Runners NextRunners()
	{
		int[] runners = new int[ 4 ];
		for ( int i = 0; i < runners.Length; i++ )
		{
			runners[ i ] = state.GetRunner( (Runner) i );
		}

		if ( result != null && result.runnings != null )
		{
			// Walking down from index 3 means a runner moved into a higher slot has already been
			// handled, so it is not moved twice.
			for ( int from = 3; from >= 0; from-- )
			{
				int order = runners[ from ];
				if ( order != 0 )
				{
					Running running = Running.FindRunning( result.runnings, order );
					if( running != null )
					{
						if ( running.IsOut )
						{
							// アウトランナーは不存在
							runners[ from ] = 0;
						}
						else
						{
							// 次の塁へ進む
							int to = from + running.TotalAdvanceBase;
							if ( to != from )
							{
								runners[ from ] = 0;
								// A destination of 4 or more means the runner has left the bases,
								// so it is dropped; e.g. a runner on 2 that advances two bases
								// reaches 4.
								if ( to < 4 )
								{
									runners[ to ] = order;
								}
							}
						}
					}
				}
			}
		}

		// Index 0 is ignored; only slots 1 to 3 become bases.
		return RunnersUtils.FromPaState( runners[ 1 ] != 0, runners[ 2 ] != 0, runners[ 3 ] != 0 );
	}

	// 作戦取得
	public PaTactics GetTactics( HomeAway homeAway )
	{
		if ( tactics == null )
		{
			return null;
		}
		return tactics[ (int) homeAway ];
	}

	// 与えられた作戦が使われているか判定する
	public bool HasTactics
	{
		get
		{
			if ( tactics == null )
			{
				return false;
			}
			
			return tactics[ 0 ] != null || tactics[ 1 ] != null;
		}
	}
}
}
