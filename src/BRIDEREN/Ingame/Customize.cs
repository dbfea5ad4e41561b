/*
 * Builds a baseball character's look from one set of choices: role, throwing or batting hand, body
 * type, face, wristlet, back number, team and home or away kit. Those choices live in fields, so a
 * caller can read them back as a Setting copy or apply a new Setting. Applying marks the component
 * dirty only when something changed, then rebuilds. A rebuild shows or hides the helmet objects
 * and fits the bats, attaches head and arm prefabs through the Avatar, and runs a role-specific
 * step for the body and hands. It then applies the uniform texture, the front number and the back
 * number, in that order.
 */
using UnityEngine;

namespace BRIDEREN.Ingame
{
	public class Customize : MonoBehaviour
	{
		[System.Serializable]
		public class Setting
		{
			public CustomizeCharacterType	type;
			public HandType					handType = HandType.RIGHT;
			public CustomizeBodyType		bodyType;
			public FaceType					faceType;
			public bool 					equipWritlet;
			public string					backNumber = "7";
			public TeamOrigin				teamOrigin = TeamOrigin.YOMIURI_GIANTS;
			public HomeAway					homeAway;

			/// <summary>
			/// Compares all eight fields and returns false at the first difference, so `other` must
			/// not be null, since reading `other.type` would throw.
			/// </summary>
			public bool Equals(Setting other)
			{
				if (type != other.type)
					return false;

				if (handType != other.handType)
					return false;
					
				if (bodyType != other.bodyType)
					return false;

				if (faceType != other.faceType)
					return false;

				if (equipWritlet != other.equipWritlet)
					return false;

                if (backNumber != other.backNumber)
					return false;

				if (teamOrigin != other.teamOrigin)
					return false;

				if (homeAway != other.homeAway)
					return false;

				return true;
			}
		}

		[SerializeField]	protected Setting	testSetting;

		[SerializeField]	GameObject		helmatPrefab;

		[SerializeField]	GameObject[]	batPrefab;

		[SerializeField]	GameObject[]	facePrefabs;
		
		[SerializeField]	GameObject[]	specialFacePrefabs;		// e.g BobbleHead,Masks,Wigs

		[SerializeField]	GameObject[]	bodyPrefabs;

		[SerializeField]	GameObject[]	armPrefabs;

		[SerializeField]	GameObject[]	writletPrefabs;
		
		[SerializeField]	GameObject[]	lHandPrefab;

		[SerializeField]	GameObject[]	rHandPrefab;

		[SerializeField]	Material[]		helmatMaterials;

		[SerializeField]	GameObject		unHittableEffect;

        [SerializeField]    Texture         helmatTex_Common;
        [SerializeField]    Texture         helmatTex_HansinHome;

		protected Avatar				avatar;
		protected CustomizeCharacterType	type;
		protected HandType				handType;
		protected CustomizeBodyType		bodyType;
		protected FaceType				faceType;
		protected bool 					equipWritlet;

        protected string				backNumber = "0";
		protected TeamOrigin			teamOrigin = TeamOrigin.YOMIURI_GIANTS;
		protected HomeAway				homeAway;

        /// <summary>
        /// Bat instances cached per hand, one for each entry of batPrefab; they are created once by
        /// SetBat and reused on later rebuilds.
        /// </summary>
        protected GameObject[]			lhandBats;
		protected GameObject[]			rhandBats;
		/// <summary>
		/// The bat currently shown, picked at random in SetBatter and hidden again at the start of
		/// the next rebuild or by HideAllBat.
		/// </summary>
		protected GameObject			curBat;

		/// <summary>
		/// Starts true so the first rebuild from Start always runs, even before any Setting has
		/// been applied.
		/// </summary>
		bool	isDirty = true;


		public CustomizeCharacterType GetChrType
		{
			get { return type; }
		}
		

		void Start()
		{
			Init();
		}

		public void UpdateINFO()
		{
		}

		/// <summary>
		/// Reuses an existing Avatar or adds one, then rebuilds only if the dirty flag is set, so
		/// calling it repeatedly with no changes does nothing.
		/// </summary>
		protected virtual void Init()
		{
            avatar = GetComponent<Avatar>();

			if( avatar == null )
				avatar = gameObject.AddComponent<Avatar>();
            
			SetCustomize();
		}

		public Setting CurrentSetting
		{
			// Returns a new Setting each time, so editing the result changes nothing until it is
			// passed back to SetCustomize.
			get {
				return new Setting()
				{
					type = this.type,
					backNumber = this.backNumber,
					handType = this.handType,
					bodyType = this.bodyType,
					faceType = this.faceType,
					equipWritlet = this.equipWritlet,
					teamOrigin = this.teamOrigin,
					homeAway = this.homeAway,
				};
			}
		}

