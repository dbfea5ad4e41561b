/*
 * Base animation driver for fielders, with pitcher, catcher and manager variants. The state, catch
 * type, throwing style, glove target and flags all live as animator parameters, which public calls
 * such as ReadyCatch, Catch, Throw and TagBase set before firing triggers. Catch targets pass
 * through SetCatchDist, which mirrors them for left-handers and removes any spine glove offset.
 * OnAnimatorIK turns the head toward the ball set by CatchBallLookAt, limited in angle and turn
 * speed, and fades the look out once the target is cleared. ReadyCatch and CatchBallLookAt both
 * change the shared lookWeight.
 */
using UnityEngine;

namespace BRIDEREN.Ingame
{
/// <summary>守備アニメーション</summary>
public class FielderPlayer : Player
{
	/// <summary>守備状態</summary>
	protected enum States
	{
		/// <summary>
		/// Sent as integers by declaration order under the same state parameter that the runner
		/// States use.
		/// </summary>
		Fielder,			// デフォ状態から→走る、投げる、関節ほぐし（話す以外のコール用）
		Pitcher,			// 投手投球待機
		Catcher,			// 捕手配球
		EndPitch,			// 投球アニメーション終了
		Fielding,			// 捕球または送球中（グローブ上げて待っている状態）
		CatcherTalking,		// 捕手の話しかけ動作
		PitcherTalking,		// 野手の話しかけ動作
		ManagerTalking,		// 監督の話しかけ動作
		LookingBatter,      // 首の可動範囲狭くして打席見るだけ
	}
	/// <summary>捕球種類</summary>
	public enum CatchTypes
	{
		/// <summary>通常ゴロ捕球モーション</summary>
		Normal,
		/// <summary>右打球後逆シングル捕球</summary>
		Backhand,
		/// <summary>左打球後逆シングル捕球</summary>
		Forhand,
		/// <summary>ベース面捕球（捕手・１塁）</summary>
		FirstBase,
		/// <summary>捕手捕球</summary>
		Catcher,
		/// <summary>ティーバッティングでの捕球</summary>
		TryCatch,
	}
	/// <summary>送球モーション</summary>
	public enum ThrowingStyles
	{
		/// <summary>基本の構えから送球</summary>
		Normal,
		/// <summary>通常より強く</summary>
		Hard,
		/// <summary>捨て送球</summary>
		Side,
		/// <summary>ワンバウンド送球</summary>
		SideToss,
		/// <summary>下から優しく投げる送球</summary>
		UnderToss,
		/// <summary>地面を向いた状態から送球</summary>
		FrontToss,
		/// <summary>捕手に送球</summary>
		Catcher,
	}

	/// <summary>守備状態</summary>
	protected States State
	{
		get { return (States)animator.GetInteger("state"); }
		set { animator.SetInteger("state", (int)value); }
	}
	/// <summary>捕球状態</summary>
	protected CatchTypes CatchType
	{
		get { return (CatchTypes)animator.GetInteger("catchType"); }
		set { animator.SetInteger("catchType", (int)value); }
	}
	/// <summary>送球状態</summary>
	protected ThrowingStyles ThrowingStyle
	{
		get { return (ThrowingStyles)animator.GetInteger("throwingStyle"); }
		set { animator.SetInteger("throwingStyle", (int)value); }
	}

	/// <summary>ポップフライ捕球中</summary>
	public bool IsFieldingPopfly
	{
		get { return animator.GetBool("fieldingPopfly"); }
		set { animator.SetBool("fieldingPopfly", value); }
	}

	/// <summary>捕球待機中</summary>
	protected bool IsReadyCatch
	{
		get { return animator.GetBool("readyCatch"); }
		set { animator.SetBool("readyCatch", value); }
	}
	
	/// <summary>来ると予想した捕球箇所を指定して準備待機</summary>
	protected Vector3 GlovePosition
	{
		get { return new Vector3(animator.GetFloat("gloveX"), animator.GetFloat("gloveY"), 0); }
		set
		{
			animator.SetFloat("gloveX", value.x);
			animator.SetFloat("gloveY", value.y);
		}
	}

	public virtual Transform GloveSocket
	{
		get
		{
			// Left-handers catch with the right hand and right-handers with the left.
			return IsLeftHander ? RightCatchHand : LeftCatchHand;
		}
	}
	/// <summary>投球側の手</summary>
	public Transform ThrowHandSocket
	{
		get
		{
			return IsLeftHander ? LeftPitchHand : RightPitchHand;
		}
	}

