/*
 * Drives the in-game baseball scene from an IngameState. Initialize configures the game, runner
 * activity and every on-field character's look, then resets players and umpires and builds player
 * simulators. Pitch paths come from the ball simulator using the current pitcher's form. PlayPitch
 * is a coroutine that animates one pitch with the catcher, batter, umpire, foul-ball and event
 * reactions, and it stores the pitch location in LastPitchLocation for BeginHitEffect to read
 * later. InitSimulator fills simulation parameters for batted balls or steals, and RunnerIndicator
 * maps simulated runners onto a small diamond each frame.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

namespace BRIDEREN {

	public static class IngameUtils {

		/// <summary>
		/// Stays null until the first GetManagerCustomizeSetting call, which fills it from the
		/// FieldManager table keyed by team origin and keeps it for later calls.
		/// </summary>
		static Dictionary<TeamOrigin,BRIDEREN.Ingame.Customize.Setting> managerCustomizeSetting = null;

		/// <summary>
		/// Depth along the pitch path where a hit-by-pitch ends; PlayPitch turns it into a time
		/// with GetTimeAtPositionZ.
		/// </summary>
		public const float HitByPitchZ = -0.5f;
		/// <summary>
		/// Extra wait after a pitch that ends the plate appearance with no batted ball and no
		/// steal.
		/// </summary>
		public const float EndOfPaDelay = 1f;

		/// <summary>
		/// Seconds the catcher keeps the ball after the catch outside the batter view, before any
		/// end-of-PA delay is added.
		/// </summary>
		public const float CatchedBallHideDelay = 1.2f;
		/// <summary>
		/// Fly and ground foul directions get a random sign so they go to either side, while the
		/// back foul uses 180 unchanged. GroundFoulAngle also serves as the grounder cutoff in
		/// PlayHitSound.
		/// </summary>
		public const float FlyFoulDirection = 60f;
		public const float FlyFoulSpeed = 130f;
		public const float FlyFoulAngle = 45f;
		public const float GroundFoulDirection = 48f;
		public const float GroundFoulSpeed = 120f;
		public const float GroundFoulAngle = 5f;
		public const float GroundBuntFoulSpeed = 60f;
		public const float GroundBuntFoulAngle = -30f;
		public const float BackFoulDirection = 180f;
		public const float BackFoulSpeed = 50f;
		public const float BackFoulAngle = 45f;

		/// <summary>
		/// On a pitchout the ball target sits this far outside the zone edge, and the catcher moves
		/// the same distance toward it.
		/// </summary>
		public const float PitchOutDistance = 0.5f;
		public const float PitchOutSpeed = 1f;

		/// <summary>
		/// Written by PlayPitch before its first yield; BeginHitEffect reads .Value, which throws
		/// if it is still null.
		/// </summary>
		public static Vector3? LastPitchLocation = null;
		public static BallMover LastPitchMover = null;

		static System.Action<TableReader> bdt;

		/// <summary>
		/// Consumes one table row in a fixed order: an int team origin, a body type, a back-number
		/// string, then a face type.
		/// </summary>
		private static BRIDEREN.Ingame.Customize.Setting ReadManagerCustomizeSetting(TableReader reader) {
			return new BRIDEREN.Ingame.Customize.Setting{
				type = BRIDEREN.Ingame.CustomizeCharacterType.MANAGER,
				teamOrigin = (TeamOrigin)reader.NextInt(),
				bodyType = reader.NextEnum<BRIDEREN.Ingame.CustomizeBodyType>(),
				backNumber = reader.NextString(),
				faceType = reader.NextEnum<BRIDEREN.Ingame.FaceType>(),
			};
		}

		/// <summary>
		/// Builds a new setting on each call, so the cached entries never carry a homeAway. When a
		/// team has no row, only type, origin and homeAway are set and the other fields keep their
		/// defaults.
		/// </summary>
		private static BRIDEREN.Ingame.Customize.Setting GetManagerCustomizeSetting(TeamOrigin teamOrigin, HomeAway homeAway) {
			if(managerCustomizeSetting == null) {
				managerCustomizeSetting = new Dictionary<TeamOrigin,BRIDEREN.Ingame.Customize.Setting>();
				TableReader.ReadAll("TextAsset/GameData/FieldManager", reader =>
				{
					var setting = ReadManagerCustomizeSetting(reader);
					// Dictionary.Add throws if the table lists the same team origin twice.
					managerCustomizeSetting.Add(setting.teamOrigin, setting);
				});
			}
			var result = new Ingame.Customize.Setting();
			result.type = Ingame.CustomizeCharacterType.MANAGER;
			result.teamOrigin = teamOrigin;
			result.homeAway = homeAway;
			if(managerCustomizeSetting.ContainsKey(teamOrigin)) {
				var setting = managerCustomizeSetting[teamOrigin];
				result.backNumber = setting.backNumber;
				result.bodyType = setting.bodyType;
				result.faceType = setting.faceType;
			}
			return result;
		}
		
		/// <summary>
		/// Hand side depends on the role. Six body types collapse to NORMAL or FAT, skin color
		/// picks the face type, and the back number is copied. A body type or skin color outside
		/// the switches leaves that field at its default.
		/// </summary>
		private static Ingame.Customize.Setting ToCustomizeSetting(PlayerOrigin playerOrign, Ingame.CustomizeCharacterType type, PitchHand pitchHand = PitchHand.RIGHT) {
			var result = new Ingame.Customize.Setting();
			result.type = type;
			if(type == Ingame.CustomizeCharacterType.BATTER) {
				// A switch hitter bats from the side opposite the pitcher's throwing hand.
				// Non-batter callers get the RIGHT default.
				if(playerOrign.hitHand == HitHand.SWITCH)
					result.handType = (pitchHand == PitchHand.RIGHT) ? Ingame.HandType.LEFT : Ingame.HandType.RIGHT;
				else
					result.handType = (playerOrign.hitHand == HitHand.RIGHT) ? Ingame.HandType.RIGHT : Ingame.HandType.LEFT;
			}
			else if(type == Ingame.CustomizeCharacterType.CATCHER) {
				// Catchers are always right-handed, whatever the origin data says.
				result.handType = Ingame.HandType.RIGHT;
			}
			else {
				// Pitchers, fielders and runners take their throwing hand.
				result.handType = (playerOrign.pitchHand == PitchHand.RIGHT) ? Ingame.HandType.RIGHT : Ingame.HandType.LEFT;
			}
			// For example, SMALL, NORMAL and TALL all become NORMAL, while TALLFAT becomes FAT.
			switch(playerOrign.bodyType) {
				case BodyType.SMALL:
				case BodyType.NORMAL:
				case BodyType.TALL:
					result.bodyType = Ingame.CustomizeBodyType.NORMAL;
					break;
				case BodyType.SMALLFAT:
				case BodyType.NORMALFAT:
				case BodyType.TALLFAT:
					result.bodyType = Ingame.CustomizeBodyType.FAT;
					break;
			}
			switch(playerOrign.skinColor) {
				case SkinColor.WHITE:
					result.faceType = Ingame.FaceType.WHITE;
					break;
				case SkinColor.YELLOW:
					result.faceType = Ingame.FaceType.YELLOW;
					break;
				case SkinColor.BLACK:
					result.faceType = Ingame.FaceType.BLACK;
					break;
			}
			
			result.backNumber = playerOrign.backNumber;
			return result;
		}
		
		/// <summary>
		/// The pitcher is set up first because a switch hitter's side depends on pitcher.pitchHand.
		/// The casts expect role P to return a PitcherPlayer and role BT a BatterPlayer; any other
		/// object throws InvalidCastException.
		/// </summary>
		public static void SetPitcherAndBatter(PlayerOrigin pitcher, PlayerOrigin batter) {
			var ingame = Ingame.MgrIngame.Instance;
			var pitcherSetting = ToCustomizeSetting(pitcher, Ingame.CustomizeCharacterType.PITCHER);
			var pitcherInstance = (Ingame.PitcherPlayer)ingame.CustomizePlayer(Ingame.PlayerRole.P, pitcherSetting);
			// When pitchForm is null, the pitcher instance keeps whatever form it already has.
			if(pitcher.pitchForm != null) {
				switch(pitcher.pitchForm) {
					case PitchForm.OVER:
						pitcherInstance.PitchForm = Ingame.PitcherPlayer.PitchForms.Over;
						break;
					case PitchForm.SIDE:
						pitcherInstance.PitchForm = Ingame.PitcherPlayer.PitchForms.Side;
						break;
					case PitchForm.UNDER:
						pitcherInstance.PitchForm = Ingame.PitcherPlayer.PitchForms.Under;
						break;
				}
			}
			
			var batterSetting = ToCustomizeSetting(batter, Ingame.CustomizeCharacterType.BATTER, pitcher.pitchHand);
			var batterInstance = (Ingame.BatterPlayer)ingame.CustomizePlayer(Ingame.PlayerRole.BT, batterSetting);
			// Every batter gets the open stance, whatever the origin data holds.
			batterInstance.HitForm = Ingame.BatterPlayer.HitForms.OpenStance;
		}

		/// <summary>
		/// Only occupied bases are restyled. Initialize deactivates the other runner roles.
		/// </summary>
		public static void CustomizeRunners(IngameState state) {
			if(state.IsRunnerExists(Runner.B1)) {
				CustomizePlayer(Ingame.CustomizeCharacterType.RUNNER, Ingame.PlayerRole.R1, state.GetRunner(Base.B1));
			}
			if(state.IsRunnerExists(Runner.B2)) {
				CustomizePlayer(Ingame.CustomizeCharacterType.RUNNER, Ingame.PlayerRole.R2, state.GetRunner(Base.B2));
			}
			if(state.IsRunnerExists(Runner.B3)) {
				CustomizePlayer(Ingame.CustomizeCharacterType.RUNNER, Ingame.PlayerRole.R3, state.GetRunner(Base.B3));
			}
		}

		/// <summary>
		/// The default RIGHT pitch hand only matters for batters, and batters never come through
		/// here.
		/// </summary>
		private static void CustomizePlayer(Ingame.CustomizeCharacterType type, Ingame.PlayerRole role, IngamePlayer player) {
			var setting = ToCustomizeSetting(player.PlayerOrigin, type);
			Ingame.MgrIngame.Instance.CustomizePlayer(role, setting);
		}

		/// <summary>
		/// Steps run in a fixed order: tactic, game sides, runner activity, pitcher and batter,
		/// catcher and fielders, manager, runners, umpires, then resets and view. Player simulators
		/// are created last, once every character is configured.
		/// </summary>
		public static void Initialize(IngameState state) {
			var ingame = Ingame.MgrIngame.Instance;
			var defenseTeam = state.DefenseLineup;
			var user = state.User;
			// The fielding tactic is applied only when the current plate appearance already has a
			// result.
			if(state.CurrentPA != null && state.CurrentPA.result != null) {
				ingame.SetFieldingPosition(state.CurrentPA.result.fieldingTactic.ToString());
			}
			
			ingame.SetGame(state.AwayLineup.PreferedTeam, state.HomeLineup.PreferedTeam, state.Offense, user);

			ingame.SetPlayerActive(Ingame.PlayerRole.R1, state.IsRunnerExists(Runner.B1));
			ingame.SetPlayerActive(Ingame.PlayerRole.R2, state.IsRunnerExists(Runner.B2));
			ingame.SetPlayerActive(Ingame.PlayerRole.R3, state.IsRunnerExists(Runner.B3));

			SetPitcherAndBatter(state.Pitcher.PlayerOrigin, state.Batter.PlayerOrigin);

			CustomizePlayer(Ingame.CustomizeCharacterType.CATCHER, Ingame.PlayerRole.C, defenseTeam.FindPlayer(IngamePosition.C));
			CustomizePlayer(Ingame.CustomizeCharacterType.FIELDER, Ingame.PlayerRole.B1, defenseTeam.FindPlayer(IngamePosition.B1));
			CustomizePlayer(Ingame.CustomizeCharacterType.FIELDER, Ingame.PlayerRole.B2, defenseTeam.FindPlayer(IngamePosition.B2));
			CustomizePlayer(Ingame.CustomizeCharacterType.FIELDER, Ingame.PlayerRole.B3, defenseTeam.FindPlayer(IngamePosition.B3));
			CustomizePlayer(Ingame.CustomizeCharacterType.FIELDER, Ingame.PlayerRole.SS, defenseTeam.FindPlayer(IngamePosition.SS));
			CustomizePlayer(Ingame.CustomizeCharacterType.FIELDER, Ingame.PlayerRole.LF, defenseTeam.FindPlayer(IngamePosition.LF));
			CustomizePlayer(Ingame.CustomizeCharacterType.FIELDER, Ingame.PlayerRole.CF, defenseTeam.FindPlayer(IngamePosition.CF));
			CustomizePlayer(Ingame.CustomizeCharacterType.FIELDER, Ingame.PlayerRole.RF, defenseTeam.FindPlayer(IngamePosition.RF));
			
			// Picks the defending team's manager: the away preferred team when Defense is AWAY,
			// otherwise the home one.
			ingame.CustomizePlayer(Ingame.PlayerRole.FM, GetManagerCustomizeSetting(state.Defense == HomeAway.AWAY ? state.AwayLineup.PreferedTeam : state.HomeLineup.PreferedTeam, state.Defense));

			CustomizeRunners(state);

			ingame.SetUmpireActive(Ingame.UmpireRole.HOME, true);
			ingame.SetUmpireActive(Ingame.UmpireRole.B1, true);
			ingame.SetUmpireActive(Ingame.UmpireRole.B2, true);
			ingame.SetUmpireActive(Ingame.UmpireRole.B3, true);
			
			ingame.Batter.IsSkipBattingRoutine = false;

			// The manager is styled above but hidden here.
			ingame.SetPlayerActive(Ingame.PlayerRole.FM, false);

			ingame.ResetPlayers();
			
			ingame.ResetUmpires();

			// The view follows the user's side, so a user on offense gets the batter view.
			ingame.ViewType = (user == state.Offense) ? Ingame.IngameViewType.BATTER : Ingame.IngameViewType.PITCHER;

			Ingame.IngameSimulator.Instance.CreatePlayerSimulators();
		}

		/// <summary>
		/// With center the zone center is used; otherwise a random point in the zone is taken and
		/// flattened onto z = 0.
		/// </summary>
		public static Simulation.PitchedBallPath GetPitchedBallPath(Pitch pitch, bool center = false, float speed = 0, float timeScale = 1f) {
			Vector3 location;
			if(center) {
				location = PitchLocationUtils.Center(pitch.location);
			}
			else {
				var randomLocation = PitchLocationUtils.Random(pitch.location);
				location = new Vector3(randomLocation.x, randomLocation.y, 0f);
			}
			return GetPitchedBallPath(pitch.pitchType, location, speed, timeScale);
		}

		/// <summary>
		/// With no location given, the pitch aims at the center of zone S4.
		/// </summary>
		public static Simulation.PitchedBallPath GetPitchedBallPath(PitchType pitchType, float speed = 0, float timeScale = 1f) {
			return GetPitchedBallPath(pitchType, PitchLocationUtils.Center(PitchLocation.S4), speed, timeScale);
		}

		/// <summary>
		/// Copies the pitcher instance's form into a PitchForm, with OVER as the fallback. The
		/// simulator gets a right-hand flag of !IsLeftHander.
		/// </summary>
		public static Simulation.PitchedBallPath GetPitchedBallPath(PitchType pitchType, Vector3 location, float speed = 0, float timeScale = 1f) {
			var pitcher = Ingame.MgrIngame.Instance.Pitcher;
			var pf = PitchForm.OVER;
			switch(pitcher.PitchForm) {
				case Ingame.PitcherPlayer.PitchForms.Over:
					pf = PitchForm.OVER;
					break;
				case Ingame.PitcherPlayer.PitchForms.Side:
					pf = PitchForm.SIDE;
					break;
				case Ingame.PitcherPlayer.PitchForms.Under:
					pf = PitchForm.UNDER;
					break;
			}
			return Ingame.IngameSimulator.Instance.BallSimulator.Pitch(pf, pitchType, string.Empty, !pitcher.IsLeftHander, location, speed, timeScale);
		}

		/// <summary>
		/// Finds when the pitch reaches depth z and uses the ball's position at that time as the
		/// contact point for the hit.
		/// </summary>
		public static Simulation.BattedBallPath GetBattedBallPath(Simulation.PitchedBallPath pitch, float z, float direction, float launchSpeed, float launchAngle) {
			var t = pitch.GetTimeAtPositionZ(z);
			var p = pitch.GetPositionAtTime(t);
			return Ingame.IngameSimulator.Instance.BallSimulator.Hit(p, direction, launchSpeed, launchAngle);
		}

		/// <summary>
		/// Cases are tested in order: bunt, angle under 5 for a grounder, under 12 for a liner,
		/// barrel rate under 0.8 with distance under 90 for a fly, otherwise long or homerun at a
		/// rate of 0.9. For example, angle 25, rate 0.85 and distance 100 skip the fly case and
		/// play HIT_OUTFIELD_LONG.
		/// </summary>
		public static void PlayHitSound(Simulation.BattedBallPath battedBall, bool playHitSound = true, params string[] yellSounds) {
			string sound = string.Empty;
			var rate = battedBall.BarreledBallRate;
			var distance = battedBall.FlightDistance;
			if(battedBall.IsBunt)
				sound = "HIT_BUNT";
			else if(battedBall.Angle < GroundFoulAngle)
				sound = "HIT_GROUNDER";
			else if(battedBall.Angle < 12f)
				sound = "HIT_LINEDRIVE";
			else if(rate < 0.8f && distance < 90f)
				sound = "HIT_OUTFIELD_FLY";
			else {
				sound = (rate < 0.9f) ? "HIT_OUTFIELD_LONG" : "HIT_HOMERUN";
				// Yells play only in the long and homerun branch, when the fence is at most 5 past
				// the flight distance. For example, a fence at 100 and a flight of 96 gives 100 ≤
				// 101, so a yell plays.
				if(yellSounds.Length > 0 && battedBall.FenceDistance <= distance + 5f)
					SoundManager.Instance.PlayRandomSound(yellSounds);
			}
			if(playHitSound)
				SoundManager.Instance.PlaySoundByKey(sound);
		}

		/// <summary>
		/// The effect scale is linear in barrel rate: 0 gives 0.8, 0.5 gives 1.0 and 1.0 gives 1.2.
		/// The camera key joins LHB or RHB with num, for example RHB1.
		/// </summary>
		static void BeginHitEffect(Simulation.BattedBallPath battedBallPath, int num) {
			var ingame = Ingame.MgrIngame.Instance;
			var batter = ingame.Batter;
			bool lefty = batter.IsLeftHander;
			var scale = (battedBallPath.BarreledBallRate - 0.5f) * 0.4f + 1f;
			ingame.ShowHitEffect(LastPitchLocation.Value, scale);
			ingame.ResetScreenCamera(string.Format("{0}{1}", lefty ? "LHB" : "RHB", num));
			ingame.CameraShaker.Play("powerhit");
			PlayHitSound(battedBallPath);
		}

		/// <summary>
		/// Waits 0.5 s, then plays the batter's walk, the umpire's call and the BaseOnBalls event.
		/// </summary>
		public static IEnumerator PlayIBB() {
			var ingame = Ingame.MgrIngame.Instance;
			var pitcher = ingame.Pitcher;
			var umpire = ingame.GetUmpire(Ingame.UmpireRole.HOME);
			var batter = ingame.Batter;
			
			float waitTime = 0.5f;

			yield return new WaitForSeconds(waitTime);
			
			batter.IBB();
			
			umpire.CallBaseOnBalls();
			
			ingame.FireEvent(Ingame.IngameEvents.BaseOnBalls);
			
			var runner1 = ingame.GetPlayer(Ingame.PlayerRole.R1);
			var runner2 = ingame.GetPlayer(Ingame.PlayerRole.R2);
			var runner3 = ingame.GetPlayer(Ingame.PlayerRole.R3);
			// Score1 fires only when all three runner objects exist and are active, because a walk
			// with the bases loaded forces in a run.
			if(runner1 != null && runner1.gameObject.activeSelf && runner2 != null && runner2.gameObject.activeSelf && runner3 != null && runner3.gameObject.activeSelf)
				ingame.FireEvent(Ingame.IngameEvents.Score1);
		}

		/// <summary>
		/// Sequence: choose the location, build the path, shift its times by the windup, schedule
		/// the catcher and batter, launch the ball, wait until endTime, then play the optional
		/// repeat-swing replay, foul flight, calls and events, any end-of-PA delay, and finally
		/// NextPitch.
		/// </summary>
		public static IEnumerator PlayPitch(Pitch pitch, PitchResult pitchResult, PaResultCode resultCode = PaResultCode.NONE, bool stealBase = false, Simulation.BattedBallPath battedBallPath = null, System.Action<float> onPitch = null, System.Action<Pitch, Vector3> onPitchEnd = null, bool isRepeatSwing = false) {
			var ingame = Ingame.MgrIngame.Instance;
			var pitcher = ingame.Pitcher;
			var catcher = ingame.Catcher;
			var batter = ingame.Batter;
			var umpire = ingame.GetUmpire(Ingame.UmpireRole.HOME);
			bool isBatterView = ingame.ViewType == Ingame.IngameViewType.BATTER;

			Vector3 location;
			// A swinging strike on a ball-zone pitch uses a random corner of that zone. Each of B0
			// to B7 gets its own x/y sign pair, covering the eight pairs other than (0,0).
			if(pitchResult == PitchResult.SWINGING_S && PitchLocationUtils.IsBall(pitch.location)) {
				switch(pitch.location) {
					case PitchLocation.B0:
						location = (Vector3)PitchLocationUtils.RandomCorner(pitch.location, -1, -1);
						break;
					case PitchLocation.B1:
						location = (Vector3)PitchLocationUtils.RandomCorner(pitch.location, 0, -1);
						break;
					case PitchLocation.B2:
						location = (Vector3)PitchLocationUtils.RandomCorner(pitch.location, 1, -1);
						break;
					case PitchLocation.B3:
						location = (Vector3)PitchLocationUtils.RandomCorner(pitch.location, -1, 0);
						break;
					case PitchLocation.B4:
						location = (Vector3)PitchLocationUtils.RandomCorner(pitch.location, 1, 0);
						break;
					case PitchLocation.B5:
						location = (Vector3)PitchLocationUtils.RandomCorner(pitch.location, -1, 1);
						break;
					case PitchLocation.B6:
						location = (Vector3)PitchLocationUtils.RandomCorner(pitch.location, 0, 1);
						break;
					case PitchLocation.B7:
						location = (Vector3)PitchLocationUtils.RandomCorner(pitch.location, 1, 1);
						break;
					default:
						location = (Vector3)PitchLocationUtils.Random(pitch.location);
						break;
				}
			}
			else if(pitchResult == PitchResult.PITCHOUT) {
				// B0 sends the pitchout to the right and every other location to the left. The
				// target is at the zone rect's top edge, PitchOutDistance beyond the side edge.
				var direction = pitch.location == PitchLocation.B0 ? Vector3.right : Vector3.left;
				var rect = PitchLocationUtils.GetRect(pitch.location);
				if(direction.x > 0) {
					location = (Vector3)new Vector2(rect.xMax + PitchOutDistance, rect.yMax);
				}
				else {
					location = (Vector3)new Vector2(rect.xMin - PitchOutDistance, rect.yMax);
				}
				var mover = catcher.GetComponent<PlayerMover>();
				// The PlayerMover is added only when missing, so later pitchouts reuse it.
				if (mover == null) mover = catcher.gameObject.AddComponent<PlayerMover>();
				mover.Init();
				mover.Move(direction * PitchOutSpeed, Vector3.zero, PitchOutDistance);
				mover.Play();
			}
			else {
				location = (Vector3)PitchLocationUtils.Random(pitch.location);
			}
			
			var pitchTime = pitcher.PitchTime;
			var path = GetPitchedBallPath(pitch.pitchType, location, pitch.velocity, 1f);
			// The batter view uses the path's own CatchTime; other views use the time the ball
			// reaches the catcher's MeatPosition depth.
			float catchTime = isBatterView ? path.CatchTime : path.GetTimeAtPositionZ(catcher.MeatPosition.z);
			var catchPosition = path.GetPositionAtTime(catchTime);
			var homeTime = path.BaseTime;
			
			bool batted = PitchResultUtils.IsBatted(pitchResult);
			bool isSO = resultCode == PaResultCode.SO;
			bool isBB = resultCode == PaResultCode.BB || resultCode == PaResultCode.IBB;
			bool catched = PitchResultUtils.IsCatchedByCatcher(pitchResult);
			Simulation.BattedBallPath hitPath = null;
			
			// Stored before any yield so the value is available while the pitch plays.
			LastPitchLocation = location;
			// Path times count from release; adding pitchTime makes them count from the start of
			// the windup. For example, pitchTime 1.2 and BaseTime 0.45 give homeTime 1.65.
			homeTime += pitchTime;
			catchTime += pitchTime;
			
			ingame.SetUmpireInplay(true);

			pitcher.Pitch();

			float endTime;
			// Caught pitches end at the catch; other pitches end when the ball crosses home, and
			// the catcher only attempts the catch.
			if(catched) {
				endTime = catchTime;
				catcher.CatchAtTime(catchTime, catchPosition, batted);
			}
			else {
				endTime = homeTime;
				catcher.TryCatchAtTime(catchTime, catchPosition, batted);
			}
				
			switch(pitchResult) {
				case PitchResult.B:
				case PitchResult.PITCHOUT:
				case PitchResult.INTENTIONAL_B:
				case PitchResult.LOOKING_S:
					batter.Looking(catchTime, isSO, isBB);
					break;
				case PitchResult.HBP:
					// A hit-by-pitch ends earlier, when the ball reaches HitByPitchZ, with
					// pitchTime added.
					endTime = pitchTime + path.GetTimeAtPositionZ(HitByPitchZ);
					batter.HitByPitch(endTime);
					break;
				case PitchResult.SWINGING_S:
					batter.SwingMiss(catchTime, location, isSO);
					break;
				case PitchResult.INPLAY:
					if(isRepeatSwing)
						batter.Swing(homeTime, location, true, true);
					else if(battedBallPath == null)
						batter.Swing(homeTime, location, false);
					else
						batter.Swing(homeTime, location, battedBallPath.IsPowerBatting);
					break;
				case PitchResult.F_FOUL:
					// The fly foul goes to -60 or +60 at random.
					hitPath = Ingame.IngameSimulator.Instance.BallSimulator.Hit(location, ((Random.value < 0.5f) ? -1 : 1) * FlyFoulDirection, FlyFoulSpeed, FlyFoulAngle);
					batter.SwingFoul(homeTime, location);
					break;
				case PitchResult.G_FOUL:
					// One roll decides both branches. floor(rand·3) equals 1 for rand in [1/3,
					// 2/3), which gives a back foul. Otherwise rand under 1/3 gives -48 and rand
					// of 2/3 or more gives +48.
					var rand = Random.value;
					if(Mathf.FloorToInt(rand * 3f) == 1) {
						hitPath = Ingame.IngameSimulator.Instance.BallSimulator.Hit(location, BackFoulDirection, BackFoulSpeed, BackFoulAngle);
					}
					else {
						hitPath = Ingame.IngameSimulator.Instance.BallSimulator.Hit(location, ((rand < 0.5f) ? -1 : 1) * GroundFoulDirection, GroundFoulSpeed, GroundFoulAngle);
					}
					batter.SwingFoul(homeTime, location);
					break;
				case PitchResult.BUNT_FOUL:
					hitPath = Ingame.IngameSimulator.Instance.BallSimulator.Hit(location, ((Random.value < 0.5f) ? -1 : 1) * GroundFoulDirection, GroundBuntFoulSpeed, GroundBuntFoulAngle);
					// Flags the foul as a bunt, so PlayHitSound on this path would pick HIT_BUNT.
					hitPath.IsBunt = true;
					batter.BuntFoul(homeTime, location);
					break;
				case PitchResult.BUNT_INPLAY:
					batter.Bunt(homeTime, location);
					break;
				case PitchResult.BUNT_MISS:
					batter.BuntMiss(homeTime);
					break;
				case PitchResult.BUNT_B:
					batter.BuntLooking(catchTime, false, isBB);
					break;
				case PitchResult.BUNT_LOOKING_S:
					batter.BuntLooking(catchTime, isSO, false);
					break;
			}
			
			// The batting routine is skipped only while the plate appearance continues.
			batter.IsSkipBattingRoutine = resultCode == PaResultCode.NONE;

			// For example, a called third strike with no steal waits an extra 1 s, while an
			// in-play result waits 0.
			var additionalDelay = resultCode != PaResultCode.NONE && !batted && !stealBase ? EndOfPaDelay : 0f;

			var ball = Ingame.MgrIngame.Instance.NextBall();
			var ballMover = ball.Mover;
			Ingame.Ball.LastPitch = ball;
			// The pitcher holds the ball until release, then the ball follows the path for endTime
			// minus pitchTime.
			ballMover.CatchBy(pitcher, pitchTime, false);
			ballMover.AddPath(path, endTime - pitchTime, 1f);
			if(catched) {
				// In the batter view the catcher takes the ball as the path ends; other views wait
				// 1.2 s plus any end-of-PA delay.
				var wait = isBatterView ? 0f : CatchedBallHideDelay + additionalDelay;
				ballMover.CatchBy(catcher, ballMover.Duration + wait);
			}
			
			ballMover.Play();

			if(onPitch != null)
				onPitch(endTime);

			// The two waits add up to endTime. The pitch camera starts 0.3 s before release.
			if(ingame.IsScreenCameraActive) {
				var wait = pitchTime - 0.3f;
				yield return new WaitForSeconds(wait);
				ingame.Cameraworks.PlayRandomPitch(ballMover, pitchResult);
				yield return new WaitForSeconds(endTime - wait);
			}
			else {
				yield return new WaitForSeconds(endTime);
			}

			if(Ingame.Ball.LastPitch = ball) {
				Ingame.Ball.LastPitch = null;
			}

			// The callback receives the original pitch and the location actually used.
			if(onPitchEnd != null) {
                onPitchEnd(pitch, location);
			}
			
			// Replay for a repeat swing: the camera and ball stop, player and umpire speeds drop
			// to 0, and two hit effects play 0.5 s apart with a swing reset after each. Speeds
			// then return to 1. This relies on a non-null battedBallPath.
			if(isRepeatSwing) {
				ingame.Cameraworks.Stop();
				ingame.ShowScreenCameraEffect(1.6f);
				ballMover.Stop();
				ingame.SetPlayerSpeed(0f, batter);
				ingame.SetUmpireSpeed(0f);
				BeginHitEffect(battedBallPath, 1);
				yield return new WaitForSeconds(0.43f);
				batter.ResetSwing(true);
				yield return new WaitForSeconds(0.07f);
				BeginHitEffect(battedBallPath, 2);
				yield return new WaitForSeconds(0.43f);
				batter.ResetSwing(false);
				yield return new WaitForSeconds(0.07f);
				ingame.ResetScreenCamera(batter.IsLeftHander ? "LHB3" : "RHB3");
				ingame.SetPlayerSpeed(1f, batter);
				ingame.SetUmpireSpeed(1f);
			}
			
			// The Fastball and Offspeed events fire only for pitches the catcher caught.
			if(catched) {
				if(PitchTypeUtils.IsFastball(pitch.pitchType))
					ingame.FireEvent(Ingame.IngameEvents.Fastball);
				else
					ingame.FireEvent(Ingame.IngameEvents.Offspeed);
			}
			
			// For a foul, the pitched ball stops and a fresh ball flies the foul path.
			if(hitPath != null) {
				ballMover.Stop();

				ball = Ingame.MgrIngame.Instance.NextBall();
				ballMover = ball.Mover;
				ballMover.AddPath(hitPath, 1f);
				ballMover.Play();
			}
			
			// Calls come after the ball arrives. Strike and foul calls are left out on a
			// strikeout, which is handled below.
			switch(pitchResult) {
				case PitchResult.B:
				case PitchResult.PITCHOUT:
				case PitchResult.INTENTIONAL_B:
				case PitchResult.BUNT_B:
					if(isBB) {
						umpire.CallBaseOnBalls();
						pitcher.PoseHomerun();
						ingame.FireEvent(Ingame.IngameEvents.BaseOnBalls);
					}
					else {
						umpire.CallBall();
						ingame.FireEvent(Ingame.IngameEvents.Ball);
					}
					break;
				case PitchResult.HBP:
					umpire.CallHitByPitch();
					pitcher.PoseHomerun();
					ingame.FireEvent(Ingame.IngameEvents.HitByPitch);
					break;
				case PitchResult.LOOKING_S:
				case PitchResult.SWINGING_S:
				case PitchResult.BUNT_MISS:
				case PitchResult.BUNT_LOOKING_S:
					if(!isSO) {
						umpire.CallStrike();
						ingame.FireEvent(Ingame.IngameEvents.Strike);
					}
					break;
				case PitchResult.G_FOUL:
				case PitchResult.F_FOUL:
				case PitchResult.BUNT_FOUL:
					if(!isSO) {
						umpire.CallFoul();
						ingame.FireEvent(Ingame.IngameEvents.Foul);
					}
					break;
				case PitchResult.INPLAY:
				case PitchResult.BUNT_INPLAY:
					ingame.FireEvent(Ingame.IngameEvents.Inplay);
					break;
			}
			
			if(isSO) {
				// A strikeout on a bunt foul is called as an out instead of a strikeout.
				if(pitchResult == PitchResult.BUNT_FOUL) {
					umpire.CallOut();
				}
				else {
					umpire.CallStrikeOut();
				}
				// The pitcher's pose is skipped when a steal is under way.
				if(!stealBase) {
					pitcher.PoseFighting();
				}
				ingame.FireEvent(Ingame.IngameEvents.StrikeOut);
			}
			
			// Uses the same bases-loaded check as PlayIBB, for walks and hit batters.
			if(isBB || pitchResult == PitchResult.HBP) {
				var runner1 = ingame.GetPlayer(Ingame.PlayerRole.R1);
				var runner2 = ingame.GetPlayer(Ingame.PlayerRole.R2);
				var runner3 = ingame.GetPlayer(Ingame.PlayerRole.R3);
				if(runner1 != null && runner1.gameObject.activeSelf && runner2 != null && runner2.gameObject.activeSelf && runner3 != null && runner3.gameObject.activeSelf)
					ingame.FireEvent(Ingame.IngameEvents.Score1);
			}
			
			if(additionalDelay > 0f) {
				yield return new WaitForSeconds(additionalDelay);
			}

			// NextPitch runs only after any end-of-PA delay has finished.
			pitcher.NextPitch();
		}
		
		/// <summary>
		/// Returns null unless there is a batted ball or the non-PA result is a stolen base.
		/// Walk-off runs are set only when the home team bats in inning 9 or later.
		/// </summary>
		public static Simulation.BattedBallPath InitSimulator(IngameState ingameState, PaResult result) {
			BattedBall bb = result.batting == null ? null : result.batting.battedBall;
			if(bb != null || result.nonPa == NonPaResultCode.SB) {
				var param = new BRIDEREN.Ingame.SimulationParameters();
				param.outCount = ingameState.Outs;
				param.runner1B = ingameState.IsRunnerExists(Runner.B1);
				param.runner2B = ingameState.IsRunnerExists(Runner.B2);
				param.runner3B = ingameState.IsRunnerExists(Runner.B3);
				param.walkOffScore = 0;
				if(ingameState.Inning >= 9 && ingameState.Offense == HomeAway.HOME) {
					int deficit = ingameState.HomeScore - ingameState.AwayScore;
					if(ingameState.CurrentPA != null) {
						// Scores from the current plate appearance's state take precedence over
						// the live state's scores.
						deficit = ingameState.CurrentPA.state.scores[(int)HomeAway.HOME] - ingameState.CurrentPA.state.scores[(int)HomeAway.AWAY];
					}
					// "deficit" is home minus away. For example, home 3, away 5 and two runners
					// give -2 + 2 ≥ 0, so walkOffScore = 1 + 2 = 3. With one runner the test fails
					// and it stays 0.
					if(deficit + RunnersUtils.GetRunnerCount(ingameState.Runners) >= 0) {
						param.walkOffScore = 1 - deficit;
						if(param.walkOffScore > RunnersUtils.GetRunnerCount(ingameState.Runners) +1) param.walkOffScore = 0;
					}
				}
				// Hit parameters are filled only for a batted ball; a steal alone leaves them at
				// their defaults.
				if(bb != null) {
					param.hitDirection = bb.direction;
					param.hitAngle = bb.launchAngle;
					param.hitSpeed = bb.launchSpeed;
					param.bunt = result.batting.swing == Swing.BUNT;
				}
				return BRIDEREN.Ingame.IngameSimulator.Instance.InitParameters(param, ingameState.CurrentPA);
			}
			else
				return null;
		}
		/// <summary>
		/// Returns base progress: the whole part is the segment's starting base and the fraction is
		/// how far the runner has gone along it. Slot 0 copies base 4, so segments 0→1 and 3→4
		/// touch the same point.
		/// </summary>
		private static float ConvertRunnerPosition(Vector3[] bases, Vector3 pos, int runnerBaseNumber) {
			float[] baseDistances = new float[5];
			int nearestBase = 0;
			float nearestDistance = float.MaxValue;
			for(int i = 1; i <= 4; i++) {
				baseDistances[i] = MathUtils.DistanceXZ(bases[i], pos);
				MathUtils.UpdateMin(ref nearestDistance, ref nearestBase, baseDistances[i], i);
			}
			baseDistances[0] = baseDistances[4];
			// A runner past a base's corner on both axes snaps to that base's number.
			if(pos.x <= bases[1].x && pos.z <= bases[1].z) return 1;
			if(pos.x >= bases[2].x && pos.z <= bases[2].z) return 2;
			if(pos.x >= bases[3].x && pos.z >= bases[3].z) return 3;
			if(pos.x <= bases[4].x && pos.z >= bases[4].z) return 4;
			int minId = nearestBase;
			// Picks the segment between the nearest base and whichever neighbor is closer. For
			// example, 10 from base 1 and 20 from base 2, with base 2 closer than slot 0, gives
			// 10/30 + 1 ≈ 1.33.
			if(nearestBase == 4) minId = (runnerBaseNumber > 0 || baseDistances[3] < baseDistances[1]) ? 3 : 0;
			else minId = baseDistances[nearestBase - 1] < baseDistances[nearestBase + 1] ? nearestBase - 1 : nearestBase;
			return baseDistances[minId] / (baseDistances[minId] + baseDistances[minId + 1]) + minId;
		}
		/// <summary>
		/// Needs at least four runner objects. Each frame it places icons on a unit diamond scaled
		/// by scale, and it ends once no runners are tracked or three outs are reached.
		/// </summary>
		public static IEnumerator RunnerIndicator(GameObject[] runnerGameObjects, float scale = 10f, GameObject runnerIndicatorRoot = null) {
			int remain = 0;
			var sim = Ingame.IngameSimulator.Instance;
			var runners = new Ingame.RunnerSimulator[4];
			var basePositions = new Vector3[5];
			float unlockTime = 0f;
			for(int i = 1; i <= 4; i++) {
				basePositions[i] = sim.GetBasePosition(i);
			}
			basePositions[0] = basePositions[4];
			for(int i = 0; i <= 3; i++) {
				runners[i] = sim.GetRunner(i);
				runnerGameObjects[i].SetActive(runners[i] != null);
				if(runners[i] != null) {
					remain++;
					// A runner in slot 0 sets a 1 s unlock; a batted ball raises this to its
					// flight time, and a home run never unlocks.
					if(i == 0) {
						unlockTime = 1f;
					}
				}
			}

			var ball = Ingame.IngameSimulator.Instance.CurrentBall;
			int outCount = Ingame.IngameSimulator.Instance.Parameters.outCount;
			if(ball != null) {
				var hit = ball.Mover.BattedBall;
				if(hit != null) {
					if(hit.IsHR) {
						unlockTime = float.MaxValue;
					}
					else {
						unlockTime = Mathf.Max(hit.FlightTime, unlockTime);
					}
				}
				else if(runners[0] != null) {
					runners[0] = null;
					runnerGameObjects[0].SetActive(false);
					remain--;
				}
			}

			int visible = remain;
			bool unlocked = unlockTime == 0f;
			if(runnerIndicatorRoot != null) {
				runnerIndicatorRoot.SetActive(unlocked);
			}

			while(remain > 0 && outCount < 3) {
				float maxBase = 4f;
				// Runners are walked from slot 3 down. maxBase keeps each trailing runner at least
				// 0.3 behind the one ahead of it.
				for(int i = 3; i >= 0 && outCount < 3; i--) {
					var runner = runners[i];
					if(runner != null) {
						var baseRunning = runner.CurrentBaseRunning;
						// A runner counts as out once its elapsed time reaches the scheduled out
						// time.
						bool outed = baseRunning != null && baseRunning.IsOut && runner.ElapsedTime >= baseRunning.OutTime;
						if(outed) outCount++;
						if(!unlocked) {
							if(runner.ElapsedTime >= unlockTime || outed) {
								unlocked = false;
								if(runnerIndicatorRoot != null) {
									runnerIndicatorRoot.SetActive(true);
								}
							}
						}
						// A runner with no base running, or one that is out, stops being tracked
						// and its icon is hidden.
						if(baseRunning == null || outed) {
							remain--;
							visible--;
							runners[i] = null;
							runnerGameObjects[i].SetActive(false);
						}
						else {
							float b = 0f;
							// Slot 0 stays at 0 for its first second. Before unlock, a runner
							// shows at most 0.7 past its starting base.
							if(i != 0 || runner.ElapsedTime >= 1f) {
								b = Mathf.Min(ConvertRunnerPosition(basePositions, runner.Position, i), maxBase);
								if(runner.ElapsedTime < unlockTime) {
									b = Mathf.Min(b, 0.7f + i);
								}
							}
							// A runner stops updating once it reaches its target base, or once the
							// target time passes when it stays put. Its icon is left where it is.
							if((baseRunning.TargetBaseNumber > i && b >= baseRunning.TargetBaseNumber) || (baseRunning.TargetBaseNumber == i && runner.ElapsedTime >= baseRunning.TargetBaseTime)) {
								runners[i] = null;
								remain--;
							}
							if(b >= 4f) {
								runnerGameObjects[i].SetActive(false);
								maxBase = 4f;
							}
							else {
								// Segments map onto the diamond. For example, b = 1.25 gives
								// segment 1 with d = 0.25, so the icon sits at (0.75, 1.25) times
								// scale.
								int bases = Mathf.FloorToInt(b);
								float d = b - bases;
								var pos = Vector3.zero;
								switch(bases) {
									case 0:
										pos.x =  d;
										pos.y =  d;
										break;
									case 1:
										pos.x =  1f - d;
										pos.y =  1f + d;
										break;
									case 2:
										pos.x = -d;
										pos.y =  2f - d;
										break;
									case 3:
										pos.x = -1f + d;
										pos.y =  1f - d;
										break;
								}
								runnerGameObjects[i].transform.localPosition = pos * scale;
								maxBase = b - 0.3f;
							}
						}
					}
				}
				// At three outs every icon and the root are hidden.
				if(outCount == 3) {
					for(int i = 0; i <= 3; i++) {
						runnerGameObjects[i].SetActive(false);
					}
					visible = 0;
				}
				if(visible == 0 && runnerIndicatorRoot != null) {
					runnerIndicatorRoot.SetActive(false);
				}
				// Yields once per frame.
				yield return null;
			}
		}
	}
}
