/*
 * Moves one base runner along the diamond using a fractional CurrentBase, where 1.25 is a quarter
 * of the way from first toward second. Update eases it toward TargetBase at one base per running
 * time, paused while the player swings; AdvanceAtHit sets leads at contact, RunTo sets the final
 * destination and out status, and RetouchAfter sends a tagging runner back.
 */
using System.Collections;
using BRIDEREN;
using UnityEngine;

public class Runner2D : IngameObject2D
{
	[SerializeField]
	HitHand hitHand;
	[SerializeField]
	float oneBaseRunningTime = 3.5f;
	float batterOutDelay = 1f;
	AdvanceBase advanceBase;
	float currentBase;
	float runningTimeAdd;
	int waitState;

	public Player2D Player { get; private set; }

	public Runner? Runner { get; private set; }

	public bool IsOut { get; private set; }

	public float TargetBase { get; private set; }

	public float CurrentBase
	{
		get
		{
			return currentBase;
		}
		set
		{
			currentBase = value;
			// Below 0 the position is left alone; 4 or more means home, where the runner is
			// hidden. Otherwise it lerps from the runner spot of the whole part toward the next
			// base.
			var indexed = Mathf.FloorToInt(value);
			if (indexed < 0)
			{
			}
			else if (indexed >= 4)
			{
				Position = Ingame.GetBasePosition(BRIDEREN.Base.H);
				IsVisible = false;
			}
			else
			{
				var fromTo = value - indexed;
				var from = Ingame.GetRunnerPosition((Runner)indexed);
				if (indexed == 0 && hitHand == HitHand.LEFT)
				{
					from.x *= -1;
				}
				if (fromTo == 0f)
				{
					Position = from;
				}
				else
				{
					var to = Ingame.GetBasePosition((Base)(indexed + 1));
					Position = Vector3.Lerp(from, to, fromTo);
				}
			}
		}
	}

	public HitHand HitHand
	{
		get
		{
			return hitHand;
		}
		set
		{
			SetHitHand(value);
		}
	}

	void Update()
	{
		if (CurrentBase != TargetBase && !Player.IsSwinging)
		{
			if (CurrentBase == 0f)
			{
				Player.IsPlayerNameVisible = false;
			}
			var deltaTime = Time.deltaTime * Ingame.TimeScale;
			var t = TargetBase - CurrentBase;
			var runningTime = (oneBaseRunningTime + runningTimeAdd) - (waitState == 2 ? 0.5f : 0f);
			// The step is capped at the remaining distance so it never overshoots. With 3.5 s per
			// base and waitState 2 the base takes 3.0 s.
			CurrentBase += Mathf.Min(Mathf.Abs(t), deltaTime / runningTime) * Mathf.Sign(t);
			if (IsOut && Mathf.Approximately(CurrentBase, TargetBase))
			{
				IsVisible = false;
			}
		}
	}

	public void SetHitHand(BRIDEREN.HitHand hitHand)
	{
		this.hitHand = hitHand;
		Reset();
		Player.SetHitHand(hitHand);
	}

	protected override void OnInitialize()
	{
		try
		{
			Runner = (Runner)System.Enum.Parse(typeof(Runner), name);
		}
		catch
		{
			Runner = null;
		}
		Player = Ingame.InstantiatePlayer(transform);
	}

	protected override void OnChangePosition(Vector3 pos)
	{
		transform.position = Ingame.Ground.To2DPosition(pos);
		Player.Depth = Ingame.Ground.GetWidgetDepth(pos, 0);
	}

	public override void Reset()
	{
		Player.Reset();
		// A name that did not parse as a Runner gives -1, which the CurrentBase setter ignores.
		CurrentBase = (int)(Runner ?? (Runner)(-1));
		TargetBase = CurrentBase;
		IsOut = false;
		IsVisible = false;
		advanceBase = AdvanceBase.N;
		waitState = 0;
		runningTimeAdd = 0f;
	}

	public void AdvanceAtHit(float flightTime, int outs = 0, bool isAirBall = false, bool isTagup = false)
	{
		if (Runner != null)
		{
			if (Runner == BRIDEREN.Runner.BR)
			{
				TargetBase = 1f;
				runningTimeAdd = batterOutDelay;
			}
			else
			{
				var calcTime = flightTime / oneBaseRunningTime;
				var diff = 0f;
				// Long flights with fewer than two outs give only a lead: flightTime 3.5 gives
				// calcTime 1 and diff 0.4, or 0.16 for the runner on third.
				if (calcTime >= 0.8f && outs < 2)
				{
					diff = Mathf.Clamp01(calcTime * 0.8f) * (Runner == BRIDEREN.Runner.B3 ? 0.2f : 0.5f); 
					waitState = 1;
				}
				else
				{
					diff = 1f;
				}

				if (outs < 2)
				{
					if (isAirBall)
					{
						diff -= 0.1f;
					}
					if (isTagup)
					{
						diff = Mathf.Min(calcTime * 0.4f, Mathf.Clamp01(diff));
						if (gameObject.activeSelf)
						{
							var oneBaseTime = diff * oneBaseRunningTime;
							// Return delay is 90% of the flight minus the time to cover the lead:
							// flightTime 3.5 and diff 0.3 give 3.15 − 1.05 = 2.1 s.
							var t = flightTime * 0.9f - oneBaseTime;
							StartCoroutine("RetouchAfter", t);
						}
					}
				}
				TargetBase += Mathf.Clamp01(diff);
			}
		}
	}

	IEnumerator RetouchAfter(float delay)
	{
		yield return new WaitForSeconds(delay / Ingame.TimeScale);
		TargetBase = (int)(Runner ?? (Runner)(-1));
	}

	public void Stop()
	{
		if (advanceBase == BRIDEREN.AdvanceBase.ET)
		{
			IsVisible = false;
		}
	}

	public void RunTo(Base to, BRIDEREN.AdvanceBase advanceBase, bool commonGO)
	{
		if (Runner != null)
		{
			if (advanceBase == BRIDEREN.AdvanceBase.ET)
			{
				TargetBase = 4;
			}
			else
			{
				TargetBase = (int)to;
			}
			this.advanceBase = advanceBase;
			IsOut = AdvanceBaseUtils.IsOut(advanceBase);
			// An out runner is hidden at once when it has no distance to cover, commonGO is set or
			// it is an air out; the rest hide on arrival in Update.
			if (IsOut && (TargetBase == CurrentBase || commonGO || advanceBase == BRIDEREN.AdvanceBase.AO))
			{
				IsVisible = false;
			}
			runningTimeAdd = (IsOut && to == BRIDEREN.Base.B1) ? batterOutDelay : 0f;
			// A runner that only took a lead runs its next leg 0.5 s faster per base.
			if (waitState == 1)
			{
				waitState = 2;
			}
			StopCoroutine("RetouchAfter");
		}
	}
}
