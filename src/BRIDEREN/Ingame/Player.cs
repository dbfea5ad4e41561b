/*
 * Creates the per-role player components and supplies their shared base. PlayerRoleAttribute reads
 * the attribute on each PlayerRole member to find its character type, and Create uses that type to
 * pick the subclass and wire in the Animator and Customize components. Player keeps handedness,
 * velocity and acceleration in animator parameters. Reset restores the transform, stops coroutines
 * and movement, then lets each subclass reset rotation and state through virtual hooks.
 */
using UnityEngine;
using System;

namespace BRIDEREN.Ingame
{
/// <summary>プレーヤーロール属性</summary>
public class PlayerRoleAttribute : Attribute
{
	/// <summary>表示名</summary>
	public string				name;
	/// <summary>キャラクタータイプ</summary>
	public CustomizeCharacterType	type;

	/// <summary>ロールの属性</summary>
	/// <param name="role">ロール</param>
	/// <returns>プレーヤーロール属性</returns>
	public static PlayerRoleAttribute GetAttribute(PlayerRole role)
	{
		// Looks up the enum field by its name and returns its PlayerRoleAttribute, or null if the
		// member has none.
		return Attribute.GetCustomAttribute(typeof(PlayerRole).GetField(role.ToString()), typeof(PlayerRoleAttribute)) as PlayerRoleAttribute;
	}
	/// <summary>ロールが回の攻撃側か</summary>
	/// <param name="role">ロール</param>
	/// <returns>回の攻撃側であるか</returns>
	public static bool IsOffensePlayer(PlayerRole role)
	{
		// Only batters and runners count as offense.
		switch(GetAttribute(role).type)
		{
		case CustomizeCharacterType.BATTER:
		case CustomizeCharacterType.RUNNER:
			return true;
		default:
			return false;
		}
	}
	/// <summary>指定したキャラクタータイプのロールを検索</summary>
	/// <param name="types">キャラクタータイプ</param>
	/// <returns>ロールリスト</returns>
	public static System.Collections.Generic.List<PlayerRole> GetRoles(params CustomizeCharacterType[] types)
	{
		System.Collections.Generic.List<PlayerRole> roles = new System.Collections.Generic.List<PlayerRole>();
		foreach(PlayerRole role in Enum.GetValues(typeof(PlayerRole)))
		{
			// Keeps, in enum declaration order, each role whose character type appears anywhere in
			// types; an empty types array gives an empty list.
			if(Array.IndexOf(types, GetAttribute(role).type) >= 0)
			{
				roles.Add(role);
			}
		}
		return roles;
	}
}

/// <summary>試合内で動かしてる選手を管理</summary>
public class Player : MonoBehaviour
{
	/// <summary>
	/// Set by Create; every animator-backed property relies on it.
	/// </summary>
	protected Animator		animator;
	protected Customize		customize;
	protected float			lastSpeed;

	/// <summary>キャラクタロール</summary>
	public PlayerRole Role { get; private set; }
	
	//==================================
	/// <summary>利き手を左にする</summary>
	public bool IsLeftHander
	{
		get { return animator.GetBool("leftHander"); }
		set
		{
			// The animator flag is set first, the customize setting is rebuilt only when its hand
			// differs, and OnChangeHand runs in either case.
			animator.SetBool("leftHander", value);
			HandType ht = value ? HandType.LEFT : HandType.RIGHT;
			var setting = customize.CurrentSetting;
			if(setting.handType != ht)
			{
				setting.handType = ht;
				SetCustomize(setting);
			}
			OnChangeHand(value);
		}
	}

	/// <summary>現在の速度</summary>
	public Vector3 Velocity
	{
		get { return new Vector3(animator.GetFloat("vx"), 0, animator.GetFloat("vz")); }
		set
		{
			// lastSpeed takes the full magnitude of value, but only x and z are stored, so the
			// getter returns y as 0.
			lastSpeed = value.magnitude;
			animator.SetFloat("vx", value.x);
			animator.SetFloat("vz", value.z);
			animator.SetFloat("speed", lastSpeed);
		}
	}

