/*
 * Holds the sound, push and vibration options and the popup that edits them. GameSetting forwards
 * the two sound switches to SoundManager and keeps the push and vibration flags in PlayerPrefs.
 * The popup reads these settings on each show and writes them back from its toggle handlers. Push
 * and vibration each have a master toggle derived as the OR of two sub-toggles: changing the
 * master sets both sub-toggles, and changing a sub-toggle recomputes the master.
 */
using UnityEngine;
using System;
using Valvador;

namespace BRIDEREN
{
    public class GameSetting
    {
        public bool bgmEnable
        {
            get { return SingletonMonoBehaviour<SoundManager>.Instance.soundBGMState; }
            set { SoundManager.Instance.soundBGMState = value; }
        }
        public bool seEnable
        {
            get { return SoundManager.Instance.soundSEState; }
            set { SoundManager.Instance.soundSEState = value; }
        }

        public bool pushEnable
        {
            // True when either kind is on. For example, local on and server off gives true, so the
            // master checkbox shows on.
            get { return localPushEnable || serverPushEnable; }
        }

        private bool _localPushEnable;
        public bool localPushEnable
        {
            get
            {
                // The value is re-read from PlayerPrefs on every get; the field only caches the
                // last read. A missing key defaults to true. Convert.ToBoolean accepts the "True"
                // or "False" that bool.ToString stores, but other stored text throws a
                // FormatException.
                _localPushEnable = Convert.ToBoolean(PlayerPrefs.GetString("localPushEnable", "true"));
                return _localPushEnable;
            }
            set
            {
                _localPushEnable = value;
                PlayerPrefs.SetString("localPushEnable", value.ToString());
            }
        }

        private bool _serverPushEnable;
        public bool serverPushEnable
        {
            get
            {
                _serverPushEnable = Convert.ToBoolean(PlayerPrefs.GetString("serverPushEnable", "true"));
                return _serverPushEnable;
            }
            set
            {
                _serverPushEnable = value;
                PlayerPrefs.SetString("serverPushEnable", value.ToString());
                // Unlike the local flag, the server flag is also passed to SdkManager on every
                // set, even when the value is unchanged.
                SingletonMonoBehaviour<SdkManager>.Instance.PushEnable(_serverPushEnable);
            }
        }


        public bool vibrationEnable
        {
            // Uses the same OR rule as push: either vibration kind being on turns the master on.
            get { return hitVibrationEnable || gachaVibrationEnable; }
        }

        private bool _hitVibrationEnable;
        public bool hitVibrationEnable
        {
            get
            {
                _hitVibrationEnable = Convert.ToBoolean(PlayerPrefs.GetString("hitVibrationEnable", "true"));
                return _hitVibrationEnable;
            }
            set
            {
                _hitVibrationEnable = value;
                PlayerPrefs.SetString("hitVibrationEnable", value.ToString());
            }
        }

        private bool _gachaVibrationEnable;
        public bool gachaVibrationEnable
        {
            get
            {
                _gachaVibrationEnable = Convert.ToBoolean(PlayerPrefs.GetString("gachaVibrationEnable", "true"));
                return _gachaVibrationEnable;
            }
            set
            {
                _gachaVibrationEnable = value;
                PlayerPrefs.SetString("gachaVibrationEnable", value.ToString());
            }
        }
    }

    public class GameSettingPopup : NGUIPopup
    {
        /// <summary>
        /// Its values live in SoundManager and PlayerPrefs, so it keeps no state of its own beyond
        /// read caches.
        /// </summary>
        GameSetting settingData = new GameSetting();

        public PopupState Open()
        {
            return ShowPopup();
        }

        protected override void OnFirstShow()
        {
            // The slider values are set before their onChange handlers are added below, so this
            // first write does not pass back through those handlers.
            this.Find<UISlider>("Info/BGM/Controll").value = SoundManager.Instance.bgmVolume;
            this.Find<UISlider>("Info/SE/Controll").value = SoundManager.Instance.seVolume;

            EventDelegate.Add(this.Find<UIToggle>("Info/BGM/CheckboxBGM").onChange, OnToggle_Bgm);
            EventDelegate.Add(this.Find<UIToggle>("Info/SE/CheckboxSE").onChange, OnToggle_Se);

            EventDelegate.Add(this.Find<UIToggle>("Info/PUSH/CheckboxPush").onChange, OnToggle_Push);
            EventDelegate.Add(this.Find<UIToggle>("Info/PUSH/CheckboxLocalPush").onChange, OnToggle_LocalPush);
            EventDelegate.Add(this.Find<UIToggle>("Info/PUSH/CheckboxServerPush").onChange, OnToggle_ServerPush);

            EventDelegate.Add(this.Find<UIToggle>("Info/VIBRATION/CheckboxVibration").onChange, OnToggle_Vibration);
            EventDelegate.Add(this.Find<UIToggle>("Info/VIBRATION/CheckboxVibHit").onChange, OnToggle_VibHit);
            EventDelegate.Add(this.Find<UIToggle>("Info/VIBRATION/CheckboxVibGacha").onChange, OnToggle_VibGacha);

            EventDelegate.Add(this.Find<UISlider>("Info/BGM/Controll").onChange, OnChangeBgmVolume);
            EventDelegate.Add(this.Find<UISlider>("Info/SE/Controll").onChange, OnChangeSeVolume);
        }

