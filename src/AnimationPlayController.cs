using UnityEngine;
using UnityEngine.UI;

public class AnimationPlayController : MonoBehaviour
{
	[SerializeField]
	Animator myAnimator;										// 재생되는 애니메이터

	[Header("재생하려는 애니메이션")]									// 재생하려는 애니메이션을 지정
	[SerializeField]
	AnimationClip useClip;

	[Header("위치를 출력할 Transform")]
	[SerializeField]
	Transform checkTrans;

	[Header("텍스트 출력 대상")]
	[SerializeField]
	Text uiText;

	[Header("체크 프레임")]										// 원하는 프레임을 체크한다
	public float checkFrame;

	public float MaxFrame										// 최대 Frame 수
	{
		get
		{
			// Total frame count, e.g. 30 fps over 2 seconds gives 60.
			return useClip.frameRate * useClip.length;
		}
	}

	// Use this for initialization
	void Start ()
	{
		// 지정된 애니메이터에 대해 시작과 동시에 애니메이션 조작시작
		if (null != myAnimator)
		{
			AnimatorOverrideController newAni = new AnimatorOverrideController();									// 신규 오버라이드 애니메이션 컨트롤러 생성
			newAni.runtimeAnimatorController = myAnimator.runtimeAnimatorController;								// 기존 다른애니메이션에 기반하여
			// Only the clip mapped to "idle" is replaced, so the controller must hold a state
			// using that clip.
			newAni["idle"] = useClip;																				// "idle"인 애니메이션을 대신해서 어느 애니메이션을 사용할지 설정
			myAnimator.runtimeAnimatorController = newAni;															// 설정된 거로 사용
			// With speed 0 the animator only shows the pose Check sets.
			myAnimator.speed = 0;																					// 자동실행되지 않도록 설정
		}

		Check();
	}

	// Update is called once per frame
	void Update ()
	{
		Check();

		// 확인을 위한 출력
		Vector3 diff = checkTrans.position - myAnimator.transform.position;
		uiText.text = string.Format("Name:{0}\nX:{1}\nY:{2}\nZ:{3}",
			checkTrans.name, diff.x.ToString(), diff.y.ToString(), diff.z.ToString());
	}

	public void Check()
	{
		if(null == myAnimator)
		{
			return;
		}

		// Normalized time in 0 to 1; frame 30 of 60 gives 0.5.
		float time = this.checkFrame / this.MaxFrame;		// 현재 프레임 / 전체 프레임 = 재생시간
		// The state must be named "Animation" on the base layer.
		myAnimator.Play("Base Layer.Animation", 0, time);	// 지정된 프레임 위치의 애니메이션을 재생하게 한다.
	}
}