	/// <summary>現在の加速度（ランナーのみ）</summary>
	public float Acceleration
	{
		get { return animator.GetFloat("acceleration"); }
		set { animator.SetFloat("acceleration", value); }
	}

	public Transform RightPitchHand { get { return GetComponent<Avatar>().RightPitchHand; } }
	public Transform LeftPitchHand { get { return GetComponent<Avatar>().LeftPitchHand; } }
	public Transform RightCatchHand { get { return GetComponent<Avatar>().RightCatchHand; } }
	public Transform LeftCatchHand { get { return GetComponent<Avatar>().LeftCatchHand; } }

	/// <summary>デフォルトの位置</summary>
	public virtual Vector3 InitialPosition
	{
		get { return transform.parent.position; }
	}


	//==================================
	public void ResetMovement()
	{
		// Parameters are written only once the animator has initialized.
		if(animator.isInitialized)
		{
			Velocity = Vector3.zero;
			Acceleration = 0;
		}
	}

	void ResetTransform()
	{
	}
	
	/// <summary>初期化</summary>
	public void Reset()
	{
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		transform.localScale = Vector3.one;

		// Stopping coroutines cancels any timed swing or catch still waiting, before rotation and
		// state are reset.
		StopAllCoroutines();
		ResetMovement();
		ResetRotation();
		// Passing false plays the normal routine rather than jumping to idle.
		ResetState(false);
		var mover = GetComponent<PlayerMover>();
		// PlayerMover is optional; it is stopped only when present.
		if(null != mover) mover.Stop();
	}
	public virtual void SkipRoutine()
	{
		// Only the local position is reset; rotation, movement and coroutines are kept.
		transform.localPosition = Vector3.zero;
		ResetState(true);
	}

	/// <summary>向きの初期化</summary>
	protected virtual void ResetRotation()
	{
		// Base players face the world origin at their own height.
		transform.LookAt(new Vector3(0f, transform.position.y, 0f));
	}
	/// <summary>状態の初期化</summary>
	protected virtual void ResetState(bool skipRoutine)
	{
	}
	/// <summary>利き手の向き切替イベント</summary>
	protected virtual void OnChangeHand(bool isLeftHander)
	{
	}
	public void SetCustomize(Customize.Setting info)
	{
		customize.SetCustomize(info);
		
		// 「リアルタイムで反転する」というのと「設定で変更」だけでは、
		// 一致していない事がある。この為、変わっていたら強制的に変更する
		animator.SetBool("leftHander", info.handType == HandType.LEFT);
		OnChangeHand(info.handType == HandType.LEFT);
	}

	//===============================
	// Static
	//===============================
	public static Player Create(GameObject go, PlayerRole role)
	{
		Player ret = null;
		// Each character type maps to one subclass; the animator and customize references are set
		// on the new component right after it is added.
		switch(PlayerRoleAttribute.GetAttribute(role).type)
		{
		case CustomizeCharacterType.BATTER :	ret = go.AddComponent<BatterPlayer>();	break;
		case CustomizeCharacterType.PITCHER :	ret = go.AddComponent<PitcherPlayer>();	break;
		case CustomizeCharacterType.CATCHER :	ret = go.AddComponent<CatcherPlayer>();	break;
		case CustomizeCharacterType.FIELDER :	ret = go.AddComponent<FielderPlayer>();	break;
		case CustomizeCharacterType.RUNNER :	ret = go.AddComponent<RunnerPlayer>();	break;
		case CustomizeCharacterType.MANAGER :	ret = go.AddComponent<FieldManager>();	break;
		}
		ret.Role = role;
		ret.animator = go.GetComponent<Animator>();
		ret.customize = go.GetComponent<Customize>();

		switch(role)
		{
		case PlayerRole.BT:
		case PlayerRole.C :
		case PlayerRole.P :
			// 画面外でも常にアニメーションさせる
			ret.animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
			break;
		}

		return ret;
	}
}
}