		public void SetCustomize(Setting setting) {
			// The flag is combined with OR so an earlier change that has not been rebuilt yet
			// stays pending. Applying an identical setting therefore never clears it.
			isDirty = isDirty || type != setting.type
				|| backNumber != setting.backNumber
				|| handType != setting.handType
				|| bodyType != setting.bodyType
				|| faceType != setting.faceType
				|| equipWritlet != setting.equipWritlet
				|| teamOrigin != setting.teamOrigin
				|| homeAway != setting.homeAway;

			type = setting.type;
			backNumber = setting.backNumber;
			handType = setting.handType;
			bodyType = setting.bodyType;
			faceType = setting.faceType;
			equipWritlet = setting.equipWritlet;
			teamOrigin = setting.teamOrigin;
			homeAway = setting.homeAway;

			Init();
		}

		private void SetCustomize()
		{
			if (isDirty == false)
				return;

			isDirty = false;

			// Bats are hidden in SetBat before the role switch, so SetBatter can then pick and
			// show a fresh one.
			SetHelmat();

			SetBat();
			
            avatar.Wear( GetFacePartsPrefab(), PARTS_TYPE.HEAD );

			avatar.Wear( GetArmPartsPrefab(), PARTS_TYPE.ARM );

			// Each branch wears the body and hand prefabs, and SetUniform and SetFrontNumberObject
			// must run after it because they look at the body that was just worn. Any role not
			// listed keeps its previous body and hands.
			switch(type)
			{
				case CustomizeCharacterType.BATTER:
					SetBatter();
					break;
				case CustomizeCharacterType.PITCHER:
					SetPitcher();
					break;
				case CustomizeCharacterType.CATCHER:
					SetCatcher();
					break;
				case CustomizeCharacterType.RUNNER:
					SetRunner();
					break;
				case CustomizeCharacterType.FIELDER:
					SetFielder();
					break;
				case CustomizeCharacterType.MANAGER:
					SetManager();
					break;
			}

            SetUniform();

            SetFrontNumberObject();

			// 뒷번호 적용
            avatar.ApplyNumberTexture( backNumber, teamOrigin, homeAway );
		}
		
		private void SetBatter()
		{
			avatar.Wear( bodyPrefabs[(int)bodyType], PARTS_TYPE.BODY );

			avatar.Wear( lHandPrefab[1], PARTS_TYPE.LHAND );
			avatar.Wear( rHandPrefab[1], PARTS_TYPE.RHAND );

			// Random.Range with integers excludes the upper bound, so with 3 bats the index is 0,
			// 1 or 2. The hand type decides which socket's cached set is used.
			curBat = handType == HandType.RIGHT ? rhandBats[Random.Range(0, rhandBats.Length)] : lhandBats[Random.Range(0, lhandBats.Length)];

			if( curBat != null ) curBat.SetActive( true );
		}

		private void SetPitcher()
		{
			avatar.Wear( bodyPrefabs[(int)bodyType], PARTS_TYPE.BODY );

            // Right-handed players get left index 0 and right index 2, and left-handed players get
            // the mirror of that.
            if( handType == HandType.RIGHT )
			{
				avatar.Wear( lHandPrefab[0], PARTS_TYPE.LHAND );
				avatar.Wear( rHandPrefab[2], PARTS_TYPE.RHAND );
			}
			else 
			{
				avatar.Wear( lHandPrefab[2], PARTS_TYPE.LHAND );
				avatar.Wear( rHandPrefab[0], PARTS_TYPE.RHAND );
			}
		}

		private void SetCatcher()
		{
			// Catchers use body prefabs shifted by 2, so body type value 1 selects bodyPrefabs[3].
			avatar.Wear( bodyPrefabs[2 + (int)bodyType], PARTS_TYPE.BODY );
			avatar.Wear( lHandPrefab[3], PARTS_TYPE.LHAND );
			avatar.Wear( rHandPrefab[0], PARTS_TYPE.RHAND );
		}

		private void SetRunner()
		{
			avatar.Wear( bodyPrefabs[(int)bodyType], PARTS_TYPE.BODY );
			avatar.Wear( lHandPrefab[0], PARTS_TYPE.LHAND );
			avatar.Wear( rHandPrefab[0], PARTS_TYPE.RHAND );
		}

		private void SetManager()
		{
			avatar.Wear( bodyPrefabs[(int)bodyType], PARTS_TYPE.BODY );
            avatar.Wear( lHandPrefab[0], PARTS_TYPE.LHAND );
			avatar.Wear( rHandPrefab[0], PARTS_TYPE.RHAND );
		}

