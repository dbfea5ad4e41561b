/*
 * Describes how one player moved during a plate appearance. ab lists AdvanceBase codes whose index
 * casts to Runner and Base, and N marks an empty entry. The last non-N code is the final outcome
 * behind IsOut, IsSafe, IsSB and the other flags. The first non-N index gives the starting base,
 * and the last one, adjusted by its code, gives the destination. Static helpers count runs and
 * RBIs, find a player's record in a list and build the occupied bases after the play. ab must be
 * non-null for every instance property.
 */
using UnityEngine;
using System.Collections.Generic;
using Valvador.LitJson;

namespace BRIDEREN
{
public class Running
{
	[JsonProperty("pid")]
	public long playerId;
	
	// 打者走者は4、塁に出ていれば 1～3（出ていなければ、出塁成功して他の走者により進塁アウトになった場合も 4 になる）
	[JsonProperty("p")]
	public int player;
	
	// 得点したか 走者のみ
	public bool r;

	// 打点したか 打者のみ
	public bool rbi;

	// 打者走者または 1～3 塁走者の場合は、その打または走の結果を表します。
	// 該当するものがなければ空配列となります。
	public AdvanceBase[] ab;

	public bool HasBaseRunning
	{
		get
		{
			AdvanceBase result = LastAdvanceBase;
			return result != AdvanceBase.N && result != AdvanceBase.ET;
		}
	}
	
	// 盗塁成功。
	public bool IsSB
	{
		get
		{
			return LastAdvanceBase == AdvanceBase.SB;
		}
	}
	// 盗塁失敗。
	public bool IsCS
	{
		get
		{
			return LastAdvanceBase == AdvanceBase.CS;
		}
	}
	public bool IsTagUp
	{
		get
		{
			switch ( LastAdvanceBase )
			{
				case AdvanceBase.TU:
				case AdvanceBase.TUO:
					return true;
			}
			return false;
		}
	}

	public int TotalAdvanceBase
	{
		get
		{
			// アウトで塁を動かない場合も「動かなかった」とカウントする。（AdvanceBaseUtils を見てね。）
			int total = 0;
			// Counts only the entries AdvanceBaseUtils.IsAdvance accepts;
			// PlateAppearance.NextRunners adds this count to the starting slot.
			foreach ( AdvanceBase advanceBase in ab )
			{
				if ( AdvanceBaseUtils.IsAdvance( advanceBase ) )
				{
					total ++;
				}
			}

			return total;
		}
	}

	// 最終結果を取得します。
	public AdvanceBase LastAdvanceBase
	{
		get
		{
			for ( int i = ab.Length - 1; i >= 0; i-- )
			{
				if ( ab[ i ] != AdvanceBase.N )
				{
					return ab[ i ];
				}
			}
			return AdvanceBase.N;
		}
	}

	public bool IsOut
	{
		get
		{
			return AdvanceBaseUtils.IsOut( LastAdvanceBase );
		}
	}

	public bool IsSafe
	{
		get
		{
			// An ET outcome is neither out nor safe.
			return !IsOut && LastAdvanceBase != AdvanceBase.ET;
		}
	}

	public Runner? Runner
	{
		get
		{
			for ( int i = 0; i < ab.Length; i ++ )
			{
				if ( ab[ i ] != AdvanceBase.N )
				{
					return (Runner) i;
				}
			}
			return null;
		}
	}
	
	// Runningリストの該当するオブジェクトの ab 値で最終都だけ N 以外があるインデックスの番号と返された先の塁の番号（履歴の中継を見ない形にする）
	public Base Destination
	{
		get
		{
			for ( int i = ab.Length - 1; i >= 0; i-- )
			{
				if ( ab[ i ] != AdvanceBase.N )
				{
					// さかのぼって該当履歴を見つけたら
					switch ( ab[ i ] )
					{
						case AdvanceBase.RT:
						case AdvanceBase.RTO:
						case AdvanceBase.RB:
						case AdvanceBase.RBO:
						case AdvanceBase.PK:
							// For these codes the runner ends on the base at index i; any other
							// code lands one base further, at i + 1.
							return (Base) i;
					}
					return (Base) ( i + 1 );
				}
			}
			return Base.NONE;
		}
	}

	public static int CountR(List<Running> runnings)
	{
		int r = 0;
		if ( runnings != null )
		{
			foreach ( Running running in runnings )
			{
				if ( running.r )
				{
					r ++;
				}
			}
		}
		return r;
	}

	public static int CountRbi(List<Running> runnings)
	{
		int rbi = 0;
		if ( runnings != null )
		{
			foreach ( Running running in runnings )
			{
				if ( running.rbi )
				{
					rbi ++;
				}
			}
		}
		return rbi;
	}
	
	public static Running FindRunning( List<Running> runnings, int battingOrder )
	{
		if ( runnings != null )
		{
			foreach ( Running running in runnings )
			{
				if ( running.player == battingOrder )
				{
					return running;
				}
			}
		}

		return null;
	}

	public static Runners GetResultRunners( List<Running> runnings )
	{
		Runners result = Runners.NONE;
		
		if ( runnings != null )
		{
			foreach ( Running running in runnings )
			{
				// Runners who are not safe, or who reached H, are skipped. The Base is cast
				// straight to Runner, and Add ignores repeats.
				if ( !running.IsSafe )
				{
					continue;
				}

				Base destination = running.Destination;
				if ( destination == Base.H )
				{
					continue;
				}

				result = result.Add( (Runner)destination );
			}
		}

		return result;
	}
}
}
