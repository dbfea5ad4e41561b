/*
 * Catcher version of the fielder. It times catches from a known arrival time by waiting until
 * CatchDelay before it, then triggers the catch with a target relative to the catcher. It also
 * uses a home-plate tag and its own idle and talk states.
 */
using UnityEngine;
using System.Collections;

namespace BRIDEREN.Ingame
{
public class CatcherPlayer : FielderPlayer
{
	/// <summary>捕球前の手を出すタイミング</summary>
	public const float CatchDelay = 0.7f;

	public bool IsFieldingHomeSteal
	{
		get { return animator.GetBool("fieldingHomeSteal"); }
		set { animator.SetBool("fieldingHomeSteal", value); }
	}
	public Vector3 MeatPosition { get { return GloveSocket.position; } }

	public override Transform GloveSocket
	{
		get
		{
			// A left-handed catcher uses the avatar's right catch hand; otherwise it uses the
			// dedicated catcher hand.
			return IsLeftHander ? GetComponent<Avatar>().RightCatchHand : GetComponent<Avatar>().CatcherCatchHand;
		}
	}

	//==================================
	// Public
	//==================================
	IEnumerator DoCatchAtTime(float time, Vector3 catchPosition, CatchTypes catchType, bool beginFielding = false)
	{
		// Triggers the catch CatchDelay before arrival; with time 1.0 the catch fires after 0.3 s.
		yield return new WaitForSeconds(time - CatchDelay);
		// Only x is made relative to the catcher's position; y stays as given, z is dropped, and
		// Catch then mirrors x for a left-hander.
		Catch(new Vector3(catchPosition.x - transform.position.x, catchPosition.y, 0), catchType);
		if(beginFielding)
		{
			BeginFielding();
		}
	}

	/// <summary>捕球シークエンスを開始し、投球から現在までの時刻で捕球に到達するように調整する</summary>
	/// <param name="time">起点から捕球までの時刻</param>
	/// <param name="catchPosition">捕球位置インパクト時の座標</param>
	/// <param name="beginFielding">守備状態に変更する</param>
	public Coroutine CatchAtTime(float time, Vector3 catchPosition, bool beginFielding = false)
	{
		return StartCoroutine(DoCatchAtTime(time, catchPosition, CatchTypes.Catcher, beginFielding));
	}
	/// <summary>キャッチ（タッチ）シークエンスを開始し、一定時刻で捕球に到達するように調整する。takeInPlayと連続動作させる</summary>
	/// <param name="time">起点から捕球までの時刻</param>
	/// <param name="catchPosition">捕球位置インパクト時の座標</param>
	/// <param name="beginFielding">守備状態に変更する</param>
	public Coroutine TryCatchAtTime(float time, Vector3 catchPosition, bool beginFielding = false)
	{
		return StartCoroutine(DoCatchAtTime(time, catchPosition, CatchTypes.TryCatch, beginFielding));
	}

	/// <summary>ホームベースタッチプレー</summary>
	public override void TagBase()
	{
		// Uses tagHome in place of the base tagBase, and clears a pending catch so it doesn't fire
		// after the tag.
		animator.SetTrigger("tagHome");
		animator.ResetTrigger("catch");
	}
	/// <summary>ホームへの送球</summary>
	public void ForceTagHome()
	{
		animator.SetTrigger("forceTagHome");
	}
	/// <summary>守備の状態</summary>
	public void SetCatcher()
	{
		State = States.Catcher;
	}
	public override void Talk()
	{
		State = States.CatcherTalking;
	}


	protected override void ResetState(bool skipRoutine)
	{
		State = States.Catcher;

		// The home-steal flag is cleared on every reset, whether or not the routine is skipped.
		IsFieldingHomeSteal = false;
		if(skipRoutine)
		{
			animator.SetTrigger("catcherIdle");
		}
		else
		{
			animator.ResetTrigger("catcherIdle");
		}
	}
}
}