		private void SetFielder()
		{
			avatar.Wear( bodyPrefabs[(int)bodyType], PARTS_TYPE.BODY );

			if( handType == HandType.RIGHT )
			{
				avatar.Wear( lHandPrefab[0], PARTS_TYPE.LHAND );
				avatar.Wear( rHandPrefab[2], PARTS_TYPE.RHAND );
			}
			else 
			{
				avatar.Wear( lHandPrefab[2], PARTS_TYPE.LHAND );
				avatar.Wear( rHandPrefab[0], PARTS_TYPE.RHAND );
			}
		}

		private GameObject GetFacePartsPrefab()
		{
			// Normal bodies index faces directly, and other bodies use an offset of 3. For
			// example, face value 1 on a non-normal body gives facePrefabs[4].
			return bodyType == CustomizeBodyType.NORMAL ? facePrefabs[(int)faceType] : facePrefabs[3 + (int)faceType];
		}

		private GameObject GetBodyPartsPrefab()
		{
			return type == CustomizeCharacterType.CATCHER ? bodyPrefabs[2 + (int)bodyType] : bodyPrefabs[(int)bodyType]; 
		}

		private GameObject GetArmPartsPrefab()
		{
			// Both arrays are indexed by body type, and the wristlet flag only chooses which array
			// is used.
			return equipWritlet ? writletPrefabs[(int)bodyType] : armPrefabs[(int)bodyType];
		}

		/// <summary>
		/// Returns the first special face prefab whose name equals the ID, and falls back to the
		/// regular face from GetFacePartsPrefab when none matches.
		/// </summary>
		private GameObject GetSpecialFacePartsPrefab(string specialFaceID)
		{
			GameObject tmp = null;
            for( int i = 0; i < specialFacePrefabs.Length; i++ )
			{
				if( specialFacePrefabs[i].name == specialFaceID )
				{
					tmp = specialFacePrefabs[i];
					break;
				}
			}

			if( tmp == null )
				tmp = GetFacePartsPrefab();

			return tmp;
		}

        /// <summary>
        /// Each helmet part is looked up by name anywhere under this object and switched on by
        /// role. A missing part only logs an error and is skipped.
        /// </summary>
        private void SetHelmat()
		{
			GameObject capObj = FindChild(gameObject, "cap");
			if ( capObj != null ) {
				capObj.SetActive(type == CustomizeCharacterType.PITCHER ||
					type == CustomizeCharacterType.FIELDER ||
					type == CustomizeCharacterType.MANAGER);
			} else Debug.LogError("not find cap obj!!!");


			GameObject helmetCatcherObj = FindChild(gameObject, "helmet_catcher");
			if ( helmetCatcherObj != null ) {
				helmetCatcherObj.SetActive(type == CustomizeCharacterType.CATCHER);
			} else Debug.LogError("not find helmet_catcher obj!!!");


			GameObject helmetEmblemObj = FindChild(gameObject, "helmet_emblem");

			if ( helmetEmblemObj != null ) {
				// The emblem texture is set even when the emblem is about to be hidden, using a 4
				// by 4 atlas.
				SetTextureHelmetEmblem(helmetEmblemObj, 4 ,4);
				helmetEmblemObj.SetActive(type == CustomizeCharacterType.BATTER ||
					type == CustomizeCharacterType.RUNNER);
			} else Debug.LogError("not find helmet_emblem obj!!!");

			GameObject helmetLObj = FindChild(gameObject, "helmet_L");
			if ( helmetLObj != null )
			{
				// 흙신은 홈유니폼일때 헬멧 색상 따로
				helmetLObj.GetComponent<Renderer>().material.SetTexture("_MainTex", (teamOrigin == TeamOrigin.HANSHIN_TIGERS && homeAway == HomeAway.HOME) ? helmatTex_HansinHome : helmatTex_Common);
				helmetLObj.GetComponent<Renderer>().material.SetColor("_Color", (teamOrigin == TeamOrigin.HANSHIN_TIGERS && homeAway == HomeAway.HOME) ? new Color32(255, 255, 255, 255) : teamOrigin.GetHelmetColor());

				// Batters and runners wear the left-side shell when right-handed and the
				// right-side shell when left-handed. Every other role hides both shells.
				if (type == CustomizeCharacterType.BATTER ||
					type == CustomizeCharacterType.RUNNER) {
					helmetLObj.SetActive(handType == HandType.RIGHT);
				}
				else {
					helmetLObj.SetActive(false);
				}
			} else Debug.LogError("not find helmet_L obj!!!");

			GameObject helmetRObj = FindChild(gameObject, "helmet_R");
			if ( helmetRObj != null ) {
				helmetRObj.GetComponent<Renderer>().material.SetTexture("_MainTex", (teamOrigin == TeamOrigin.HANSHIN_TIGERS && homeAway == HomeAway.HOME) ? helmatTex_HansinHome : helmatTex_Common);
				helmetRObj.GetComponent<Renderer>().material.SetColor("_Color", (teamOrigin == TeamOrigin.HANSHIN_TIGERS && homeAway == HomeAway.HOME) ? new Color32(255, 255, 255, 255) : teamOrigin.GetHelmetColor());
				if (type == CustomizeCharacterType.BATTER ||
					type == CustomizeCharacterType.RUNNER) {
					helmetRObj.SetActive(handType == HandType.LEFT);
				}
				else {
					helmetRObj.SetActive(false);
				}
			} else Debug.LogError("not find helmet_R obj!!!");

			GameObject maskCatcherObj = FindChild(gameObject, "mask_catcher");
			if ( maskCatcherObj != null ) {
				maskCatcherObj.SetActive(type == CustomizeCharacterType.CATCHER);
			} else Debug.LogError("not find mask_catcher obj!!!");
		}