	public override Vector3 InitialPosition
	{
		// Fielders start where they currently stand, unlike the base Player, which uses the parent
		// position.
		get { return transform.position; }
	}

	// 守備人いのアニメーションを初期化
	protected override void ResetState(bool skipRoutine)
	{
		State = States.Fielder;

		if(skipRoutine)
		{
			animator.SetTrigger("fielderIdle");
		}
		else
		{
			animator.ResetTrigger("fielderIdle");
		}
	}

	// 利き手変更時に左右方向変換
	protected override void OnChangeHand(bool isLeftHander)
	{
		// Exactly one catch layer carries full weight: the right-hander layer for right-handers,
		// the left-hander layer for left-handers.
		animator.SetLayerWeight(animator.GetLayerIndex("RightHander Catch Layer"), isLeftHander ? 0 : 1);
		animator.SetLayerWeight(animator.GetLayerIndex("LeftHander Catch Layer"), isLeftHander ? 1 : 0);
	}

	//================================
	// Public
	//================================
	/// <summary>守備位置を指定方向へ進める</summary>
	/// <param name="advanceTo">カバーリングへの移動方向</param>
	/// <param name="distance">進める距離</param>
	public void SetAdvance(Vector3 advanceTo, float distance)
	{
		// The new position is measured from the parent, not from the current position, so repeated
		// calls replace the advance instead of adding to it.
		var direction = (advanceTo - MathUtils.XZ(transform.parent.position)).normalized;
		
		transform.position = transform.parent.position + direction * distance;
	}
	/// <summary>捕球状態に移行</summary>
	public void BeginFielding()
	{
		// Entering Fielding also drops any popfly or ready-to-catch flag left from an earlier
		// play.
		State = States.Fielding;
		IsFieldingPopfly = false;
		IsReadyCatch = false;
	}
	/// <summary>捕球させる</summary>
	public void Catch()
	{
		animator.SetTrigger("catch");
		// Firing catch ends the waiting pose, so the ready flag is cleared with it.
		IsReadyCatch = false;
	}
	/// <summary>捕球させる</summary>
	/// <param name="glovePos">捕球位置</param>
	/// <param name="catchType">捕球タイプ</param>
	public void Catch(Vector3 glovePos, CatchTypes catchType)
	{
		SetCatchDist(glovePos);
		CatchType = catchType;
		Catch();
	}
	/// <summary>捕球待機させる</summary>
	/// <param name="glovePos">捕球位置</param>
	/// <param name="catchType">捕球タイプ</param>
	public void ReadyCatch(Vector3 glovePos, CatchTypes catchType)
	{
		// When the expected catch point is below eye height, the head look is cut off at once
		// instead of fading.
		if(glovePos.y < eyePosition.y)
			lookWeight = 0f;

		SetCatchDist(glovePos);
		CatchType = catchType;
		IsReadyCatch = true;
		// Clears an earlier catch trigger so the player waits in the ready pose instead of
		// catching immediately.
		animator.ResetTrigger("catch");
	}

	/// <summary>守備者位置からの捕球点座標をセット</summary>
	void SetCatchDist(Vector3 glovePos)
	{
		// Does nothing when no animator is assigned.
		if(null != animator)
		{
			float GloveOffsetY = 0.0f;
			var psp = GetComponent<PlayerSpineTransform>();
			if(psp != null && psp.enabled)
			{
				GloveOffsetY = psp.GloveOffset.y;
			}
			// Example: glovePos (0.5, 1.2, 0) for a left-hander with a spine glove offset y of 0.2
			// gives (-0.5, 1.0, 0). Without an enabled PlayerSpineTransform the offset is 0.
			GlovePosition = new Vector3(IsLeftHander ? -glovePos.x : glovePos.x, glovePos.y - GloveOffsetY, 0);
		}
	}
	/// <summary>送球</summary>
	/// <param name="throwType">投げ方</param>
	public void Throw(ThrowingStyles throwType)
	{
		ThrowingStyle = throwType;
		// A throw to the catcher also puts the player in Fielding, so it waits with the glove up
		// afterwards.
		if(throwType == ThrowingStyles.Catcher)
		{
			State = States.Fielding;
		}
		animator.SetTrigger("throw");
		// Clears a pending catch so it doesn't fire after the throw.
		animator.ResetTrigger("catch");
	}

