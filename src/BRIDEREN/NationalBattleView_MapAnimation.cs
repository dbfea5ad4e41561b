/*
 * Drives the national battle map through an Animator, using an Area integer and triggers, and
 * plays the effects for the opponent search. Init must run before the search sequence, because it
 * builds the name lookup of effect objects that the sequence reads. The search sequence switches
 * the parent view to the searching page, then times the map effects against
 * NationalBattleView_Searching: it tells that view when to reveal the opponent and when to slide
 * its UI away, and finally invokes the caller's callback. Lift and descent share one coroutine
 * that fires an Up or Down trigger.
 */
using System.Collections;
using System.Collections.Generic;
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
    public class NationalBattleView_MapAnimation : UILayer
    {
        [SerializeField]
        private NationalBattleView nationalBattleView;

        [SerializeField]
        private NationalBattleView_Searching searchingView;

        [SerializeField]
        private Animator mapAnimator;
        
        [SerializeField]
        private EffectManager SearchingEffect;

        [SerializeField]
        private EffectManager SearchFinishBGEffect;
        
        [SerializeField]
        private EffectManager SearchFinishEffect;

        [SerializeField]
        private List<GameObject> effectObjList;
        /// <summary>
        /// Filled by Serialize from effectObjList, keyed by each object's name.
        /// </summary>
        private Dictionary<string, GameObject> effectObjDic = new Dictionary<string, GameObject>();

        [SerializeField]
        private float delayStartTime = 0.5f;

        [SerializeField]
        private float searchingEffectDelay = 1.0f;

        [SerializeField]
        private float searchCompleteDelay = 1.0f;
        
        [SerializeField]
        private float nextViewDelay = 2.0f;

        public override UILayerTypes LayerType => UILayerTypes.Default;

        public void Show()
        {
            ShowLayer();
        }

        public void Init()
        {
            Serialize();
        }

        protected override void OnFirstShow()
        {
            
        }

        private void Serialize()
        {
            // Cleared first so that repeated Init calls rebuild the lookup instead of adding to
            // it. Two objects with the same name make Dictionary.Add throw.
            effectObjDic.Clear();
            for (int i = 0; i < effectObjList.Count; i++)
            {
                effectObjDic.Add(effectObjList[i].name, effectObjList[i]);
            }
        }

        public void InitPrefecture(Prefecture prefecture)
        {
            // Area is the prefecture's enum value plus one, so the first prefecture maps to 1. The
            // RegionPoint children use the same numbering.
            mapAnimator.SetInteger("Area", (int)prefecture + 1);
        }

        public void PlayIntroAnimation()
        {
            mapAnimator.Play("Intro");
            SoundManager.Instance.PlaySoundByKey("NATIONALBATTLE_01");
        }

        public void PlayJoinMapAnimation(Prefecture prefecture)
        {
            mapAnimator.SetTrigger("Init");
            mapAnimator.SetInteger("Area", (int) prefecture + 1);
            SoundManager.Instance.PlaySoundByKey("NATIONALBATTLE_02");
        }

        public void PlayDefaultMapSetting(Prefecture prefecture, NationalBattleLevel level)
        {
            mapAnimator.Play(level.GetDefaultAnimationName(prefecture));
        }

        public void PlayLiftAnimation(Prefecture prefecture, System.Action onFinish = null)
        {
            StartCoroutine(PlayUpDownMapAnimation(prefecture, "Up", onFinish));
        }

        public void PlayDescentAnimation(Prefecture prefecture, System.Action onFinish = null)
        {
            StartCoroutine(PlayUpDownMapAnimation(prefecture, "Down", onFinish));
        }

        private IEnumerator PlayUpDownMapAnimation(Prefecture prefecture, string trigger, System.Action onFinish = null)
        {
            // Waits one second plus one more frame before setting the trigger.
            yield return new WaitForSeconds(1f);
            yield return null;
            mapAnimator.SetTrigger(trigger);
            // Allows 1.5 seconds for the transition, then runs the callback. The trigger is reset
            // afterwards so a still-pending trigger cannot start a second transition.
            yield return new WaitForSeconds(1.5f);
            
            if (onFinish != null)
            {
                onFinish();
            }
            
            mapAnimator.ResetTrigger(trigger);
        }


        public void PlaySearchingAnimation(NationalBattleOverview overview, System.Action onFinish = null)
        {
            StartCoroutine(PlaySearchAnimation(overview, onFinish));
        }

        /// <summary>
        /// Timeline with the default 0.5-second start delay: search effect at 0.5 s, finish effects
        /// at 2.5 s, opponent reveal at 4.5 s, UI hide and Start trigger at 6 s, callback at 7 s.
        /// </summary>
        private IEnumerator PlaySearchAnimation(NationalBattleOverview overview, System.Action onFinish = null)
        {
            nationalBattleView.PlayNextPage(NationalBattlePage.SEARCHING, overview);

            yield return new WaitForSeconds(delayStartTime);
            
            // The target effect is looked up by a name derived from the level and the opponent
            // prefecture. A name that is absent from effectObjList throws KeyNotFoundException.
            SearchingEffect.Set(true, effectObjDic[overview.myLevel.GetSearchEffectName(overview.opponentPrefecture)]);
            SoundManager.Instance.PlaySoundByKey("NATIONALBATTLE_07");

            yield return new WaitForSeconds(2.0f);

            SearchFinishBGEffect.Set(true);
            // The finish effect is placed at the opponent's RegionPoint child, numbered as the
            // prefecture value plus one.
            SearchFinishEffect.Set(true, Find("Pivot/RegionPoint/{0}", (int)overview.opponentPrefecture + 1).transform.localPosition);
            SoundManager.Instance.PlaySoundByKey("NATIONALBATTLE_08");
            
            yield return new WaitForSeconds(2.0f);

            searchingView.PlaySearchingComplete();
            
            yield return new WaitForSeconds(1.5f);
            
            searchingView.PlayUIHide();
            mapAnimator.SetTrigger("Start");
            
            yield return new WaitForSeconds(1f);
            
            SearchFinishEffect.Set(false);
            if (onFinish != null)
            {
                onFinish();
            }
        }
        
        public void Hide()
        {
            this.gameObject.SetActive(false);
        }
    }
}
