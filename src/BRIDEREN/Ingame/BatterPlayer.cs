/*
 * Drives a batter's animator for each kind of pitch outcome. Public calls such as Swing, Looking,
 * Bunt or HitByPitch start the Batting coroutine. Batting first times a takeback or a bunt stance
 * against the time left until the ball arrives, then writes the outcome type, bat target, next
 * state and plate-appearance result into animator parameters. The batter keeps no state in fields,
 * so every property getter reads back what the animator holds at that moment. BattingType also
 * sets the hitted flag and decides the running delay that callers read.
 */
using UnityEngine;
using System.Collections;

namespace BRIDEREN.Ingame
{
/// <summary>
/// Inherits the runner States and the shared state parameter, so once a hit sets State to Running
/// the same component carries on as a runner.
/// </summary>
public class BatterPlayer : RunnerPlayer
{
	/// <summary>バッティング（構え→バット振り下ろし）時間</summary>
	public const float TakebackTime = 0.8f;
	/// <summary>バット振り下ろし時間</summary>
	public const float SwingTime = 0.09f;
	/// <summary>バント時の構え開始時間</summary>
	public const float BuntTime = 0.3f;

	/// <summary>左打席PA</summary>
	public const float LeftHanderRunningDelay = 0.1f;
	/// <summary>右打席PA</summary>
	public const float RightHanderRunningDelay = 0.3f;
	/// <summary>パワーヒットPA</summary>
	public const float PowerBattingRunningDelay = 0.6f;
	/// <summary>バントPA</summary>
	public const float BuntRunningDelay = 0.1f;


	/// <summary>打者の構えのタイプ</summary>
	public enum HitForms
	{
		/// <summary>オープン</summary>
		OpenStance,
		/// <summary>レッグキック</summary>
		LegKick,
		/// <summary>屈み</summary>
		Crouching,
	}

	// ボールを打った種類
	private enum BattingTypes
	{
		/// <summary>
		/// Sent to the animator as the battingType integer in this declared order, so reordering
		/// members changes what the animator receives.
		/// </summary>
		None,
		Looking,
		Miss,
		Normal,
		Power,
		Bunt,
		BuntMiss,
		BuntFoul,
		BuntLooking,
		HBP,
		Continue,
	}

	/// <summary>打席の結果</summary>
	private enum PaResults
	{
		/// <summary>
		/// Sent as the paResult integer by declaration order; None means the plate appearance goes
		/// on.
		/// </summary>
		None,
		StrikeOut,
		BaseOnBalls,
		IBB,
	}

	/// <summary>打者の構えのタイプ</summary>
	public HitForms HitForm
	{
		get { return (HitForms)animator.GetInteger("hitForm"); }
		set { animator.SetInteger("hitForm", (int)value); }
	}
	/// <summary>バッティングのシーケンスとばすかどうか</summary>
	public bool IsSkipBattingRoutine
	{
		get { return animator.GetBool("skipBattingRoutine"); }
		set { animator.SetBool("skipBattingRoutine", value); }
	}

	/// <summary>打席でのランナー開始遅延時間</summary>
	public float RunningDelay
	{
		get
		{
			// Power and Continue (the foul swing) give 0.6 s and Bunt and BuntLooking give 0.1 s.
			// Every other type falls back to the batter's side: 0.1 s for a left-hander, 0.3 s for
			// a right-hander.
			switch(BattingType)
			{
			case BattingTypes.Power :
			case BattingTypes.Continue :
				return PowerBattingRunningDelay;
			case BattingTypes.Bunt :
			case BattingTypes.BuntLooking :
				return BuntRunningDelay;
			default:
				return IsLeftHander ? LeftHanderRunningDelay : RightHanderRunningDelay;
			}
		}
	}

	/// <summary>バットのアニメーションターゲット位置</summary>
	Vector3 BatPosition
	{
		// Only x and y reach the animator, so z always reads back as 0.
		get { return new Vector3(animator.GetFloat("batX"), animator.GetFloat("batY"), 0); }
		set
		{
			animator.SetFloat("batX", value.x);
			animator.SetFloat("batY", value.y);
		}
	}
	BattingTypes BattingType
	{
		get { return (BattingTypes)animator.GetInteger("battingType"); }
		set
		{
			// Keeps hitted in step with the type on every assignment, including the reset to None
			// in ClearBattingParameters.
			animator.SetBool("hitted", IsHitted(value));
			animator.SetInteger("battingType", (int)value);
		}
	}
	PaResults PaResult
	{
		get { return (PaResults)animator.GetInteger("paResult"); }
		set { animator.SetInteger("paResult", (int)value); }
	}