	/// <summary>ベース踏む状態に移行</summary>
	public virtual void TagBase()
	{
		animator.SetTrigger("tagBase");
		animator.ResetTrigger("catch");
	}
	/// <summary>握り変えしキャンセル送球</summary>
	public void FakeThrow()
	{
		animator.SetTrigger("fakeThrow");
	}
	/// <summary>ベース踏んだ後に送球</summary>
	public void FinalThrow()
	{
		animator.SetTrigger("finalThrow");
	}
	/// <summary>左打者時、ボールをとり右打席に移行</summary>
	public void TakeBall()
	{
		animator.SetTrigger("takeBall");
	}

	/// <summary>話しかけ動作</summary>
	public virtual void Talk()
	{
		State = States.PitcherTalking;
	}

    /// <summary> ボールを見る構え(投球を待たないため、相手の打席や守備位置、送球準備時に使う) </summary>
    public void LookBatter()
    {
        State = States.LookingBatter;
    }

    //============================================
    // 目線
    //============================================
	float lookWeight = 0;

	// 視線のターゲット
    Transform lookTarget;
	const float lookAtRotateSpeed = 180f;	// 首は180度/秒の方向変換
	const float lookAtBodyWeight = 0.5f;	// 首より胴体の方が動きが鈍い（上半身の向き制限の為）
	/// <summary>
	/// Current head direction in local space from the eye, turned a little on each IK pass.
	/// </summary>
	Vector3 lastLookDirection = Vector3.forward;
	readonly Vector3 eyePosition = new Vector3(0, 1.6f, 0);
	/// <summary>
	/// Neutral look, slightly down and ahead; while the head points exactly here the look weight is
	/// applied as zero.
	/// </summary>
	readonly Vector3 initialLook = new Vector3(0, -0.1f, 1);
	
	/// <summary>捕球予定のボールを見る</summary>
	public void CatchBallLookAt(bool lookAt)
	{
		if(lookAt)
		{
			// Starts from full weight and the neutral direction, so each new ball is followed from
			// the same pose.
			lookTarget = Ball.Current.transform;
			lookWeight = 1f;
            lastLookDirection = initialLook;
		}
		else
		{
			// Only the target is dropped; OnAnimatorIK then fades the weight out.
			lookTarget = null;
		}
	}

	/// <summary>視線のIK更新</summary>
	void OnAnimatorIK()
	{
		// Runs on each IK pass; with no target and zero weight it sets nothing.
		if(animator)
		{
			if(null != lookTarget)
			{
				Vector3 lookPos = lookTarget.position;
				// The ball's position is taken in the player's local space, measured from the eye
				// point.
				Vector3 relativePos = transform.InverseTransformPoint(lookPos) - eyePosition;
				// A ball whose world height is under eyePosition.y, or more than 90 degrees off
				// forward, or within 10 degrees of it, leaves the neutral look. Otherwise the head
				// turns from neutral toward the ball by the angle minus 10, capped at 20 degrees:
				// 25 degrees gives 15 and 40 gives 20.
				float angle = Vector3.Angle(relativePos, Vector3.forward);

				// 高すぎたり低すぎたり斜め後ろから来るやつは見逃す
				if(lookPos.y < eyePosition.y || angle > 90f || angle < 10f)
                    relativePos = initialLook;
				else
					relativePos = Vector3.RotateTowards( initialLook, relativePos, Mathf.Clamp(angle-10f, 0f, 20f) * Mathf.Deg2Rad, 0f);

				// ゆっくりボールの方へ振り向く
				lastLookDirection = Vector3.RotateTowards(lastLookDirection, relativePos, lookAtRotateSpeed * Mathf.Deg2Rad * Time.deltaTime, 0);
				// The head turns at most 180 degrees per second toward that target, about 3
				// degrees per frame at 60 fps, and the look point is placed from the eye along the
				// current direction.
				animator.SetLookAtPosition(transform.TransformPoint(lastLookDirection) + eyePosition);

				// Weight is zero while the head points exactly at initialLook; the body follows at
				// half strength.
				animator.SetLookAtWeight(
					((lastLookDirection == initialLook) ? 0 : 1) * lookWeight,
					lookAtBodyWeight);
			}
			else if(0 < lookWeight)
			{
                // Once the head is back at neutral the weight drops to 0 at once; otherwise it
                // falls by 4 per second, about 0.25 s from full weight.
                if ( lastLookDirection == initialLook ) {
					lookWeight = 0;
				}
				else {
					// 徐々に視線を戻す
					lookWeight = Mathf.Clamp01(lookWeight - Time.deltaTime * 4);
				}
				animator.SetLookAtPosition(transform.TransformPoint(lastLookDirection) + eyePosition);
				animator.SetLookAtWeight(lookWeight, lookAtBodyWeight);
			}
		}
	}
}
}
