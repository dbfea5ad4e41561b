/*
 * Drives a tappable lobby character built on a Spine skeleton. Play resets state and starts
 * InitializeSpineIdle, which waits for the skeleton's state, loops Idle on track 0 and starts
 * random blinks on track 1. A tap is ignored while an action runs; otherwise it plays Touch0 or
 * Talk once, shows one of 13 localized comments and replays the talk box alpha tween after a 3
 * second delay, then returns to idle.
 */
using System.Collections;
using System.Collections.Generic;
using Spine;
using Spine.Unity;
using UnityEngine;

public class LobbyNavCharacterObject : MonoBehaviour
{
	private SkeletonAnimation characterSpine;
	private UILabel talkBoxLabel;
	private TweenAlpha talkBoxFadeTween;

	private List<string> touchAnimationList = new List<string>{"Touch0", "Talk"};

	private bool initialized;
	private bool doingAction;

	private readonly int commentCount = 13;
	
	private void InitializeObject()
	{
		if(initialized) return;
		
		characterSpine = transform.Find("CharacterSpine").GetComponent<SkeletonAnimation>();
		EventDelegate.Add(transform.Find("CharacterSpine").GetComponent<UIEventTrigger>().onClick, () => OnClick_Character());

		talkBoxLabel = transform.Find("TalkBox/CommentLabel").GetComponent<UILabel>();
		talkBoxFadeTween = transform.Find("TalkBox").GetComponent<TweenAlpha>();
		// Starting at the tween's end value leaves the talk box in its finished state until a tap
		// replays it.
		talkBoxFadeTween.value = talkBoxFadeTween.to;

		// Gives the skeleton a collider so clicks can hit it.
		characterSpine.gameObject.AddComponent<MeshCollider>();

		initialized = true;
	}
	
	public void Play()
	{
		InitializeObject();
		
		// Stopping running coroutines keeps repeated Play calls from stacking blink loops.
		StopAllCoroutines();
		doingAction = false;
		talkBoxFadeTween.value = talkBoxFadeTween.to;
		
		StartCoroutine("InitializeSpineIdle");
	}

	private IEnumerator InitializeSpineIdle()
	{
		// The state can be null until the skeleton has set up, so this waits one frame at a time.
		while(characterSpine.state == null)
		{
			yield return null;
		}

		characterSpine.state.SetAnimation(0, "Idle", true);
		StartCoroutine("PlayIdleBlinkAnimation");
	}

	private IEnumerator PlayIdleBlinkAnimation()
	{
		while(true)
		{
			// Blinks at random intervals of one to three seconds.
			yield return new WaitForSeconds(Random.Range(1f, 3f));
			characterSpine.state.SetAnimation(1, "Blink", false);
		}
	}
	
	private void OnClick_Character()
	{
		InitializeObject();
		
		if(doingAction) return;

		StopCoroutine("PlayIdleBlinkAnimation");
		StartCoroutine("PlayAnimation", touchAnimationList[Random.Range(0, touchAnimationList.Count)]);
		
		talkBoxFadeTween.ResetToBeginning();
		talkBoxFadeTween.delay = 3f;
		talkBoxFadeTween.PlayForward();

		// Random.Range(0, 13) yields 0 to 12, so the keys run from _1 to _13.
		talkBoxLabel.text = Localization.Get(string.Format("Lobby_Character_Comment_{0}", Random.Range(0, commentCount) + 1));
		
		SoundManager.Instance.PlaySoundByKey("COMMON_INFO_BTN");
	}
	
	private IEnumerator PlayAnimation(string aniName)
	{
		doingAction = true;
		
		// Clearing the tracks stops idle and blink before the touch animation starts.
		characterSpine.state.ClearTracks();

		TrackEntry tracker = characterSpine.state.SetAnimation(0, aniName, false);
		characterSpine.state.SetAnimation(1, "Blink", false);
		// Idle resumes only after the touch animation completes, and doingAction blocks taps until
		// then.
		yield return new WaitForSpineAnimationComplete(tracker);
		
		doingAction = false;
		StartCoroutine("InitializeSpineIdle");
	}
}
