/*
 * Drives an umpire character's Animator and voice calls. Each Call method sets the "inplay"
 * Animator bool, usually fires a matching trigger, and plays a sound key through the SoundManager
 * singleton. Only CallStrike and CallBall leave inplay true. Create adds the component and runs
 * Init, which stores the role, picks a stance, and shows the judgment mask for the home umpire
 * only. Role therefore comes from Create and decides which sounds CallSafe and CallOut play.
 */
using Valvador;
using System;
using UnityEngine;
using UnityEngine.Assertions;

namespace BRIDEREN.Ingame
{
    public class Umpire : MonoBehaviour
    {
        public UmpireRole Role { get; private set; }

        /// <summary>
        /// Reads and writes the Animator integer parameter directly, so the value lives in the
        /// Animator, not in this class; Inplay works the same way with a bool.
        /// </summary>
        public int StandStyle
        {
            get { return animator.GetInteger("standStyle"); }
            set { animator.SetInteger("standStyle", value); }
        }

        public bool Inplay
        {
            get { return animator.GetBool("inplay"); }
            set { animator.SetBool("inplay", value); }
        }

        private Animator animator;

        private void Awake()
        {
            animator = GetComponent<Animator>();
        }

        public void CallStrike()
        {
            Inplay = true;
            animator.SetTrigger("strike");
            Valvador.SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("UMPIRE_STRIKE");
        }

        public void CallBall()
        {
            Inplay = true;
            animator.SetTrigger("ball");
            Valvador.SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("UMPIRE_BALL");
        }

        /// <summary>
        /// Ends the play and reuses the ball call's sound without firing any Animator trigger.
        /// </summary>
        public void CallBaseOnBalls()
        {
            Inplay = false;
            Valvador.SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("UMPIRE_BALL");
        }

        /// <summary>
        /// Only clears inplay; no trigger fires and no sound plays.
        /// </summary>
        public void CallHitByPitch()
        {
            Inplay = false;
        }

        public void CallStrikeOut()
        {
            Inplay = false;
            animator.SetTrigger("strikeOut");
            // Picks either strikeout sound with equal chance, whatever kind of strike ended the
            // at-bat.
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey(
                UnityEngine.Random.value < 0.5f ? "UMPIRE_LOOKING_SO" : "UMPIRE_SWINGING_SO"
            );
        }

        public void CallFoul()
        {
            Inplay = false;
            animator.SetTrigger("foul");
            Valvador.SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey("UMPIRE_FOUL");
        }

        public void CallSafe()
        {
            Inplay = false;
            animator.SetTrigger("safe");
            // The home-plate umpire gets its own safe sound; every other role uses the shared key.
            Valvador.SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey(
                Role == UmpireRole.HOME ? "UMPIRE_SAFE_HOME" : "UMPIRE_SAFE"
            );
        }

        public void CallOut()
        {
            Inplay = false;
            animator.SetTrigger("out");
            Valvador.SingletonMonoBehaviour<SoundManager>.Instance.PlaySoundByKey(
                Role == UmpireRole.HOME ? "UMPIRE_OUT_HOME" : "UMPIRE_OUT"
            );
        }

        public void Reset()
        {
            animator.SetTrigger("reset");
            // After the reset trigger, snaps the umpire back onto its parent's origin with no
            // rotation.
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
        }

        private void Init(UmpireRole role)
        {
            animator = GetComponent<Animator>();

            Role = role;

            // Integer Random.Range excludes its upper bound, so the home umpire gets stance 1 or 2
            // and every other role gets 0.
            StandStyle = role == UmpireRole.HOME ? UnityEngine.Random.Range(1, 3) : 0;

            // The Find result is used directly, so the prefab must have a direct child with this
            // name.
            transform.Find("judgment_set_mask").gameObject.SetActive(role == UmpireRole.HOME);
        }

        private void ChangeLayersRecursively(Transform trans, string name)
        {
            // Applies the named layer to this transform first, then to every descendant, depth
            // first.
            trans.gameObject.layer = LayerMask.NameToLayer(name);
            foreach (Transform child in trans)
            {
                ChangeLayersRecursively(child, name);
            }
        }

        public static Umpire Create(GameObject go, UmpireRole role)
        {
            // AddComponent runs Awake at once, so the Animator is already fetched when Init runs.
            var umpire = go.AddComponent<Umpire>();
            umpire.Init(role);
            return umpire;
        }

        public void ChangeShadowLayer()
        {
            // The batter view puts the shadow on a different layer than every other view type.
            var shadowLayerName = Valvador.SingletonMonoBehaviour<MgrIngame>.Instance.ViewType == IngameViewType.BATTER ?
                "BatterView Ignore" : "GlobalProjectorLayer";
            // Only the first ProjectorShadowDummy found under the umpire is moved; if none exists,
            // nothing changes.
            ProjectorShadowDummy proShadowDummy = GetComponentInChildren<ProjectorShadowDummy>();
            if (proShadowDummy != null)
            {
                proShadowDummy.gameObject.layer = LayerMask.NameToLayer(shadowLayerName);
            }
        }
    }
}
