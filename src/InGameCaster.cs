/*
 * Queues play-by-play voice lines for a baseball game and plays them one entry at a time through a
 * single looping coroutine. A table that maps each voice key to one or more clip file names is
 * loaded at initialization. Event methods such as OnBeginPA, OnHit, OnStealBase and OnStrikeOut
 * turn game and simulation results into keys and append Voices entries to the shared playing list,
 * either untimed or timed relative to the call. The Caster coroutine, started on enable, takes the
 * front entry, may drop it, waits for its timing, plays its clips in order and then removes it.
 * Init supplies the game state that OnBeginPA and the score comments in OnHit read.
 */
using Valvador;
using BRIDEREN;
using BRIDEREN.Ingame;
using static BRIDEREN.Ingame.FielderSimulator;
using static BRIDEREN.Ingame.RunnerSimulator;
using BRIDEREN.Simulation;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IngameCaster : SingletonMonoBehaviour<IngameCaster>
{
    /// <summary>
    /// Clips are loaded from this asset bundle, at resourcePath followed by the file name taken
    /// from the table.
    /// </summary>
    const string assetBundle = "sound";
    const string resourcePath = "Sound/voice/";

    IngameState ingameState;
    HomeAway playerTurn;

    /// <summary>
    /// One queued announcement whose keys play back to back as a unit. delay counts from when the
    /// entry reaches the front of the queue. waitUntil and cancelAfter are compared with Time.time,
    /// and 0 leaves them unset. A priority above 0 lets the entry be dropped when it would overrun
    /// a later entry of lower priority.
    /// </summary>
    class Voices
    {
        public float delay;
        public float waitUntil;
        public float cancelAfter;
        public List<string> keys;
        /// <summary>
        /// Pause in seconds after each clip that actually plays, including the last one.
        /// </summary>
        public float interval;
        public int priority;
    }
    /// <summary>
    /// FIFO queue: the event methods append to it and Caster consumes it. The front entry stays in
    /// the list while it plays.
    /// </summary>
    List<Voices> playing = new List<Voices>();
    /// <summary>
    /// Maps a voice key to its candidate clip file names, filled from the table at initialization;
    /// when a key appears twice, its last row wins.
    /// </summary>
    Dictionary<string, List<string>> voiceFiles = new Dictionary<string, List<string>>();

    /// <summary>
    /// True from the moment something is queued until the last entry has finished playing or been
    /// dropped.
    /// </summary>
    public bool IsPlaying {
        get {
            return playing.Count > 0;
        }
    }

    protected override void OnInitialize()
    {
        // Each row holds a key followed by a comma-separated list of file names.
        TableReader.ReadAll("TextAsset/ingameCaster", (reader) =>
        {
            voiceFiles[reader.NextString()] = reader.NextStringList(',');
        });
    }

    private void OnEnable()
    {
        // Each enable starts a fresh Caster, which reads the SFX switch and sets up the audio
        // source again.
        StartCoroutine("Caster");
    }

    /// <summary>
    /// Resolves a key to a clip. An empty or unknown key, or a key whose list is null or empty,
    /// yields null. With several files, one is picked at random on each call; the int overload of
    /// Random.Range excludes its upper bound, so any index from 0 to Count-1 can come out.
    /// </summary>
    private AudioClip GetVoiceClip(string name)
    {
        if (!string.IsNullOrEmpty(name)) {
            List<string> files;
            if (voiceFiles.TryGetValue(name, out files)) {
                string file = null;
                if (files != null) {
                    if (files.Count == 1) {
                        file = files[0];
                    } else if (files.Count > 1) {
                        file = files[Random.Range(0, files.Count)];
                    }
                }
                UnityEngine.Debug.LogFormat("-- CASTER : {0} -> {1}", name, file);
                if (!string.IsNullOrEmpty(file)) {
                    return ResourceLoader.Instance.LoadFrom<AudioClip>(assetBundle, resourcePath + file);
                }
            } else {
                UnityEngine.Debug.LogFormat("-- CASTER : {0} (Not Found)", name);
            }
        }
        return null;
    }

    /// <summary>
    /// Endless consumer loop. An entry is removed only after it has been played or skipped. When
    /// SFX is off, every queued entry is discarded without sound and without yielding, so the queue
    /// empties within the same frame.
    /// </summary>
    IEnumerator Caster()
    {
        SoundManager.Instance.SetListener();

        // An AudioSource already on the object is used as it is; only a newly added one gets these
        // settings, including the volume read once from SoundManager.
        AudioSource audioSource = gameObject.GetComponent<AudioSource>();
        if (audioSource == null) {
            audioSource = gameObject.AddComponent<AudioSource>();
            audioSource.priority = 50;
            audioSource.pitch = 1;
            audioSource.loop = false;
            audioSource.playOnAwake = false;
            audioSource.volume = SoundManager.Instance.sfxVolume;
        }

        // Read once per run of the coroutine, so a later change of the setting takes effect only
        // when Caster starts again.
        bool sfxEnabled = SoundManager.Instance.soundSFXState;
        while (true) {
            if (playing.Count > 0) {
                if (sfxEnabled) {
                    var v0 = playing[0];
                    // Clips are resolved before the skip check so that their lengths can be
                    // summed. Null clips count as zero length and are passed over during playback.
                    var clips = v0.keys.ConvertAll((k) => GetVoiceClip(k));
                    bool skip = false;
                    // Skip rule: an entry with priority above 0 (OnHit gives its throwing calls
                    // priority 1) yields when the next entry has a lower priority and a timed
                    // start that falls more than 0.1 s before this entry would finish. Example:
                    // one 1.2 s clip, waitUntil 3.0 and the time now 2.0 give timeEnd 4.2. A next
                    // entry due at 3.8 is below 4.1, so this entry is dropped. Entries from Play
                    // have waitUntil 0 and never cause a skip.
                    if (v0.priority > 0 && playing.Count > 1) {
                        var v1 = playing[1];
                        if (v1.priority < v0.priority) {
                            // Estimated duration: one interval between each pair of keys plus
                            // every clip length, counted from waitUntil or from now, whichever is
                            // later.
                            float length = v0.interval * (v0.keys.Count - 1);
                            clips.ForEach((c) => length += c == null ? 0 : c.length);
                            float timeEnd = Mathf.Max(v0.waitUntil, Time.time) + length;
                            if (v1.waitUntil > 0 && v1.waitUntil < timeEnd - 0.1f) {
                                skip = true;
                                foreach (string k in v0.keys) {
                                    UnityEngine.Debug.LogFormat("-- CASTER : SKIP [{0}] {1:0.0} sec over", k, timeEnd - v1.waitUntil);
                                }
                            }
                        }
                    }
                    // cancelAfter is compared with Time.time directly, so it acts as an absolute
                    // deadline, not a duration. It is checked when the entry reaches the front,
                    // before the waits below.
                    if ((!skip) && v0.cancelAfter > 0) {
                        skip = v0.cancelAfter < Time.time;
                    }
                    if (!skip) {
                        // delay is waited first, then any remaining time until waitUntil. If
                        // waitUntil has already passed by then, there is no extra wait.
                        if (v0.delay > 0) {
                            UnityEngine.Debug.LogFormat("-- CASTER : {0:0.0} sec delay", v0.delay);
                            yield return new WaitForSeconds(v0.delay);
                        }
                        if (v0.waitUntil > Time.time) {
                            UnityEngine.Debug.LogFormat("-- CASTER : wait for {0:0.0} sec", v0.waitUntil - Time.time);
                            yield return new WaitForSeconds(v0.waitUntil - Time.time);
                        }
                        // Clips play strictly in key order, each one only after the source has
                        // stopped. Null clips are skipped and add no interval.
                        foreach (AudioClip clip in clips) {
                            if (clip != null) {
                                audioSource.PlayOneShot(clip);
                                while (audioSource.isPlaying) {
                                    yield return null;
                                }
                                if (v0.interval > 0) {
                                    yield return new WaitForSeconds(v0.interval);
                                }
                            }
                        }
                    }
                }
                // Removed only after playback, so IsPlaying stays true throughout and entries
                // queued in the meantime wait their turn.
                playing.RemoveAt(0);
            } else {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Queues an untimed entry. It plays once the earlier entries are done, after delay seconds,
    /// unless Time.time has passed cancelAfter by the time it reaches the front.
    /// </summary>
    private void Play(List<string> keys, float interval = 0, float delay = 0, float cancelAfter = 0)
    {
        playing.Add(new Voices()
        {
            delay = delay,
            keys = keys,
            interval = interval,
            cancelAfter = cancelAfter
        });
    }

    /// <summary>
    /// Queues an entry timed relative to this call: waitUntil is now plus time, so a 2.0 s wait
    /// queued at 10.0 plays no earlier than 12.0. Entries still play in queue order, so a timed
    /// entry can start later than waitUntil when the entries ahead of it run long.
    /// </summary>
    private void PlayAfter(List<string> keys, float time, int priority=0)
    {
        playing.Add(new Voices()
        {
            keys = keys,
            waitUntil = Time.time + time,
            priority = priority,
        });
    }

    /// <summary>
    /// An empty key is dropped instead of queued.
    /// </summary>
    private void PlayAfter(string key, float time, int priority=0)
    {
        if (!string.IsNullOrEmpty(key)) {
            var keys = new List<string>();
            keys.Add(key);
            PlayAfter(keys, time, priority);
        }
    }
    
    /// <summary>
    /// Until this is called, ingameState is null. OnBeginPA then logs an exception and queues
    /// nothing, and OnHit treats both scores as 0.
    /// </summary>
    public void Init(IngameState ingameState, HomeAway playerTurn)
    {
        this.ingameState = ingameState;
        this.playerTurn = playerTurn;
    }

    /// <summary>
    /// Queues a single key that plays as soon as the queue reaches it, with the delay and cancel
    /// rules of the private overload.
    /// </summary>
    public void Play(string key, float delay = 0, float cancelAfter = 0)
    {
        if (!string.IsNullOrEmpty(key)) {
            var keys = new List<string>();
            keys.Add(key);
            Play(keys, 0, delay, cancelAfter);
        }
    }

    /// <summary>
    /// The target is the base after the most advanced runner: a runner on third means a steal of
    /// home; otherwise a runner on second means a steal of third; otherwise second. Example:
    /// runners on first and second give SB_B3. The attempt and target keys play immediately in that
    /// order, and the result call waits baseRunningTime after this call.
    /// </summary>
    public void OnStealBase(bool runner1b, bool runner2b, bool runner3b, bool isSafe, float baseRunningTime)
    {
        Base target = Base.B2;
        if (runner3b) {
            target = Base.H;
        } else if (runner2b) {
            target = Base.B3;
        }
        Play("ATTEMPT_SB");
        Play(string.Format("SB_{0}", target));
        PlayAfter(isSafe ? "CLOSE_SAFE" : "CLOSE_OUT", baseRunningTime);
    }

    public void OnStrikeOut(PitchType pitchType, PitchResult pitchResult)
    {
        // The key joins fastball or offspeed with the name of the pitch result.
        Play(string.Format("SO_{0}_{1}",
            PitchTypeUtils.IsFastball(pitchType) ? "FASTBALL" : "OFFSPEED",
            pitchResult));
    }

	public void OnPitch(PitchType pitchType, PitchResult pitchResult, PaResultCode resultCode, BattedBallPath hitPath, bool isPitchOut)
	{

	}

	/// <summary>
	/// First comment on contact, played immediately; the first match wins: a bunt, then a launch
	/// angle above 45, then a barreled rate above 0.8, otherwise a normal hit.
	/// </summary>
	void PlayHitComment(BattedBallPath hitPath)
	{
		if (hitPath.IsBunt) {
			Play("BUNT_HIT");
		} else if (hitPath.Angle > 45f) {
			Play("POPUP_HIT");
		} else if (hitPath.BarreledBallRate > 0.8f) {
			Play("BARRELED_HIT");
		} else {
			Play("NORMAL_HIT");
		}
	}

    /// <summary>
    /// Second comment for balls to the outfield or balls nobody catches. A low ball is called
    /// through the infield; a long airborne ball gets a flying call graded by its distance from the
    /// fence; a caught ball gets either a gap call or a plain fly-to-outfield call.
    /// </summary>
    void PlayOf2ndHitComment(SimulationParameters parameters, IngameSimulationResult result)
    {
        BattedBallPath hitPath = result.BallPath;
        float timeCatch = result.TimeCatch;

        const float timePass = 35f;
        const float heightHR = 2.5f;
        
        // The peak height from the 35 mark onward decides whether the ball is low enough for an
        // infield pass-through call, which is timed to the moment the ball passes 35 horizontally.
        float timeAt35 = hitPath.GetTimeAtDistanceXZ(timePass);
        float timeMaxHeight = hitPath.MaxHeightTimeAfter(timeAt35);
        float heightAt35 = hitPath.GetPositionAtTime(timeMaxHeight).y;
        float timeBallFlight = hitPath.FlightTime;
        float direction = hitPath.Direction;
        
        // Negative directions are on the third-base side: below -21 passes between third and
        // short, below 14 up the middle, otherwise between first and second.
        if (heightAt35 < heightHR && (hitPath.Direction >= -38f && hitPath.Direction < 38f)) {
            if (hitPath.Direction < -21f) {
                PlayAfter("PASS_THROUGH_3B_SS", timeAt35);
            } else if(hitPath.Direction < 14f) {
                PlayAfter("PASS_THROUGH_2B_SS", timeAt35);
            } else {
                PlayAfter("PASS_THROUGH_1B_2B", timeAt35);
            }
        } else if ((timeBallFlight > 2.5f && timeCatch > 2 && hitPath.Angle < 45f) || timeCatch <= 0) {
            // The last moment the ball is above height 2 during its flight. It falls back to the
            // landing time when there is none, and is replaced by the fence crossing time when the
            // ball is over the fence at that moment.
            float timeLast = hitPath.GetLastTimeOver(timeBallFlight, 2f);
            if (float.IsNaN(timeLast)) {
                timeLast = timeBallFlight;
            }
            if (hitPath.IsOverFenceAtTime(timeLast)) {
                timeLast = hitPath.OverFenceTime.Value;
            }
            float distanceFromCenter = MathUtils.DistanceXZ(hitPath.GetPositionAtTime(timeLast), Vector3.zero);
            // Example: a fence 100 from the origin and a point 93 from it give 7. A direction of
            // 45 then yields FLYING_DEEP_LINE, while a direction of 0 falls through to
            // FLYING_DEEP_CENTER.
            float distanceFromFence = hitPath.FenceDistance - distanceFromCenter;
            if (distanceFromFence <= 5f) {
                Play("FLYING_TO_FENCE");
            }else if (distanceFromFence <= 10f && (direction <= -43f || direction >= 43f)) {
                Play("FLYING_DEEP_LINE");
            }else if (distanceFromFence <= 20f) {
                if (direction <= -30f) {
                    Play("FLYING_DEEP_LEFT");

                } else if (direction <= -10f) {
                    Play("FLYING_DEEP");
                } else if (direction <= 10f) {
                    Play("FLYING_DEEP_CENTER");
                } else if (direction <= 30f) {
                    Play("FLYING_DEEP");
                } else {
                    Play("FLYING_DEEP_RIGHT");
                }
            } else {
                if (direction <= -44f) {
                    Play("FLYING_LEFT_LINE");
                } else if (direction <= -20f) {
                    Play("FLYING_LF");
                } else if (direction <= -10f) {
                    Play("FLYING_LF_CF");
                } else if (direction <= 10f) {
                    Play("FLYING_CF");
                } else if (direction <= 20f) {
                    Play("FLYING_RF_CF");
                } else if (direction < 44f) {
                    Play("FLYING_RF");
                } else {
                    Play("FLYING_RIGHT_LINE");
                }
            }
        } else {
            // A catch at least 90 from the origin in the -20..-10 or 10..20 band is called as
            // splitting the outfielders, timed to when the ball passes 70 horizontally.
            float distanceFromCenter = MathUtils.DistanceXZ(hitPath.GetPositionAtTime(timeCatch), Vector3.zero);
            if (distanceFromCenter >= 90f && direction >= -20f && direction <= -10f) {
                PlayAfter("PASS_THROUGH_LF_CF", hitPath.GetTimeAtDistanceXZ(70f));
            } else if (distanceFromCenter >= 90f && direction >= 10f && direction <= 20f) {
                PlayAfter("PASS_THROUGH_RF_CF", hitPath.GetTimeAtDistanceXZ(70f));
            } else {
                Play("FLY_TO_OF");
            }
        }
    }

    /// <summary>
    /// Result comment for balls to the outfield or uncaught: a home run, a fly out, a single or an
    /// extra-base hit.
    /// </summary>
    void PlayOfCatchComment(SimulationParameters parameters, IngameSimulationResult result)
    {
        BattedBallPath hitPath = result.BallPath;
        float timeCatch = result.TimeCatch;
        PlayerRole? fielder = result.BattedBallFielder;
        
        float direction = hitPath.Direction;
        bool flyout = fielder.HasValue && !hitPath.IsLandedAtTime(timeCatch);
        
        if (hitPath.IsHR) {
            // The HR key is the number of runners on base plus one, so it runs from HR_1 to HR_4.
            // A walk-off needs a positive walkOffScore no greater than the runs the homer brings
            // in. Example: runners on first and third bring in 3, so a walkOffScore of 2 queues
            // WALKOFF_HR and a walkOffScore of 0 queues HR_3.
            int onBaseRunner = (parameters.runner1B ? 1 : 0)
                + (parameters.runner2B ? 1 : 0)
                + (parameters.runner3B ? 1 : 0);
            if (parameters.walkOffScore > 0 && parameters.walkOffScore <= onBaseRunner + 1) {
                PlayAfter("WALKOFF_HR", hitPath.OverFenceTime.Value);
            } else {
                PlayAfter(string.Format("HR_{0}", onBaseRunner + 1), hitPath.OverFenceTime.Value);
            }
        } else if (flyout) {
            // Fair catches put the fielder's role in the key and foul catches use FFO; both are
            // timed to the catch.
            if (hitPath.IsFair) {
                PlayAfter(string.Format("AO_{0}", fielder.Value), timeCatch);
            } else {
                PlayAfter("FFO", timeCatch);
            }
        } else {
            // The batter-runner is BaseNumber 0. A batter stopping at first, or a ball fielded
            // within 90 of the origin, is called a single; anything else is an extra-base hit.
            BaseRunning runner0 = result.BaseRunnings.Find((br) => br.BaseNumber == 0);
            if (runner0.TargetBaseNumber == 1 || MathUtils.DistanceXZ(hitPath.GetPositionAtTime(timeCatch), Vector3.zero) <= 90f) {
                float time1B = hitPath.FlightTime;
                if (direction <= -20f) {
                    PlayAfter("H1_LF", time1B);
                } else if (direction <= -10f) {
                    PlayAfter("H1_LF_CF", time1B);
                } else if (direction <= 10f) {
                    PlayAfter("H1_CF", time1B);
                } else if (direction <= 20f) {
                    PlayAfter("H1_RF_CF", time1B);
                } else {
                    PlayAfter("H1_RF", time1B);
                }
            } else {
                float timeXbh = hitPath.FlightTime;
                if (hitPath.Collision == BallCollision.Fence) {
                    PlayAfter("XBH_FENCE_HIT", timeXbh);
                } else if (direction <= -30f) {
                    PlayAfter("XBH_LEFT", timeXbh);
                } else if (direction <= 30f) {
                    PlayAfter("XBH", timeXbh);
                } else {
                    PlayAfter("XBH_RIGHT", timeXbh);
                }
            }
        }
    }
    
    
    /// <summary>
    /// Second comment for infield fielders. OnHit routes here only when a non-outfield fielder
    /// exists, so fielder.Value always has a value. Bunts are commented on only when the pitcher
    /// fields them.
    /// </summary>
    void PlayIf2ndHitComment(SimulationParameters parameters, IngameSimulationResult result)
    {
        BattedBallPath hitPath = result.BallPath;
        float timeCatch = result.TimeCatch;
        PlayerRole? fielder = result.BattedBallFielder;
        
        float direction = hitPath.Direction;
        float angle = hitPath.Angle;
        bool flyout = fielder.HasValue && !hitPath.IsLandedAtTime(timeCatch);
        
        if (hitPath.IsBunt) {
            if (fielder.Value == PlayerRole.P) {
                Play("BUNT_TO_P");
            }
        } else if (flyout && angle <= 30) {
            Play("LINER");
        } else if (flyout) {
            Play("POP_FLY");
        } else {
            bool doublePlay = false;
            float timeBallFlight = hitPath.FlightTime;
            // A double play is assumed when there are two or more base fieldings and the first one
            // beat its runner.
            if (result.BaseFieldings.Count >= 2) {
                BaseFielding bf = result.BaseFieldings[0];
                if (bf.time < bf.baseRunningTime) {
                    doublePlay = true;
                }
            }
            if (doublePlay) {
                PlayAfter("GROUNDER_DP", timeBallFlight);
            } else if (direction >= -42f && direction <= -34f) {
                PlayAfter("GROUNDER_TO_FEILDER", timeBallFlight);
            } else if (direction >= -25f && direction <= -17f) {
                PlayAfter("GROUNDER_TO_FEILDER", timeBallFlight);
            } else if (direction >= 10f && direction <= 18f) {
                PlayAfter("GROUNDER_TO_FEILDER", timeBallFlight);
            } else if (direction >= 34f && direction <= 42f) {
                PlayAfter("GROUNDER_TO_FEILDER", timeBallFlight);
            } else {
                PlayAfter("GROUNDER", timeBallFlight);
            }
        }
    }

    /// <summary>
    /// Result comment for infield fielders: foul balls get FFO at the catch time, and fair air
    /// catches above 30 degrees name the catcher. Liners and grounders get nothing here.
    /// </summary>
    void PlayIfCatchComment(SimulationParameters parameters, IngameSimulationResult result)
    {
        BattedBallPath hitPath = result.BallPath;
        float timeCatch = result.TimeCatch;
        PlayerRole? fielder = result.BattedBallFielder;
        
        bool flyout = fielder.HasValue && !hitPath.IsLandedAtTime(timeCatch);

        if (!hitPath.IsFair) {
            PlayAfter("FFO", timeCatch);
        } else if (flyout && hitPath.Angle > 30) {
            PlayAfter(string.Format("CATCH_{0}", fielder.Value), timeCatch);
        }
    }

    /// <summary>
    /// Entry point for a batted ball. It queues the immediate hit comment, then the outfield or
    /// infield second and result comments. When a fielder handled the ball, it adds throw and
    /// out/safe calls for each base fielding, a HOME_IN call, and at most one closing comment at
    /// endTime. The closing comment is chosen in this order: walk-off, inside-the-park homer,
    /// double play, scoring, sacrifice bunt, liner out.
    /// </summary>
    public void OnHit(SimulationParameters parameters, IngameSimulationResult result, float endTime, int score)
    {
        BattedBallPath hitPath = result.BallPath;
        float timeCatch = result.TimeCatch;
        PlayerRole? fielder = result.BattedBallFielder;
        
        bool flyout = fielder.HasValue && !hitPath.IsLandedAtTime(timeCatch);
        // No fielder, as with a home run, is routed as an outfield ball.
        bool isOutfielder = !fielder.HasValue
            || fielder.Value == PlayerRole.LF
            || fielder.Value == PlayerRole.CF
            || fielder.Value == PlayerRole.RF;

        PlayHitComment(hitPath);

        if (isOutfielder) {
            PlayOf2ndHitComment(parameters, result);
            PlayOfCatchComment(parameters, result);
        } else {
            PlayIf2ndHitComment(parameters, result);
            PlayIfCatchComment(parameters, result);
        }
        // Without a fielder there are no throws and no closing comment.
        if (!fielder.HasValue) {
            return;
        }

        {
            // Throwing & OUT/SAFE/CLOSE_xxx
            float timeLast = timeCatch;
            // Tells whether the first predicted catcher is an infielder; the three-out test below
            // depends on it.
            bool isC2P = !result.CatchPredictions[0].Fielder.IsOutfielder;
            int outs = flyout ? 1 : 0;
            if (result.BaseFieldings != null) {
                foreach (var bf in result.BaseFieldings) {
                    Base bNextBase = ((Base)bf.baseNumber);
                    // Throw calls use priority 1, so Caster drops one if it would run into the
                    // next timed result call. A relay gets two calls: one to the relay 0.5 s after
                    // the previous event, and one to the base 0.5 s after the relay.
                    if (!bf.baseTouch) {
                        if (bf.relay) {
                            PlayAfter("THROWING_TO_RELAY", timeLast + 0.5f, 1);
                            PlayAfter(string.Format("THROWING_TO_{0}", bNextBase), bf.relayTime + 0.5f, 1);
                        } else {
                            PlayAfter(string.Format("THROWING_TO_{0}", bNextBase), timeLast + 0.5f, 1);
                        }
                    }
                    // Out when the fielding beat the runner. A margin under 0.2 s is called close.
                    // A tag play is timed to the runner's arrival and a force play to the fielding
                    // time. Example: fielding at 3.0 and the runner at 3.15 give CLOSE_OUT at 3.5.
                    if (bf.time < bf.baseRunningTime) {
                        if (bf.baseRunningTime - bf.time < 0.2f) {
                            PlayAfter("CLOSE_OUT", bf.time+0.5f);
                        } else {
                            PlayAfter(string.Format("OUT_{0}", bNextBase), (bf.tag ? bf.baseRunningTime : bf.time) + 0.5f);
                        }
                        ++outs;
                    } else if (result.HitBase == 1 && bNextBase == Base.B1) {
                        PlayAfter("IFH_SAFE", bf.baseRunningTime);
                    } else if (bf.time - bf.baseRunningTime < 0.2f) {
                        PlayAfter("CLOSE_SAFE", bf.time + 0.5f);
                    } else {
                        PlayAfter(string.Format("SAFE_{0}", bNextBase), bf.baseRunningTime);
                    }
                    // The next throw is timed from this fielding.
                    timeLast = bf.time;
                }
            }
            if (result.IsRelayEnd) {
                PlayAfter("THROWING_TO_RELAY", timeLast + 0.5f, 1);
            }
            

            // HOME_IN
            bool threeOuts = parameters.outCount + outs == 3 && (isC2P || (flyout && outs == 1));
            // threeOuts means this play ends the inning; it counts only when the first catcher is
            // an infielder or the only out is the fly catch, and it suppresses HOME_IN. Otherwise
            // the first runner who reaches home after the last fielding, with no fielding at home
            // (NaN), gets HOME_IN 0.5 s before arriving.
            if (result.BaseRunnings != null && !threeOuts) {
                foreach (var br in result.BaseRunnings) {
                    if (br.TargetBaseNumber == 4 && br.TargetBaseTime > timeLast && float.IsNaN(br.BaseFieldingTime)) {
                        PlayAfter("HOME_IN", br.TargetBaseTime - 0.5f);
                        break;
                    }
                }
            }

            // WALKOFF_HIT/IPHR/DOUBLE_PLAY
            if (parameters.walkOffScore > 0 && parameters.walkOffScore <= score) {
                // A positive walkOffScore no greater than this play's runs ends the game. Each
                // closing comment returns, so only one is ever queued.
                PlayAfter("WALKOFF_HIT", endTime);
                return;
            }
            // Inside-the-park home run: the batter-runner reached home and is not out.
            if (result.BaseRunnings != null
                    && result.BaseRunnings.Find((br) => br.BaseNumber == 0 && br.TargetBaseNumber == 4 && !br.IsOut) != null) {
                PlayAfter("IPHR", endTime);
                return;
            }
            // outs counts the fly catch plus every base fielding that beat its runner, so two outs
            // on an infield ball is a double play.
            if (outs == 2 && !isOutfielder) {
                PlayAfter("DOUBLE_PLAY", endTime);
                return;
            }

            // FIRST_SCORE/AHEAD_SCORE/CHASE_SCORE/SF/ADD_SCORE/TIE_SCORE
            if (score > 0) {
                // Totals come from the current PA state, with index 0 as away and 1 as home, and
                // are treated as the score before this play's runs. Without ingameState both stay
                // 0.
                int sumOffense = 0;
                int sumOther = 0;
                if (ingameState != null) {
                    sumOffense = ingameState.CurrentPA.state.scores[(ingameState.Offense == HomeAway.AWAY) ? 0 : 1];
                    sumOther = ingameState.CurrentPA.state.scores[(ingameState.Offense == HomeAway.HOME) ? 0 : 1];
                }

                // Example: with the offense at 2 and the other side at 3, and no sacrifice fly, a
                // score of 2 gives AHEAD_SCORE and a score of 1 gives TIE_SCORE; from 0-0 any run
                // gives FIRST_SCORE. With non-negative totals every case returns, so the checks
                // below run only when no run scored.
                if (flyout && outs == 1) {
                    PlayAfter("SF", endTime);
                    return;
                } else if (sumOffense + sumOther > 0 && sumOffense <= sumOther && sumOffense + score > sumOther) {
                    PlayAfter("AHEAD_SCORE", endTime);
                    return;
                } else if (sumOffense + score == sumOther) {
                    PlayAfter("TIE_SCORE", endTime);
                    return;
                } else if (sumOffense == 0 && sumOther == 0) {
                    PlayAfter("FIRST_SCORE", endTime);
                    return;
                } else if(sumOffense + score < sumOther) {
                    PlayAfter("CHASE_SCORE", endTime);
                    return;
                } else if(sumOffense > sumOther) {
                    PlayAfter("ADD_SCORE", endTime);
                    return;
                }
            }
            // Sacrifice bunt: exactly one out, no runner other than the batter out, and at least
            // one runner moved up.
            if (hitPath.IsBunt && !threeOuts && outs == 1) {
                bool popOut = false;
                int advance = 0;
                if (result.BaseRunnings != null) {
                    foreach (var br in result.BaseRunnings) {
                        if (br.IsOut) {
                            if (br.BaseNumber > 0) {
                                popOut = true;
                            }
                        } else if (br.TargetBaseNumber > br.BaseNumber) {
                            ++advance;
                        }
                    }
                }
                if (!popOut && advance > 0) {
                    // 犠打成功
                    PlayAfter("SH", endTime);
                    return;
                }
            }
            // Line out: an infielder catches a ball hit below 30 degrees in the air and there are
            // no base fieldings.
            if (flyout && !isOutfielder && hitPath.Angle < 30) {
                int errorCount = result.BaseFieldings == null ? 0 : result.BaseFieldings.Count;
                if (errorCount == 0) {
                    PlayAfter("LO", endTime);
                }
            }
        }
    }

    /// <summary>
    /// Builds one entry whose keys play back to back with no pauses: inning intro, outs, runners,
    /// the batter (pitcher view only) and the count. Keys with no table row resolve to null clips
    /// and are passed over silently. Any exception, such as one from a missing ingameState, is
    /// logged and nothing is queued.
    /// </summary>
    public void OnBeginPA()
    {
        try {
            List<string> keys = new List<string>();

            PaState paState = ingameState.CurrentPA.state;
            int scoreAway = ingameState.AwayLineScore.r;
            int scoreHome = ingameState.HomeLineScore.r;
            HomeAway offense = ingameState.Offense;
            int pa_num = paState.inningPaNum;
            int inning = ingameState.Inning;
            int outs = ingameState.Outs;
            Runners runners = ingameState.Runners;
            int battingOrder = ingameState.Batter.BattingOrder;
            int count_B = ingameState.B;
            int count_S = ingameState.S;

            string inningKey = null;

            // Special inning intros apply only to the first PA of an inning and are checked in
            // order, so the first match wins. Example: inning 9 with the home side batting while
            // trailing gives BEGIN_INNING_9_HOME_LAST_3_OUT. The fallback names the inning and the
            // side on offense.
            if (pa_num == 1) {
                if (inning == 3 && scoreAway == 0 && scoreHome == 0) {
                    // 3,0-0
                    inningKey = "BEGIN_INNING_3_SCORE_ALL_0";
                } else if (inning == 3 && (scoreAway >= 5 || scoreHome >= 5)) {
                    // 3,5-0,5-1,5-2,0-5,1-5,2-5
                    inningKey = "BEGIN_INNING_3_SCORE_GE_5";
                } else if (inning == 6 && scoreAway <= 2 && scoreHome <= 2) {
                    // 6,0-0,0-1,0-2,1-0,1-1,1-2,2-0,2-1,2-2
                    inningKey = "BEGIN_INNING_6_SCORE_ALL_LE_2";
                } else if (inning == 6 && scoreAway >= 5 && scoreHome >= 5) {
                    // 6,5-5,5-6,6-5,6-6
                    inningKey = "BEGIN_INNING_6_SCORE_ALL_GE_5";
                } else if (inning == 9 && offense == HomeAway.HOME && scoreAway > scoreHome) {
                    inningKey = "BEGIN_INNING_9_HOME_LAST_3_OUT";
                } else {
                    inningKey = string.Format("BEGIN_INNING_{0}_{1}", inning, offense);
                }
            }

            // A special key with no table row falls back to the generic INNING_ key, as does every
            // later PA of the inning.
            if (string.IsNullOrEmpty(inningKey) || !voiceFiles.ContainsKey(inningKey)) {
                keys.Add(string.Format("INNING_{0}", inning));
            } else {
                keys.Add(inningKey);
            }
            keys.Add(string.Format("OUT_{0}", outs));
            keys.Add(string.Format("RUNNER_{0}", runners));
            keys.Add(string.Format("RUNNER_COMMENT_{0}", runners));

            // The batter is introduced only in pitcher view. The first PA of an inning may use a
            // special batting-order key when that key has a row.
            if (Valvador.SingletonMonoBehaviour<MgrIngame>.Instance.ViewType == IngameViewType.PITCHER) {
                string battingKey = null;
                if (pa_num == 1) {
                    battingKey = string.Format("BEGIN_BATTING_ORDER_{0}", battingOrder);
                }

                if (string.IsNullOrEmpty(battingKey) || !voiceFiles.ContainsKey(battingKey)) {
                    keys.Add(string.Format("BATTING_ORDER_{0}", battingOrder));
                } else {
                    keys.Add(battingKey);
                }
			}

            // Count key, e.g. 2 balls and 1 strike give B2S1.
            keys.Add(string.Format("B{0}S{1}", count_B, count_S));

            Play(keys);
        } catch (System.Exception e) {
            Debug.LogException(e);
        }
    }
}
