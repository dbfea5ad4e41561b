/*
 * Lists field positions, marking fielders with Batter and pitchers with Pitcher, each with a
 * localization key. The values have gaps: NULL is 0 and carries neither attribute, and 1 and 10
 * match no member.
 */
using System;

namespace BRIDEREN
{
	[Serializable]
	public enum Position
	{
		NULL,
		// 野手
		[Batter, Localization("common_position_batter_catcher")]C = 2,   //キャッチャー
		[Batter, Localization("common_position_batter_first")]B1,        //ファースト
		[Batter, Localization("common_position_batter_second")]B2,       //セカンド
		[Batter, Localization("common_position_batter_third")]B3,        //サード
		[Batter, Localization("common_position_batter_short")]SS,        //ショート
		[Batter, Localization("common_position_batter_left")]LF,         //レフト
		[Batter, Localization("common_position_batter_center")]CF,       //センター
		[Batter, Localization("common_position_batter_right")]RF,        //ライト
		// 投手
		[Pitcher, Localization("common_position_pitcher_starting")]SP = 11,    //先発
		[Pitcher, Localization("common_position_pitcher_reliever")]RP,         //中継ぎ
		[Pitcher, Localization("common_position_pitcher_closing")]CL,          //クローザー
	}
}