	bool IsHitted(BatterPlayer.BattingTypes battingType)
	{
		// None, Looking, Miss, BuntMiss, BuntLooking and HBP count as not hit; Normal, Power,
		// Bunt, BuntFoul and Continue count as hit.
		switch(battingType)
		{
		case BatterPlayer.BattingTypes.None:
		case BatterPlayer.BattingTypes.Looking:
		case BatterPlayer.BattingTypes.Miss:
		case BatterPlayer.BattingTypes.BuntMiss:
		case BatterPlayer.BattingTypes.BuntLooking:
		case BatterPlayer.BattingTypes.HBP:
			return false;
		default:
			return true;
		}
	}

	/// <summary>連続スイング中か</summary>
	public bool IsRepeatSwing
	{
		get { return animator.GetBool("repeatSwing"); }
		set { animator.SetBool("repeatSwing", value); }
	}

	/// <summary>スイング状態を元に戻す</summary>
	/// <param name="isRepeatSwing">連続スイング中か</param>
	public void ResetSwing(bool isRepeatSwing)
	{
		// The flag and the trigger go to the animator together; Batting later clears any
		// resetSwing still pending.
		IsRepeatSwing = isRepeatSwing;
		animator.SetTrigger("resetSwing");
	}

	protected override void ResetState(bool skipRoutine)
	{
		// ロケーションセット用
		customize.ShowCurrentBat(true);
		
		// A batter resets to ReadyBatting rather than the runner's ReadyRunning, and it skips the
		// runner's lead placement.
		State = States.ReadyBatting;
		
		// With skipRoutine the batterIdle trigger jumps straight to idle; otherwise a leftover
		// trigger is cleared so the normal routine plays.
		if(skipRoutine)
		{
			animator.SetTrigger("batterIdle");
		}
		else
		{
			animator.ResetTrigger("batterIdle");
		}
	}
	/// <summary>
	/// Left empty so Reset keeps the identity local rotation it has just set, instead of turning
	/// toward the origin as the base Player does.
	/// </summary>
	protected override void ResetRotation()
	{
	}

	//==============================================
	// Private
	//==============================================
	void ClearBattingParameters()
	{
		// Returns every per-pitch parameter to neutral; setting BattingType to None also clears
		// hitted.
		BatPosition = Vector3.zero;
		BattingType = BattingTypes.None;
		PaResult = PaResults.None;
		IsRepeatSwing = false;
	}
	IEnumerator DoTackback(float timeRemain)
	{
		// The takeback is capped at TakebackTime and must leave SwingTime for the swing. With
		// timeRemain 1.0, takebackTime is min(0.91, 0.8) = 0.8 and the wait is 1.0 - 0.8 - 0.09 =
		// 0.11. With timeRemain 0.5, takebackTime is 0.41 and there is no wait.
		float takebackTime = Mathf.Min(timeRemain - SwingTime, TakebackTime);
		float waitTime = timeRemain - takebackTime - SwingTime;
		if(0 < waitTime) yield return new WaitForSeconds(waitTime);
		
		// Parameters are cleared just as the takeback starts, so the previous pitch's type and bat
		// target don't carry into this swing.
		ClearBattingParameters();
		State = States.Hit;
		
		// Finishes SwingTime before timeRemain, which is when Batting writes the outcome.
		yield return new WaitForSeconds(takebackTime);
	}