        /// <summary>
        /// Bats are created only for batters and only once per hand. Each one is parented to that
        /// hand's bat socket, centred, rotated 90 degrees on X and left inactive.
        /// </summary>
        private void SetBat()		//set Bat of Hand
		{
			if ( type == CustomizeCharacterType.BATTER ) {
                GameObject leftHandObj = avatar.LeftBatHand.gameObject;
                if (leftHandObj != null) {
					if (batPrefab.Length > 0 && lhandBats == null) {
						lhandBats = new GameObject[batPrefab.Length];
						for (int i = 0; i < batPrefab.Length; ++i) {
							lhandBats[i] = GameObject.Instantiate(batPrefab[i]);
							lhandBats[i].transform.parent = leftHandObj.transform;
							lhandBats[i].transform.localPosition = Vector3.zero;
							lhandBats[i].transform.localEulerAngles = new Vector3(90,0,0);
							lhandBats[i].SetActive(false);
						}
					}
                }
                else
                    Debug.LogError("not find Bat_L_Socket obj!!!");

                GameObject rightHandObj = avatar.RightBatHand.gameObject;
                if (rightHandObj != null)
                {
					if (batPrefab.Length > 0 && rhandBats == null) {
						rhandBats = new GameObject[batPrefab.Length];
						for (int i = 0; i < batPrefab.Length; ++i) {
							rhandBats[i] = GameObject.Instantiate(batPrefab[i]);
							rhandBats[i].transform.parent =	rightHandObj.transform;
							rhandBats[i].transform.localPosition = Vector3.zero;
							rhandBats[i].transform.localEulerAngles = new Vector3(90,0,0);
							rhandBats[i].SetActive(false);
						}
					}
                }
                else
                    Debug.LogError("not find Bat_R_Socket obj!!!");
            }

			// Runs for every role, so a bat shown for an earlier batter setting is hidden when the
			// role changes.
			if ( curBat != null ) curBat.SetActive(false);
		}

		public void ShowCurrentBat(bool bShow)
		{
			if ( curBat != null )
				curBat.SetActive(bShow);
		}

		/// <summary>
		/// Clearing curBat makes ShowCurrentBat do nothing until SetBatter picks a new bat.
		/// </summary>
		public void HideAllBat() {
			if ( lhandBats != null )
				foreach ( GameObject _bat in lhandBats )
					_bat.SetActive(false);
			if ( rhandBats != null )
				foreach ( GameObject _bat in rhandBats )
					_bat.SetActive(false);
			curBat = null;
		}

