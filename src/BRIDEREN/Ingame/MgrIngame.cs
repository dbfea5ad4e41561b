/*
 * Runs the in-game stage: it spawns and dresses player and umpire characters under named anchor
 * transforms, moves the main camera between preset views and a ground-following relay, and aims a
 * second screen camera at a viewport or a UI texture. Players and umpires are created on first
 * request and kept in lists that later calls search by role. Balls come from a stack pool, so each
 * ball from NextBall should go back through ReturnBall. SetGame has to run before players are
 * customized, since the teams and offense side it stores decide each character's team and side.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

namespace BRIDEREN.Ingame
{
    public class MgrIngame : Valvador.SingletonMonoBehaviour<MgrIngame>
    {
        /// <summary>
        /// 공격팀 기본 캐릭터 셋팅 값.
        /// </summary>
        public Customize.Setting DefaultOffensePlayerSetting;
        /// <summary>
        /// 수비팀 기본 캐릭터 셋팅값.
        /// </summary>
        public Customize.Setting DefaultDefensePlayerSetting;

        #region Scene

        /// <summary>
        /// Holds one anchor per player role, named by the role's ToString; CreatePlayer parents
        /// each new player under its anchor and SetFieldingPosition moves these anchors.
        /// </summary>
        [SerializeField]
        protected Transform playerPositions;

        /// <summary>
        /// Holds one anchor per umpire role, found by the UmpireRole's ToString when an umpire is
        /// created.
        /// </summary>
        [SerializeField]
        protected Transform umpirePositions;

        /// <summary>
        /// Children are looked up by name, e.g. the "LHB" and "RHB" anchors that ResetPlayers uses
        /// for the batter.
        /// </summary>
        [SerializeField]
        protected Transform fieldPositions;

        /// <summary>
        /// Each child is a layout named by a fielding type, plus one named "DEFAULT"; each layout's
        /// children share their names with the anchors under playerPositions.
        /// </summary>
        [SerializeField]
        protected Transform fieldingPositions;

        [SerializeField]
        protected GameObject offensePlayerPrefab;

        [SerializeField]
        protected GameObject defensePlayerPrefab;

        [SerializeField]
        protected GameObject umpirePrefab;

        [SerializeField]
        protected GameObject ballPrefab;

        [SerializeField]
        protected Camera mainCamera;

        [SerializeField]
        protected Camera screenCamera;

        /// <summary>
        /// Children are named per view, such as "BatterAway" or "Pitching", and ChangeViewType
        /// finds them by those names.
        /// </summary>
        [SerializeField]
        protected Transform mainCameraPositions;

        /// <summary>
        /// Children are named after GroundCameraPosition values and found through the enum's
        /// ToString.
        /// </summary>
        [SerializeField]
        protected Transform groundCameraPositions;

        /// <summary>
        /// Start collects every CameraSetting under this transform, inactive ones included, for the
        /// ResetScreenCamera overloads to pick from.
        /// </summary>
        [SerializeField]
        protected Transform screenCameraPositions;

        #endregion

        /// <summary>
        /// Lookups by role return the first match, so each role is expected to appear once; entries
        /// are added by CreatePlayer and never removed here.
        /// </summary>
        private List<Player> players = new List<Player>();
        private List<Umpire> umpires = new List<Umpire>();
        /// <summary>
        /// Filled once in Start, so ResetScreenCamera finds nothing if it is called before Start.
        /// </summary>
        private List<CameraSetting> cameraSettings = new List<CameraSetting>();

        public Camera MainCamera
        {
            get { return this.mainCamera; }
        }
        public bool IsMainCameraActive
        {
            get { return this.mainCamera.gameObject.activeSelf; }
            set { this.mainCamera.gameObject.SetActive(value); }
        }

        public Camera ScreenCamera
        {
            get { return this.screenCamera; }
        }
        public bool IsScreenCameraActive
        {
            get { return this.screenCamera.gameObject.activeSelf; }
            set { this.screenCamera.gameObject.SetActive(value); }
        }

        /// <summary>
        /// Turns a UI-space rectangle centered at pos into a normalized viewport rect for the
        /// screen camera, measured against the UI root's virtual size with letterboxing taken into
        /// account.
        /// </summary>
        public void SetScreenCamera(Vector3 pos, int width, int height, int depth)
        {
            // 현재 디바이스 사이즈
            UIRoot ar = GameObject.Find("/UI Root").GetComponent<UIRoot>();
            Vector2 ss = NGUITools.screenSize;

            // 레터박스를 고려한 사이즈 계산
            var vScreenAspectRatio = ss.y / ss.x;
            // Starts from the UI root's manual height and widens it to the screen's aspect; if
            // that is narrower than the manual width, the width is fixed instead. E.g. a 1024x768
            // screen with manual size 1280x720 gives width2 960, which is below 1280, so the
            // result is 1280x960.
            float height2 = ar.manualHeight;
            float width2 = height2 / vScreenAspectRatio;
            if (width2 < ar.manualWidth)
            {
                width2 = ar.manualWidth;
                height2 = width2 * vScreenAspectRatio;
            }

            // width / 2 is integer division, so an odd width such as 401 gives 200. With pos
            // (0,0), width 400 and height 300 on a 1280x960 virtual screen, the rect is (0.34375,
            // 0.34375, 0.3125, 0.3125).
            var x = pos.x - width / 2;
            var y = pos.y - height / 2;
            this.screenCamera.rect = new Rect(x / width2 + 0.5f, y / height2 + 0.5f, width / width2, height / height2);
            this.screenCamera.depth = depth;
            // Aspect follows the requested pixel size, not the viewport, so the image is not
            // stretched by the screen's own ratio.
            this.screenCamera.aspect = (float)width / (float)height;
        }
        
        /// <summary>
        /// Sets the screen camera.
        /// </summary>
        /// <param name="texture">Texture.</param>
        /// <param name="renderTextureSize">의미상 정사각형만 지원</param>
        public void SetScreenCamera(UITexture texture, int renderTextureSize) 
        {
            // Rendering goes to a texture, so the full viewport is used.
            screenCamera.rect = new Rect(0, 0, 1, 1);
            var renderTexture = screenCamera.targetTexture;
            // The existing render texture is kept when its width already matches; only its width
            // is checked, as the texture is always made square.
            if (renderTexture == null || renderTexture.width != renderTextureSize)
            {
                if (renderTexture != null)
                    renderTexture.Release();
                // A new square render texture with a 24-bit depth buffer; the previous one is
                // released first so its GPU memory is freed.
                screenCamera.targetTexture = new RenderTexture(renderTextureSize, renderTextureSize ,24);
            }
            // Aspect comes from the UI texture's size, not the square render target, so a 400x200
            // UITexture gives aspect 2 and shows the view undistorted.
            screenCamera.aspect = (float)texture.width / (float)texture.height;

            texture.mainTexture = screenCamera.targetTexture;
        }

        /// <summary>
        /// 스코어보드에 billboard 및 알림모니터 카메라
        /// </summary>
        public void ResetScreenCamera(bool managerView = false)
        {
            // Picks one setting at random among those whose managerView flag matches; when the
            // pick is null the screen camera keeps its current placement.
            CameraSetting setting = cameraSettings.FindAll(c => c.managerView == managerView).Random();
            if (setting != null)
            {
                setting.ApplyTo(screenCamera);
            }
        }

        /// <summary>
        /// 이변 연출 카메라
        /// </summary>
        /// <param name="positionName"></param>
        public void ResetScreenCamera(string positionName)
        {
            // Same random pick, but among settings whose object name equals positionName.
            CameraSetting setting = cameraSettings.FindAll(c => c.name == positionName).Random();
            if (setting != null)
            {
                setting.ApplyTo(screenCamera);
            }
        }

        [SerializeField]
        protected IngameCameraShaker cameraShaker;
        public IngameCameraShaker CameraShaker {  get { return cameraShaker; } }

        /// <summary>
        /// 화면 카메라효과 연출 (이변 etc.)
        /// </summary>
        /// <param name="duration"></param>
        public void ShowScreenCameraEffect(float duration)
        {
            // Each call starts its own timer, so a timer from an earlier call can switch the
            // effect off before a later call's duration is over.
            var effect = screenCamera.GetComponent<EffectManager>();
            effect.Set(true);

            //카메라 회전이 기본이 아닐때 효과가 돌아가있는부분 보정
            effect.EffectObj.transform.localRotation = Quaternion.identity;

            StartCoroutine(HideScreenCameraEffectAfter(effect, duration));
        }

        IEnumerator HideScreenCameraEffectAfter(EffectManager effect, float time)
        {
            // Scaled time is used, so changes to Time.timeScale lengthen or shorten the wait.
            yield return new WaitForSeconds(time);
            effect.Set(false);
        }

        /// <summary>
        /// 육안으로 보여지는 스코어보드(빌보드) 등에 표시되는 화면 개별 텍스처 설정
        /// </summary>
        /// <param name="tex"></param>
        public void SetScoreBoardTexture(Texture tex)
        {
            // background is only set by SetActive, so calls made before SetActive change nothing.
            if (background != null)
            {
                Transform tr = background.transform.Find("stadium");

                if (tr != null)
                {
                    MeshRenderer mrenderer = tr.GetComponent<MeshRenderer>();
                    int matcount = mrenderer.materials.Length;
                    // The texture goes into the last material slot of the "stadium" mesh.
                    mrenderer.materials[matcount - 1].mainTexture = tex;
                }
            }
        }

        [SerializeField]
        protected IngameViewType viewType;
        public IngameViewType ViewType
        {
            get { return viewType; }
            // Every assignment reapplies the whole view, even if the value has not changed.
            set 
            { 
                viewType = value;
                ChangeViewType();
            }
        }

        /// <summary>
        /// Indexed by (int)myHomeAway in ChangeViewType, so each array needs one entry per HomeAway
        /// value.
        /// </summary>
        [SerializeField]
        protected ViewSettingParam[] batterViewParam;
        [SerializeField]
        protected ViewSettingParam[] pitcherViewParam;
        [SerializeField]
        protected ViewSettingParam pitchingViewParam, groundViewParam, moundVisitViewParam;
        /// <summary>
        /// Indexed 0 to 2 for RUNNER_1 to RUNNER_3.
        /// </summary>
        [SerializeField]
        protected ViewSettingParam[] runnerViewParam;

        [SerializeField]
        protected TeamOrigin awayTeam;
        [SerializeField]
        protected TeamOrigin homeTeam;
        /// <summary>
        /// Side currently batting; CustomizePlayer gives batter and runner characters this side's
        /// team, and everyone else the other team.
        /// </summary>
        [SerializeField]
        protected HomeAway offense;
        /// <summary>
        /// Side of the local user; it picks which batter or pitcher camera preset is used.
        /// </summary>
        [SerializeField]
        protected HomeAway myHomeAway;
        [SerializeField]
        protected UnityEngine.GameObject prefab_HitEffect;
        [SerializeField]
        protected UnityEngine.GameObject prefab_DustEffect;
        public HomeAway MyHomeAway
        {
            get { return this.myHomeAway; }
            set { this.myHomeAway = value; }
        }
        public UnityEngine.Transform FieldPositions { get { return this.fieldPositions; } }

        [SerializeField]
        protected ShakeCamera shakeCamera;

        /// <summary>
        /// Each property searches the player list on every access and is null until a player with
        /// that role exists.
        /// </summary>
        public BatterPlayer Batter { get { return this.GetPlayer<BatterPlayer>(PlayerRole.BT); } }
        public PitcherPlayer Pitcher { get { return this.GetPlayer<PitcherPlayer>(PlayerRole.P); } }
        public CatcherPlayer Catcher { get { return this.GetPlayer<CatcherPlayer>(PlayerRole.C); } }

        public HomeAway Offense { get { return this.offense; } }

        /// <summary>
        /// 경기 정보를 설정한다.
        /// </summary>
        /// <param name="awayTeam">Away team.</param>
        /// <param name="homeTeam">Home team.</param>
        /// <param name="offense">Offense.</param>
        /// <param name="myHomeAway">My home away.</param>
        public void SetGame(TeamOrigin awayTeam, TeamOrigin homeTeam, HomeAway offense, HomeAway myHomeAway)
        {
            // Only stores the values; players that already exist keep their setup until they are
            // customized again.
            this.awayTeam = awayTeam;
            this.homeTeam = homeTeam;
            this.offense = offense;
            this.myHomeAway = myHomeAway;
        }

        /// <summary>
        /// 선수 캐릭터를 생성한다.
        /// </summary>
        /// <returns>The player.</returns>
        /// <param name="role">Role.</param>
        /// <param name="setting">Setting.</param>
        public Player CustomizePlayer(PlayerRole role, Customize.Setting setting = null)
        {
			// Reuses the character already on the field for this role and only re-dresses it;
			// otherwise a new one is created and added to the list.
			var inGamePlayer = GetPlayer(role);
            if (inGamePlayer == null)
            {
                return CreatePlayer(role, setting);
            }
            else
            {
                CustomizePlayer(inGamePlayer, setting);

                return inGamePlayer;
            }
        }

        /// <summary>
        /// 현재 인게임에 출현한 선수 캐릭터를 가져온다.
        /// </summary>
        /// <returns>The player.</returns>
        /// <param name="role">Role.</param>
		public Player GetPlayer(PlayerRole role)
		{
			// Returns null when no player with this role has been created.
			return this.players.Find(p => p.Role == role);
		}

        /// <summary>
        /// 인게임에 나온 선수 캐릭터를 가져온다.
        /// </summary>
        /// <returns>The player.</returns>
        /// <param name="role">Role.</param>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        public T GetPlayer<T>(PlayerRole role) where T : Player 
        {
            // A null result casts to null; a player of another type for the role makes the cast
            // throw.
            return (T)(this.players.Find(p => p.Role == role));
        }

        public void SetPlayerActive(PlayerRole role, bool isActive)
        {
            // Roles that have no player yet are ignored; a player is never created here.
            Player player = GetPlayer(role);
            if (player != null)
            {
                player.gameObject.SetActive(isActive);
                // Reactivated players are reset so they do not resume an old pose.
                if(isActive) player.Reset();
            }
        }

        /// <summary>
        /// 수비 정위치 번호에 따른 수비 대미 위치 변경
        /// </summary>
        public void SetFieldingPosition(string fieldingPositionType)
        {
            // For each player anchor, a same-named child of the chosen layout is used first, then
            // the DEFAULT layout's child, and if neither exists the anchor stays where it is.
            Transform firstPos = fieldingPositions.Find("DEFAULT");
            Transform tr = fieldingPositions.Find (fieldingPositionType);
            foreach (Transform pos in playerPositions)
            {
                Transform child = null;
                if (tr != null)
                    child = tr.Find(pos.name);
                if (child == null && firstPos != null)
                    child = firstPos.Find(pos.name);

                if (child != null)
                    pos.position = child.position;
            }
        }

        public void ResetPlayers()
        {
            Player batter = GetPlayer(PlayerRole.BT);
            if (batter != null)
            {
                // The batter's parent anchor is moved rather than the batter itself, so the
                // batter's local offset under the anchor is kept.
                Transform bt = fieldPositions.Find(batter.IsLeftHander ? "LHB" : "RHB");
                batter.transform.parent.position = bt.position;
                batter.transform.parent.rotation = bt.rotation;
            }

            foreach (Player player in players)
            {
                // Inactive players are skipped and keep their state until reactivated.
                if(player.gameObject.activeSelf) player.Reset();
            }
        }

        public void SetPlayerSpeed(float speed, params Player[] exceptions)
        {
            foreach (Player player in players)
            {
                // Excluded players keep their current animation speed; with no exceptions given,
                // every player is changed.
                if (Array.IndexOf(exceptions, player) < 0)
                {
                    player.GetComponent<Animator>().speed = speed;
                }
            }
        }

        public void SetUmpireSpeed(float speed, params Umpire[] exceptions)
        {
            foreach(Umpire umpire in umpires)
            {
                if(Array.IndexOf(exceptions, umpire) < 0)
                {
                    umpire.GetComponent<Animator>().speed = speed;
                }
            }
        }

        public void SkipRoutine()
        {
            foreach (Player player in players)
            {
                // Only active players are told to skip.
                if(player.gameObject.activeSelf)
                    player.SkipRoutine();
            }
        }

        /// <summary>
        /// Fills in and applies a look: without a setting, the offense or defense default is used
        /// and is written into directly, so the default objects keep the last type, side and team
        /// assigned.
        /// </summary>
        private void CustomizePlayer(Player player, Customize.Setting setting)
        {
            var attribute = PlayerRoleAttribute.GetAttribute(player.Role);
            
            if (setting == null)
            {
                if (PlayerRoleAttribute.IsOffensePlayer(player.Role))
                {
                    setting = this.DefaultOffensePlayerSetting;
                }
                else
                {
                    setting = this.DefaultDefensePlayerSetting;
                }
            }

            // The character type always comes from the role's attribute, overwriting whatever the
            // setting held.
            setting.type = attribute.type;

            switch (setting.type)
            {
                case CustomizeCharacterType.BATTER:
                case CustomizeCharacterType.RUNNER:
                    {
                        setting.homeAway = this.offense;
                        setting.teamOrigin = (this.offense == HomeAway.AWAY) ? this.awayTeam : this.homeTeam;
                    }
                    break;

                default:
                    {
                        // XOR with 1 flips the lowest bit of the side's number, e.g. 0 becomes 1
                        // and 1 becomes 0, so defenders get the side opposite to offense.
                        setting.homeAway = (HomeAway)((int)offense ^ 1);
                        setting.teamOrigin = (this.offense == HomeAway.AWAY) ? this.homeTeam : this.awayTeam;
                    }
                    break;
            }

            // Activated first so that a hidden player becomes visible with its new look.
            player.gameObject.SetActive(true);
            player.SetCustomize(setting);
        }

        private Player CreatePlayer(PlayerRole role, Customize.Setting setting)
        {
            var attribute = PlayerRoleAttribute.GetAttribute(role);

            // Batter and runner types get the offense prefab; every other type gets the defense
            // prefab.
            var isOffensePlayer = (attribute.type == CustomizeCharacterType.BATTER || attribute.type == CustomizeCharacterType.RUNNER);

            var go = GameObject.Instantiate(isOffensePlayer ? this.offensePlayerPrefab : this.defensePlayerPrefab);
            go.name = string.Format("{0}_player", role.ToString());
            // The new object is parented under the anchor named after the role; if no such anchor
            // exists, Find returns null and the object stays at the scene root.
            go.transform.parent = this.playerPositions.Find(role.ToString());

            var player = Player.Create(go, role);

            // Added to the list before customizing, so the player can already be found by role
            // while it is being dressed.
            this.players.Add(player);

            CustomizePlayer(player, setting);

            return player;
        }

        public Umpire GetUmpire(UmpireRole role)
        {
            return this.umpires.Find(p => p.Role == role);
        }

        public Umpire GetUmpire(int baseNumber)
        {
            // Base number 4 maps to the home umpire; any other number is cast straight to
            // UmpireRole.
            return (baseNumber == 4) ? GetUmpire(UmpireRole.HOME) : GetUmpire((UmpireRole)baseNumber);
        }

        public void ResetUmpires()
        {
            foreach (Umpire umpire in umpires)
            {
                if (umpire.gameObject.activeSelf) umpire.Reset();
            }
        }

        public void SetUmpireInplay(bool inplay)
        {
            foreach (Umpire umpire in umpires)
            {
                if (umpire.gameObject.activeSelf) umpire.Inplay = inplay;
            }
        }

        public void SetUmpireActive(UmpireRole role, bool isActive)
        {
            Umpire umpire = GetUmpire(role);
            // Existing umpires are just shown or hidden; a missing one is created only when it is
            // being activated.
            if (umpire != null)
            {
                umpire.gameObject.SetActive(isActive);
            }
            else if(isActive)
            {
                CreateUmpire(role);
            }
        }

        private Umpire CreateUmpire(UmpireRole role)
        {
            GameObject go = GameObject.Instantiate(this.umpirePrefab);
            go.name = string.Format("{0}_umpire", role.ToString());
            // Parented under the anchor named after the umpire role.
            go.transform.parent = this.umpirePositions.Find(role.ToString());

            Umpire umpire = Umpire.Create(go, role);
            this.umpires.Add(umpire);

            return umpire;
        }
        [SerializeField]
        protected BallCameraworkManager cameraWorks;
        public Ball NextBall(Vector3? hitEffectPosition = null)
        {
            
            GameObject ballObj;
            // A pooled ball is reused when one is free; otherwise a new one is instantiated under
            // this object.
            if (ballPool.Count > 0)
            {
                ballObj = ballPool.Pop();
            }
            else
            {
                ballObj = GameObject.Instantiate(this.ballPrefab);
                ballObj.transform.parent = this.transform;
            }
            // Reused balls start again at the world origin, and the mover is reinitialized with
            // the optional hit effect position.
            ballObj.transform.position = Vector3.zero;
            ballObj.GetComponent<Ball>().Mover.Init(hitEffectPosition);
            ballObj.SetActive(true);
            return ballObj.GetComponent<Ball>();
        }

        /// <summary>
        /// Holds inactive balls for NextBall; Start puts one in so the first pitch can reuse it.
        /// </summary>
        private Stack<GameObject> ballPool = new Stack<GameObject>();
        public void ReturnBall(GameObject ball)
        {
            // The Ball component is disabled as well as the object, so a pooled ball does not run
            // its own logic while inactive.
            ball.GetComponent<Ball>().enabled = false;
            ball.SetActive(false);
            ballPool.Push(ball);
        }

        public void ChangeGroundCameraSetting(GroundCameraTarget target, GroundCameraPosition position, float distance)
        {
            // Only stores the values; they take effect the next time the GROUND view is applied.
            this.groundCameraTarget = target;
            this.groundCameraPosition = position;
            this.groundCameraDistance = distance;
        }

        /// <summary>
        /// A camera position used by the next GROUND view only; ChangeViewType clears it after one
        /// use.
        /// </summary>
        private GroundCameraPosition? oneTimeCameraPosition = null;
        public void SetGroundView(GroundCameraPosition position)
        {
            this.oneTimeCameraPosition = position;
            // Stores the position before setting ViewType, because the setter applies the view at
            // once.
            this.ViewType = IngameViewType.GROUND;
        }
        [SerializeField]
        protected GroundCameraTarget groundCameraTarget;
        [SerializeField]
        protected GroundCameraPosition groundCameraPosition;
        [SerializeField]
        protected float groundCameraDistance;
        [SerializeField]
        protected Vector3 homeCameraTarget;
        [SerializeField]
        protected GroundCameraPosition homeCameraPosition;
        [SerializeField]
        protected float homeCameraDistance;

        private void SetViewParam(ViewSettingParam param, Transform cameraTransform)
        {
            if (param != null)
            {
                // The param's fog distances are overwritten by fixed values just below, so from
                // the param only fogColor and fov take effect.
                RenderSettings.fogColor = param.fogColor;
                RenderSettings.fogStartDistance = param.fogStart;
                RenderSettings.fogEndDistance = param.fogEnd;

                //안개임시수정
                RenderSettings.fogStartDistance = 200;
                RenderSettings.fogEndDistance = 300;

                this.SetFieldOfView(param.fov);
            }

            if (cameraTransform != null)
            {
                // Copies the anchor's world position and rotation onto the main camera and resets
                // its scale.
                mainCamera.transform.position = cameraTransform.transform.position;
                mainCamera.transform.rotation = cameraTransform.transform.rotation;

                mainCamera.transform.localScale = Vector3.one;
            }
        }
        
        private void SetViewParam(ViewSettingParam param, string cameraPosition)
        {
            Transform currentCamera = mainCameraPositions.Find(cameraPosition);

            // The shake component is given the same anchor, so its motion is based on the new
            // camera placement.
            shakeCamera.OriginalTrans = currentCamera;
            
            SetViewParam(param, currentCamera);
        }

        private void SetViewParam(ViewSettingParam param, GroundCameraPosition cameraPosition)
        {
            // The anchor is found by the enum value's name under groundCameraPositions.
            SetViewParam(param, groundCameraPositions.Find(cameraPosition.ToString()));
        }

        private void SetFieldOfView(float fov)
        {
            var ss = NGUITools.screenSize;

            // The field of view only changes when width divided by height is below this ratio;
            // then the horizontal extent is kept by widening the vertical angle.
            float sampleRatio = 0.5625f;

            float ratio = ss.x / ss.y;

            if (ratio < sampleRatio)
            {
                float hh = Mathf.Tan(Mathf.Deg2Rad * fov / 2);
                // E.g. a 1080x2400 screen gives ratio 0.45; with fov 60, tan 30° = 0.577, times
                // 0.5625 over 0.45 is 0.722, and atan of that doubled is about 71.6 degrees.
                fov = Mathf.Atan(hh * sampleRatio / ratio) * Mathf.Rad2Deg * 2;
            }

            this.mainCamera.fieldOfView = fov;
        }   

        private void ChangeViewType()
        {
            var relay = mainCamera.GetComponent<RelayCamera>();
            // Any running relay is stopped first, so a fixed view is not moved by an old target.
            relay.Stop();

            // The bat is shown for the batter view, and hidden in the ground view only while the
            // batter is running.
            if (Batter != null)
            {
                switch (this.viewType)
                {
                    case IngameViewType.BATTER:
                        {
                            Batter.ShowBat();
                        }
                        break;

                    case IngameViewType.GROUND:
                        {
                            if (Batter.IsRunning)
                            {
                                Batter.HideBat();
                            }
                        }
                        break;
                }
            }

            switch (this.viewType)
            {
                case IngameViewType.BATTER:
                    {
                        // The batter and pitcher presets use the local user's side both as the
                        // array index and to pick the anchor name.
                        SetViewParam(batterViewParam[(int)myHomeAway], (myHomeAway == HomeAway.AWAY) ? "BatterAway" : "BatterHome");
                    }
                    break;

                case IngameViewType.PITCHER:
                    {
                        SetViewParam(pitcherViewParam[(int)myHomeAway], (myHomeAway == HomeAway.AWAY) ? "PitcherAway" : "PitcherHome");
                    }
                    break;

                case IngameViewType.PITCHING:
                    {
                        SetViewParam(pitchingViewParam, "Pitching");
                    }
                    break;

                case IngameViewType.MOUND_VISIT:
                    {
                        SetViewParam(moundVisitViewParam, "MoundVisit");
                    }
                    break;

                case IngameViewType.RUNNER_1:
                    {
                        SetViewParam(runnerViewParam[0], "Runner_1");
                    }
                    break;
                case IngameViewType.RUNNER_2:
                    {
                        SetViewParam(runnerViewParam[1], "Runner_2");
                    }
                    break;
                case IngameViewType.RUNNER_3:
                    {
                        SetViewParam(runnerViewParam[2], "Runner_3");
                    }
                    break;
                case IngameViewType.HOME:
                    {
                        SetViewParam(groundViewParam, homeCameraPosition);
                    }
                    break;
                case IngameViewType.GROUND:
                    {
                        // A position from SetGroundView wins once and is cleared, so later GROUND
                        // views fall back to groundCameraPosition.
                        if (this.oneTimeCameraPosition.HasValue)
                        {
                            SetViewParam(groundViewParam, this.oneTimeCameraPosition.Value);
                            this.oneTimeCameraPosition = null;
                        }
                        else
                        {
                            SetViewParam(groundViewParam, groundCameraPosition);
                        }
                    }
                    break;
            }

            // The two ground-type views also start the relay camera after the fixed placement
            // above.
            switch (viewType)
            {
                case IngameViewType.GROUND:
                    {
                        DynamicCameraTarget target;

                        if (this.groundCameraTarget == GroundCameraTarget.FIELDER)
                        {
                            // The FIELDER target follows fielders, built with 0.3; any other
                            // target setting follows the current ball.
                            target = new DynamicTargetFielder(0.3f);
                        }
                        else
                        {
                            target = new DynamicTargetBall(Ball.Current);
                        }

                        relay.Distance = this.groundCameraDistance;
                        relay.Play(target);
                    }
                    break;

                case IngameViewType.HOME:
                    {
                        // The HOME view sets the relay from the fixed home target, the camera's
                        // current position, the home distance and 70.
                        relay.SetCameraTransform(this.homeCameraTarget, this.mainCamera.transform.position, this.homeCameraDistance, 70f);
                    }
                    break;
            }
        }

        /// <summary>
        /// Found by tag on the first SetActive call and cached from then on.
        /// </summary>
        private GameObject background;


        public BallCameraworkManager Cameraworks { get { return this.cameraWorks; } }

        public void SetActive(bool bActive)
        {
            if(background == null)
            {
                background = GameObject.FindGameObjectWithTag("Background");
            }
            // The cached background and this manager are switched on or off together.
            background.SetActive(bActive);
            gameObject.SetActive(bActive);
        }

        public void ShowHitEffect(Vector3 pos, float scale = 1, bool shakeCamera = true)
        {
            // Shown through the shared pool at the given scale; a camera shake follows unless
            // disabled.
            ObjectPool.Show(prefab_HitEffect, pos, Quaternion.identity, scale);

            if(shakeCamera)
                CameraShake();
        }

        public void ShowDustEffect(Vector3 pos, float scale = 1)
        {
            // Dust is only spawned while the main camera is active.
            if (IsMainCameraActive)
            {               
                ObjectPool.Show(prefab_DustEffect, pos, Quaternion.identity, scale);
            }
        }
        
        public void CameraShake()
        {
            if (IsMainCameraActive)
            {
                // A barreled rate of 0.7 or more gives the stronger, slower-fading shake (0.3,
                // decay 0.02); anything lower gives 0.1 with decay 0.01.
                if (Ball.Current.Mover.BattedBall.BarreledBallRate >= 0.7f)
                {
                    shakeCamera.shakeIntensity = 0.3f;
                    shakeCamera.shakeDecay = 0.02f;
                }
                else
                {
                    shakeCamera.shakeIntensity = 0.1f;
                    shakeCamera.shakeDecay = 0.01f;
                }
                shakeCamera.DoShake();
            }
        }    
        
        /// <summary>
        /// 인게임 이벤트
        /// </summary>
        private List<Action<IngameEvents>> eventHandlers = new List<Action<IngameEvents>>();

        public void RegisterEventHander(Action<IngameEvents> handler)
        {
            // Duplicates are allowed, and a handler added twice runs twice per event.
            this.eventHandlers.Add(handler);
        }

        public bool UnregisterEventHander(Action<IngameEvents> handler)
        {
            // Removes one occurrence and returns whether one was found.
            return this.eventHandlers.Remove(handler);
        }

        public void FireEvent(IngameEvents evt)
        {
            // Handlers run in the order they were registered.
            this.eventHandlers.ForEach(action => action.Invoke(evt));
        }

        void Start()
        {
            // Passing true includes inactive children, so disabled camera setting objects can
            // still be picked.
            cameraSettings.AddRange(screenCameraPositions.GetComponentsInChildren<CameraSetting>(true));
            // Applies the serialized initial view once, since the ViewType setter is not used
            // here.
            ChangeViewType();

            // Creating and returning one ball fills the pool so the first NextBall does not
            // instantiate.
            ReturnBall(NextBall().gameObject);

            ObjectPool.Preload(prefab_HitEffect, 1);
            ObjectPool.Preload(prefab_DustEffect, 1);
            // Preloads one hit and one dust effect, then returns them to the pool.
            ObjectPool.ReturnAllPreloaded();
        }
    }    
}