	IEnumerator Batting(float timeRemain,
		BattingTypes battingType,
		States state,
		PaResults paResult = PaResults.None,
		Vector3 batPosition = default(Vector3),
		bool isRepeatSwing = false)
	{
		// Bunt outcomes hold the ReadyBunt stance until BuntTime before arrival, for example 0.7 s
		// into a timeRemain of 1.0. Every other outcome runs the takeback.
		switch(battingType)
		{
		case BattingTypes.Bunt:
		case BattingTypes.BuntMiss:
		case BattingTypes.BuntFoul:
		case BattingTypes.BuntLooking:
			ClearBattingParameters();
			State = States.ReadyBunt;
			yield return new WaitForSeconds(timeRemain - BuntTime);
			break;
		default:
			yield return StartCoroutine(DoTackback(timeRemain));
			break;
		}
		// A Normal result is stored only while BattingType is still None, so it never replaces a
		// type written by another call during the wait. Any other type always overwrites.
		if(battingType != BattingTypes.Normal || BattingType == BattingTypes.None)
		{
			BattingType = battingType;
		}
		// Clears a pending resetSwing so it cannot cancel the swing being set up here.
		animator.ResetTrigger("resetSwing");
		IsRepeatSwing = isRepeatSwing;
		BatPosition = batPosition;
		// All outcome parameters are written in the same frame once the timing wait ends.
		State = state;
		this.PaResult = paResult;
	}

