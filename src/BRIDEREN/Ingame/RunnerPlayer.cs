/*
 * Runner animation driver: the state is an animator integer, a reset places the runner at its lead
 * offset, and slides fire only while running.
 */
using UnityEngine;

namespace BRIDEREN.Ingame
{
public class RunnerPlayer : Player
{
	/// <summary>ランナー状態</summary>
	protected enum States
	{
		Running,				// 走ってる最中（打ったらこれ）
		ReadyBatting,			// 打席構え中
		ReadyBunt,				// バット構え中
		Hit,					// テイクバック（打ったらこれ→打者は約１フレ後にRunning）
		ReadyRunning,			// つぎの塁を目指してリード中
		Walking,				// 歩いて進む走者
		End,					// 回の終了
	}

	/// <summary>1塁-3塁間、スライディングに入るリード距離</summary>
	public static readonly Vector3 LeadPosition = new Vector3(2.53f, 0, 0.006f);
	/// <summary>ガクッと減速して歩くスピード</summary>
	public static readonly Vector3 WalkVelocity = new Vector3(1.403f, 0, 0);

	public const float SlidingBeginTime = -0.3f;
	public const float SlidingMoveTime	= 0.15f;

	public const float HeadFirstSlideDistance = 2.03f;
	public const float FeetFirstSlideDistance = 1.32f;

	protected States State
	{
		get { return (States)animator.GetInteger("state"); }
		set { animator.SetInteger("state", (int)value); }
	}

	protected override void ResetState(bool skipRoutine)
	{
		if(skipRoutine)
		{
			// A skipped routine goes straight to idle and drops any pending lead.
			animator.SetTrigger("runnerIdle");
			animator.ResetTrigger("lead");
		}
		else
		{
			animator.ResetTrigger("runnerIdle");
			// Backs the runner off by LeadPosition, rotated by its local rotation, from the parent
			// origin.
			transform.localPosition = transform.localRotation * -LeadPosition;
			// State is read before it is set below, so the lead trigger fires only when the runner
			// was already in ReadyRunning before this reset.
			if(State == States.ReadyRunning)
				animator.SetTrigger("lead");
		}
		State = States.ReadyRunning;
	}
	protected override void ResetRotation()
	{
	}
	
	/// <summary>走塁中</summary>
	public bool IsRunning { get { return State == States.Running; } }

	/// <summary>ダッシュ開始</summary>
	public void BeginRunning()
	{
		State = States.Running;
	}
	/// <summary>頭から滑り込みをする時のアニメター動作</summary>
	public void SlideHeadFirst()
	{
		// Slides are ignored unless the runner is in Running.
		if(State == States.Running)
		{
			animator.SetTrigger("slideHeadFirst");
		}
	}
	/// <summary>足から滑り込みをする時のアニメター動作</summary>
	public void SlideFeetFirst()
	{
		if(State == States.Running)
		{
			animator.SetTrigger("slideFeetFirst");
		}
	}
}
}
