/*
 * Holds the field, throwing and pitching tables and builds batted, thrown and pitched paths from
 * them. Load must run first, because Hit reads fence data and Pitch reads pitch rows that only
 * Load fills. Each builder passes the shared Field into the new path.
 */
using UnityEngine;

namespace BRIDEREN.Simulation
{
    public class BallPathFactory
    {
        public BallField Field = new BallField();
        public ThrowingData Throwing = new ThrowingData();
        public PitchingData Pitching = new PitchingData();

        public void Load(int maxThrowingSpeed, System.Func<float, float> funcSpeed)
        {
            // The throwing asset names embed the speed. For example, 30 gives "ThrowingTime30" and
            // "Throwing30", both under the simulation text-asset folder.
            Field.LoadFenceHits(LoadText("FenceData"));
            Throwing.Load(
                maxThrowingSpeed,
                LoadText("ThrowingTime{0}", maxThrowingSpeed),
                LoadText("Throwing{0}", maxThrowingSpeed),
                funcSpeed
            );
            Pitching.Load(LoadText("Pitch"));
        }

        static TextAsset LoadText(string fileName)
        {
            return TextAssetLoader.Instance.LoadAsset("TextAsset/Simulation/" + fileName, true);
        }

        static TextAsset LoadText(string format, params object[] arg)
        {
            return LoadText(string.Format(format, arg));
        }

        public BattedBallPath Hit(Vector3 pos, float direction, float speed, float angle)
        {
            return new BattedBallPath(Field, pos, direction, speed, angle);
        }

        public ThrowedBallPath Throw(Vector3 p0, Vector3 p1, float time, ThrowingParameters parameters)
        {
            // Null parameters give no path instead of an exception, so callers must check the
            // result.
            if (parameters != null) {
                return new ThrowedBallPath(Field, p0, p1, time, parameters);
            }
            return null;
        }

        public PitchedBallPath Pitch(PitchForm pitchForm, PitchType pitchType, string decision, bool rightHanded, Vector3 pos, float speed = 0.0f, float timeScale = 1.0f)
        {
            // When several rows match the form, type and decision, the row is chosen at random, so
            // repeated calls can give different pitches.
            var parameters = Pitching.Get(pitchForm, pitchType, decision);
            return new PitchedBallPath(Field, parameters, rightHanded, pos, speed, timeScale);
        }
    }
}