    /// <summary>バットを非表示にする</summary>
    public void HideBat()
	{
		customize.ShowCurrentBat(false);
	}
	/// <summary>バットを表示させる</summary>
	public void ShowBat()
	{
		customize.ShowCurrentBat(true);
	}
	/// <summary>テイクバック</summary>
	/// <param name="timeRemain">結果アニメーションまでの残時間</param>
	/// <returns>コルーチン</returns>
	public Coroutine Takeback(float timeRemain)
	{
		return StartCoroutine(DoTackback(timeRemain));
	}
	/// <summary>見逃しアウト</summary>
	/// <param name="timeRemain">結果アニメーションまでの残時間（=SwingTime）</param>
	/// <param name="strikeOut">三振アウト＝ダッグアウトへ帰還する</param>
	/// <param name="baseOnBalls">歩かされる</param>
	/// <returns>コルーチン</returns>
	public Coroutine Looking(float timeRemain, bool strikeOut, bool baseOnBalls)
	{
		// strikeOut takes precedence over baseOnBalls. A strikeout ends the at-bat, a walk turns
		// the batter into a runner, and otherwise the batter stays ready for the next pitch.
		return StartCoroutine(Batting(
			timeRemain,
			BattingTypes.Looking,
			strikeOut ? States.End : (baseOnBalls ? States.Running : States.ReadyBatting),
			strikeOut ? PaResults.StrikeOut :(baseOnBalls ? PaResults.BaseOnBalls : PaResults.None)));
	}
	public void IBB()
	{
		// Applied at once, with no coroutine or takeback. BattingType is left unchanged, so
		// RunningDelay follows whatever type is already stored.
		BatPosition = Vector3.zero;
		PaResult = PaResults.IBB;
		State = States.Running;
	}
	/// <summary>デッドボール</summary>
	/// <param name="timeRemain">結果アニメーションまでの残時間（=SwingTime）</param>
	/// <returns>コルーチン</returns>
	public Coroutine HitByPitch(float timeRemain)
	{
		// HBP counts as not hit, but still moves the batter to Running.
		return StartCoroutine(Batting(timeRemain, BattingTypes.HBP, States.Running, PaResults.None));
	}
	/// <summary>空振り</summary>
	/// <param name="hitAfter">振り始めてからボールが到達するまでの時刻</param>
	/// <param name="batPosition">空振りインパクト位置（バットターゲット位置）</param>
	/// <param name="strikeOut">空振り三振の判定をするか</param>
	/// <returns>コルーチン</returns>
	public Coroutine SwingMiss(float hitAfter, Vector3 batPosition, bool strikeOut)
	{
		// A missed swing ends the at-bat when strikeOut is set; otherwise the batter returns to
		// ReadyBatting with the miss's bat target.
		return StartCoroutine(Batting(
			hitAfter, BattingTypes.Miss,
			strikeOut ? States.End : States.ReadyBatting,
			strikeOut ? PaResults.StrikeOut : PaResults.None,
			batPosition));
	}
	/// <summary>ファウル</summary>
	/// <param name="hitAfter">バットインパクトからボールが到達するまでの時刻</param>
	/// <param name="batPosition">ファウルとの交差点（バットターゲット位置）</param>
	/// <returns>コルーチン</returns>
	public Coroutine SwingFoul(float hitAfter, Vector3 batPosition)
	{
		// A foul is stored as Continue, which counts as hit and uses the power-hit running delay,
		// while the state goes back to ReadyBatting.
		return StartCoroutine(Batting(
			hitAfter, BattingTypes.Continue, States.ReadyBatting , PaResults.None, batPosition));
	}
	/// <summary>ホームラン・ヒット打ちスイング</summary>
	/// <param name="hitAfter">バットインパクトからボールが到達するまでの時刻</param>
	/// <param name="batPosition">ヒット時インパクト位置</param>
	/// <param name="isPowerBatting">パワーヒットか？（遅延スイング用）</param>
	/// <returns>コルーチン</returns>
	public Coroutine Swing(float hitAfter, Vector3 batPosition, bool isPowerBatting = false, bool isRepeatSwing = false)
	{
		// A non-power hit uses Normal, so its running delay follows the batter's side.
		return StartCoroutine(Batting(
			hitAfter, isPowerBatting ? BattingTypes.Power : BattingTypes.Normal, States.Running, PaResults.None, batPosition, isRepeatSwing));
	}
	/// <summary>バットを構える（バントでの見送り中）</summary>
	public void ReadyBunt()
	{
		// Same stance as the bunt branch of Batting, but applied immediately with no timing.
		ClearBattingParameters();
		State = States.ReadyBunt;
	}
	/// <summary>バント</summary>
	/// <param name="hitAfter">バットインパクトからボールが到達するまでの時刻</param>
	/// <param name="batPosition">ヒット時インパクト位置</param>
	/// <returns>コルーチン</returns>
	public Coroutine Bunt(float hitAfter, Vector3 batPosition)
	{
		// Bunt counts as hit and gives a 0.1 s running delay.
		return StartCoroutine(Batting(hitAfter, BattingTypes.Bunt, States.Running, PaResults.None, batPosition));
	}
	/// <summary>ファウルボール</summary>
	/// <param name="hitAfter">バットインパクトからボールが到達するまでの時刻</param>
	/// <param name="batPosition">ファウルとの交差点</param>
	/// <returns>コルーチン</returns>
	public Coroutine BuntFoul(float hitAfter, Vector3 batPosition)
	{
		// A bunted foul keeps the bunt stance for the next pitch.
		return StartCoroutine(Batting(
			hitAfter, BattingTypes.BuntFoul, States.ReadyBunt, PaResults.None, batPosition));
	}
	/// <summary>バントの空振り</summary>
	/// <param name="hitAfter">振り始めてからボールが到達するまでの時刻</param>
	/// <returns>コルーチン</returns>
	public Coroutine BuntMiss(float hitAfter)
	{
		// Returns to ReadyBatting rather than ReadyBunt, with no result and a zero bat target.
		return StartCoroutine(Batting(hitAfter, BattingTypes.BuntMiss, States.ReadyBatting));
	}
	/// <summary>バント中の見逃し</summary>
	/// <param name="timeRemain">結果アニメーションまでの残時間</param>
	/// <param name="strikeOut">三振</param>
	/// <param name="baseOnBalls">四球</param>
	/// <returns>コルーチン</returns>
	public Coroutine BuntLooking(float timeRemain, bool strikeOut, bool baseOnBalls)
	{
		// Same outcome rules as Looking, but stored as BuntLooking, which counts as not hit and
		// keeps the 0.1 s bunt running delay.
		return StartCoroutine(Batting(
			timeRemain,
			BattingTypes.BuntLooking,
			strikeOut ? States.End : (baseOnBalls ? States.Running : States.ReadyBatting),
			strikeOut ? PaResults.StrikeOut:(baseOnBalls ? PaResults.BaseOnBalls : PaResults.None)));
	}
	/// <summary>バッターランナー終了</summary>
	public void End()
	{
		// Fires the reset trigger and leaves the batter in End.
		animator.SetTrigger("reset");
		State = States.End;
	}

	/// <summary>歩いて進むラン</summary>
	public void BeginWalking()
	{
		State = States.Walking;
	}
	/// <summary>スキル使用の走るモーション</summary>
	public void UseHitSkill()
	{
		// Only fires the trigger; the state is left unchanged.
		animator.SetTrigger("hitSkill");
	}
}
}
