/*
 * Drives the tutorial guide character's Spine animations. A Tutorial_MentData picks a skeleton
 * from spines by its type and lists the animations to play in order. Initialize waits for the
 * skeleton and starts the idle pose, Play steps through the list, and Play_LastLoop jumps to the
 * list's last looping animation. A separate coroutine plays blinks on track 1 over whatever runs
 * on track 0.
 */
using System.Collections;
using System.Collections.Generic;

using Spine.Unity;

using UnityEngine;

namespace BRIDEREN {

    public class Tutorial_MentData
	{
        public TutorialMentType type;
        public TutorialExtraType? extraType;
        public string ment;
        /// <summary>
        /// Created empty so callers can Add entries without a null check.
        /// </summary>
        public List<Tutorial_SpineData> naviDatas = new List<Tutorial_SpineData>();
    }

    public class Tutorial_SpineData {
        public string ani_name;
        public bool loop;
    }
    
    public class Tutorial_ScenarioNavCharacter : MonoBehaviour
    {
        /// <summary>
        /// Indexed by (int)TutorialMentType, so the array order must match the enum's values.
        /// </summary>
        [SerializeField] SkeletonAnimation[] spines;

        public bool initialized = false;

        public void Initialize(Tutorial_MentData mentData) {

            initialized = false;

            // Started by name so that StopCoroutine with the same string can end it.
            StartCoroutine("Initialize_SpineIdle", mentData);
        }

        IEnumerator Initialize_SpineIdle(Tutorial_MentData mentData)
        {
            var spine = spines[(int)mentData.type];

            // state stays null until the SkeletonAnimation has set itself up, so SetAnimation must
            // wait for it.
            while (spine.state == null)
            {
                yield return null;
            }

            spine.state.SetAnimation(0, "Idle", true);
            // Stopping before starting keeps a single blink loop running.
            StopCoroutine("PlayIdleBlinkAnimation");
            StartCoroutine("PlayIdleBlinkAnimation", spine);

            initialized = true;
        }

        IEnumerator PlayIdleBlinkAnimation(SkeletonAnimation spine)
        {
            while (true)
            {
                yield return new WaitForSeconds(Random.Range(1f, 3f));
                spine.state.SetAnimation(1, "Blink", false);
            }
        }

        public IEnumerator Play(Tutorial_MentData mentData)
        {
            var spine = spines[(int)mentData.type];

            foreach (var data in mentData.naviDatas)
            {
                var tracker = spine.state.SetAnimation(0, data.ani_name, data.loop);

                // Non-looping entries are awaited to completion. A looping entry is not awaited,
                // so any entry after it replaces it at once.
                if (!data.loop)
                {
                    yield return new WaitForSpineAnimationComplete(tracker);
                }
                else
                {
                    StopCoroutine("PlayIdleBlinkAnimation");
                    StartCoroutine("PlayIdleBlinkAnimation", spine);
                }
            }
        }

        /// <summary>
        /// 마지막 daa의 loop가 true면 플레이
        /// </summary>
        /// <param name="mentData"></param>
        public void Play_LastLoop(Tutorial_MentData mentData)
        {
            var spine = spines[(int)mentData.type];

            bool findedLoop = false;

            // Searching from the end means [SmileTalk once, SmileIdle looping] sets SmileIdle
            // directly and skips the talk. With no looping entry, the character returns to Idle.
            for(int i = mentData.naviDatas.Count - 1; i >= 0; i--)
            {
                var data = mentData.naviDatas[i];

                if (data.loop)
                {
                    spine.state.SetAnimation(0, data.ani_name, data.loop);
                    StopCoroutine("PlayIdleBlinkAnimation");
                    StartCoroutine("PlayIdleBlinkAnimation", spine);

                    findedLoop = true;
                    break;
                }
            }

            if (!findedLoop)
            {
                StartCoroutine("Initialize_SpineIdle", mentData);
            }
        }
    }
}