        protected override void OnShow()
        {
            // These assignments run after OnFirstShow added the handlers, so a change here can
            // fire them, and they write the same values back.
            this.Find<UIToggle>("Info/BGM/CheckboxBGM").value = settingData.bgmEnable;
            this.Find<UIToggle>("Info/SE/CheckboxSE").value = settingData.seEnable;
            this.Find<UIToggle>("Info/PUSH/CheckboxPush").value = settingData.pushEnable;
            this.Find<UIToggle>("Info/PUSH/CheckboxLocalPush").value = settingData.localPushEnable;
            this.Find<UIToggle>("Info/PUSH/CheckboxServerPush").value = settingData.serverPushEnable;
            this.Find<UIToggle>("Info/VIBRATION/CheckboxVibration").value = settingData.vibrationEnable;
            this.Find<UIToggle>("Info/VIBRATION/CheckboxVibHit").value = settingData.hitVibrationEnable;
            this.Find<UIToggle>("Info/VIBRATION/CheckboxVibGacha").value = settingData.gachaVibrationEnable;

            this.Find<UISlider>("Info/BGM/Controll").value = SoundManager.Instance.bgmVolume;
            this.Find<UISlider>("Info/SE/Controll").value = SoundManager.Instance.seVolume;
        }

        void OnChangeBgmVolume()
        {
            SoundManager.Instance.bgmVolume = this.Find<UISlider>("Info/BGM/Controll").value;
        }

        void OnChangeSeVolume()
        {
            SoundManager.Instance.seVolume = this.Find<UISlider>("Info/SE/Controll").value;
        }

        void OnToggle_Bgm()
        {
            bool isEnableBGM = this.Find<UIToggle>("Info/BGM/CheckboxBGM").value;
            settingData.bgmEnable = isEnableBGM;
            // Switching BGM off also locks its volume slider and dims its bar to 0.3 alpha; the
            // stored volume is left as it is.
            this.Find<BoxCollider>("Info/BGM/Controll").enabled = isEnableBGM;
            this.Find<UISprite>("Info/BGM/Controll/Progress").alpha = isEnableBGM ? 1.0f : 0.3f;
        }

        void OnToggle_Se()
        {
            bool isEnableSE = this.Find<UIToggle>("Info/SE/CheckboxSE").value;
            settingData.seEnable = isEnableSE;
            this.Find<BoxCollider>("Info/SE/Controll").enabled = isEnableSE;
            this.Find<UISprite>("Info/SE/Controll/Progress").alpha = isEnableSE ? 1.0f : 0.3f;
        }

        void OnToggle_Push()
        {
            bool isEnable = this.Find<UIToggle>("Info/PUSH/CheckboxPush").value;
            // Acts only when the master disagrees with the derived value. Example: local on and
            // server off gives pushEnable true; switching the master off differs, so both go off.
            // Switching it on while one sub-toggle is already on does not differ and leaves them
            // mixed.
            if (isEnable != settingData.pushEnable)
            {
                // Both local and server push follow the master.
                this.Find<UIToggle>("Info/PUSH/CheckboxLocalPush").Set(isEnable, false);
                settingData.localPushEnable = isEnable;
                // Set with false updates the checkbox without raising onChange, so the sub-toggle
                // handlers do not run and feed back into this one.
                this.Find<UIToggle>("Info/PUSH/CheckboxServerPush").Set(isEnable, false);
                settingData.serverPushEnable = isEnable;
            }
        }

        void OnToggle_LocalPush()
        {
            settingData.localPushEnable = this.Find<UIToggle>("Info/PUSH/CheckboxLocalPush").value;
            // Recomputes the master as the OR. Turning local off while server is already off
            // switches the master off.
            this.Find<UIToggle>("Info/PUSH/CheckboxPush").Set(settingData.pushEnable, false);
        }

        void OnToggle_ServerPush()
        {
            settingData.serverPushEnable = this.Find<UIToggle>("Info/PUSH/CheckboxServerPush").value;
            this.Find<UIToggle>("Info/PUSH/CheckboxPush").Set(settingData.pushEnable, false);
        }

        void OnToggle_Vibration()
        {
            bool isEnable = this.Find<UIToggle>("Info/VIBRATION/CheckboxVibration").value;
            // Uses the same guard as push: it acts only when the master differs from the OR of hit
            // and gacha.
            if (isEnable != settingData.vibrationEnable)
            {
                // Like push, the master vibration toggle switches both hit and gacha.
                this.Find<UIToggle>("Info/VIBRATION/CheckboxVibHit").Set(isEnable, false);
                settingData.hitVibrationEnable = isEnable;
                this.Find<UIToggle>("Info/VIBRATION/CheckboxVibGacha").Set(isEnable, false);
                settingData.gachaVibrationEnable = isEnable;
            }
        }

        void OnToggle_VibHit()
        {
            settingData.hitVibrationEnable = this.Find<UIToggle>("Info/VIBRATION/CheckboxVibHit").value;
            this.Find<UIToggle>("Info/VIBRATION/CheckboxVibration").Set(settingData.vibrationEnable, false);
        }

        void OnToggle_VibGacha()
        {
            settingData.gachaVibrationEnable = this.Find<UIToggle>("Info/VIBRATION/CheckboxVibGacha").value;
            // The master follows the OR after each sub-toggle change, again without raising its
            // own handler.
            this.Find<UIToggle>("Info/VIBRATION/CheckboxVibration").Set(settingData.vibrationEnable, false);
        }
    }
}