        /// <summary>
        /// Catchers keep whatever front numbers their body has. For other roles all three variants
        /// are hidden first, and the team switch then turns on at most one. Teams not listed end up
        /// with no front number.
        /// </summary>
        private void SetFrontNumberObject()
        {
			if (type == CustomizeCharacterType.CATCHER)
				return;

			GameObject body = avatar.GetBodyParts();

			GameObject rderNumberFrontA = FindChild(body, "Number_frontA");
			GameObject rderNumberFrontB = FindChild(body, "Number_frontB");
			GameObject rderNumberFrontC = FindChild(body, "Number_frontC");

			rderNumberFrontA.SetActive(false);
			rderNumberFrontB.SetActive(false);
			rderNumberFrontC.SetActive(false);

			switch ( teamOrigin ) {
			case TeamOrigin.CHIBA_LOTTE_MARINES:// 	롯데
				rderNumberFrontA.SetActive(homeAway == HomeAway.HOME);
				rderNumberFrontB.SetActive(homeAway == HomeAway.AWAY);
				break;
			case TeamOrigin.CHUNICHI_DRAGONS:// 		중일
			case TeamOrigin.HANSHIN_TIGERS://		한신
			case TeamOrigin.HIROSHIMA_TOYO_CARP:// 	히로시마
			case TeamOrigin.YOKOHAMA_DENA_BAYSTARS:// 	베이스타
			case TeamOrigin.ORIX_BUFFALOES:// 		오릭스
			case TeamOrigin.TOHOKU_RAKUTEN_GOLDEN_EAGLES:// 	라쿠텐
				rderNumberFrontB.SetActive(true);
				break;
			case TeamOrigin.SAITAMA_SEIBU_LIONS:// 	세이브
				rderNumberFrontB.SetActive(homeAway == HomeAway.AWAY);
				break;
			case TeamOrigin.TOKYO_YAKULT_SWALLOWS:// 	야쿠르트
				rderNumberFrontC.SetActive(true);
				break;
			}
		}

		public void ShowUnHittableEffect(bool bShow)
		{
			unHittableEffect.SetActive(bShow);
		}

        protected void SetUniform()
        {
            // Every material instance whose name contains "Uniform", on any skinned mesh under
            // this object, gets the team's home or away uniform texture.
            var uniform = Valvador.SingletonMonoBehaviour<Valvador.ResourceLoader>.Instance.LoadFrom<Texture>("uniform", teamOrigin.GetUniformName( homeAway ) );
            var skinnedMeshRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();
            foreach (var v in skinnedMeshRenderers)
            {
                var m = v.materials;
                foreach (var o in m)
                {
                    if (o.name.Contains("Uniform"))
                        o.SetTexture("_MainTex", uniform);
                }
            }
        }

        /// <summary>
        /// Picks one tile of an atlas from the team value minus one, counting left to right and
        /// then top to bottom. For a team value of 6 on a 4 by 4 grid the index is 5, so u is 1 and
        /// v is 1. That gives an offset of (0.25, 0.5) and a scale of (0.25, 0.25).
        /// </summary>
        protected void SetTextureHelmetEmblem(GameObject helmetEemblem, int colCount, int rowCount)
		{
            int index = (int)teamOrigin - 1;

			// Size of every tile
			float tileSizeX = 1.0f / colCount;
			float tileSizeY = 1.0f / rowCount;
			Vector2 tileSize = new Vector2(tileSizeX, tileSizeY);

			// Calculate Index
			int u = index % colCount;
			int v = index / colCount;
			
			// Build texture offset
			float offsetX = (u) * tileSize.x;       
			float offsetY = (1.0f - tileSize.y - v * tileSize.y);
			Vector2 offset = new Vector2(offsetX, offsetY);

            GameObject emblemObj = helmetEemblem;


			// When helmet materials are assigned, the home or away value picks the material before
			// the offset and scale are applied to it.
			if (helmatMaterials != null) {
				int materialIndex = (int)homeAway;
				emblemObj.GetComponent<Renderer>().material = helmatMaterials[materialIndex];
			}
			emblemObj.GetComponent<Renderer>().material.SetTextureOffset("_MainTex", offset);
			emblemObj.GetComponent<Renderer>().material.SetTextureScale("_MainTex", tileSize);
		}

		/// <summary>
		/// Tries Transform.Find on the direct children first, then searches depth-first, stopping
		/// at the first child or descendant with that exact name. It returns null for a null source
		/// or when no match exists.
		/// </summary>
		private GameObject FindChild(GameObject source, string name)
		{
			if ( source == null )
				return null;

			Transform c = source.transform.Find( name );
			if ( c != null ) return c.gameObject;

			GameObject obj = null;
			foreach ( Transform child in source.transform )
            {
				if (null == child)
					continue;

				if (obj != null)
					break;
				
				if ( child.name == name ) {
					obj = child.gameObject;
					break;
				}

				obj = FindChild( child.gameObject, name );
            }

			return obj;
		}

		/// <summary>
		/// Gives this transform and all of its descendants the layer with the given name.
		/// </summary>
		private void ChangeLayersRecursively(Transform trans, string layerName)
		{
			trans.gameObject.layer = LayerMask.NameToLayer(layerName);
			
			foreach (Transform child in trans) {
				ChangeLayersRecursively(child, layerName);
			}
		}
	}
}
