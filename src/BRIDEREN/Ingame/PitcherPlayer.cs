/*
 * Pitcher version of the fielder. The pitching form is kept in the animator and selects the fixed
 * length of the pitch animation, and the EndPitch state gates the homerun and fighting poses.
 */
using UnityEngine;
using System;

namespace BRIDEREN.Ingame
{
public class PitcherPlayer : FielderPlayer
{
	/// <summary>マウンド上からベース方向に投げるズレ</summary>
	public const float FieldingOffsetZ = 1.5f;
	/// <summary>マウンド付近での捕球位置ズレ</summary>
	public const float FieldingOffsetX = 0.3f;

	/// <summary>オーバースローの投げる演出時間（短い）</summary>
	public const float OverhandPitchTime = 0.88f;
	/// <summary>サイドハンドの投げる演出時間（短い）</summary>
	public const float SidearmPitchTime = 0.85f;
	/// <summary>アンダースローの投げる演出時間（所々妙に時間がかかったりする）</summary>
	public const float UnderhandPitchTime = 1.19f;

	/// <summary>ピッチフォームType</summary>
	public enum PitchForms
	{
		Over,	// オーバースロー
		Side,	// サイドスロー
		Under,	// アンダースロー
	}

	public PitchForms PitchForm {
		get { return (PitchForms)animator.GetInteger("pitchForm"); }
		set { animator.SetInteger("pitchForm", (int)value); }
	}
	public float PitchTime
	{
		get
		{
			switch(PitchForm)
			{
			case PitchForms.Over  : return OverhandPitchTime;
			case PitchForms.Side  : return SidearmPitchTime;
			case PitchForms.Under : return UnderhandPitchTime;
			// Form values outside the three members give 0.
			default : return 0;
			}
		}
	}

	public override Vector3 InitialPosition
	{
		get
		{
			var pos = base.InitialPosition;
			// The starting point is 1.5 units further along z than where the pitcher stands.
			pos.z += FieldingOffsetZ;
			return pos;
		}
	}

	//======================================
	// Public
	//======================================
	/// <summary>投球後の姿勢になる</summary>
	public void Pitch()
	{
		State = States.EndPitch;
		// Clears old homerun, fighting and reset triggers so they can't fire in the new EndPitch
		// state.
		animator.ResetTrigger("homerun");
		animator.ResetTrigger("fighting");
		animator.ResetTrigger("reset");
	}
	/// <summary>ボールランナー全部消えて次の打者を待つ</summary>
	/// <remarks><see cref="Ball.Action"/>からだとEndPitchだけど、BattleHighlightでは直接切り替える</remarks>
	public void NextPitch()
	{
		State = States.Pitcher;
	}
	
	/// <summary>ホームランを打たれた演出手前</summary>
	public void PoseHomerun()
	{
		// Only fires from EndPitch; in any other state the call does nothing.
		if(State == States.EndPitch)
		{
			animator.SetTrigger("homerun");
		}
	}
	
	/// <summary>喧嘩失格の演出手前</summary>
	public void PoseFighting()
	{
		if(State == States.EndPitch)
		{
			animator.SetTrigger("fighting");
		}
	}

	protected override void ResetState(bool skipRoutine)
	{
		State = States.Pitcher;
		if(skipRoutine)
		{
			animator.SetTrigger("pitcherIdle");
		}
		else
		{
			animator.ResetTrigger("pitcherIdle");
		}
	}

//---------------------------------------------
	//球速ごとのエフェクト表示
	public void ShowUnHittableEffect(bool bShow)
	{
		customize.ShowUnHittableEffect(bShow);
	}
}
}
