/*
 * A generic chain of paths played one after another. The total duration is the sum of the segment
 * durations. Time lookups subtract each duration until the time falls inside a segment, then query
 * that segment at the local time. Start values come from the first segment and end values from the
 * last, with zero vectors for an empty chain. MultiPath adapts the chain to IPath so chains can
 * nest.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRIDEREN.Simulation
{
    public class MultiPathT<T> where T : IPath
    {
        protected List<T> paths = new List<T>();

        public MultiPathT(params T[] paths)
        {
            this.paths.AddRange(paths);
        }

        public int Count { get { return paths.Count; } }

        public float Duration {
            get {
                var count = paths.Count;
                var sum = 0.0f;
                for (var i = 0; i < count; ++i) {
                    sum += paths[i].Duration;
                }
                return sum;
            }
        }

        public Vector3 InitialVelocity {
            get { return paths.Count == 0 ? Vector3.zero : paths[0].InitialVelocity; }
        }

        public Vector3 InitialPosition {
            get { return paths.Count == 0 ? Vector3.zero : paths[0].InitialPosition; }
        }

        public Vector3 FinalVelocity {
            get { return paths.Count == 0 ? Vector3.zero : paths[paths.Count - 1].FinalVelocity; }
        }

        public Vector3 FinalPosition {
            get { return paths.Count == 0 ? Vector3.zero : paths[paths.Count - 1].FinalPosition; }
        }

        public virtual Vector3 GetPositionAtTime(float t) {
            var count = paths.Count;
            for (var i = 0; i < count; ++i) {
                var path = paths[i];
                var duration = path.Duration;
                // Uses >=, so a boundary time stays in the earlier segment. For example, durations
                // 1.0 and 2.0 with t = 1.5 select the second segment at local time 0.5. Past the
                // total, the last segment's end state is returned.
                if (duration >= t) {
                    return path.GetPositionAtTime(t);
                }
                t -= duration;
            }
            return FinalPosition;
        }

        public virtual Vector3 GetVelocityAtTime(float t) {
            var count = paths.Count;
            for (var i = 0; i < count; ++i) {
                var path = paths[i];
                var duration = path.Duration;
                if (duration >= t) {
                    return path.GetVelocityAtTime(t);
                }
                t -= duration;
            }
            return FinalVelocity;
        }

        public void Translate(Vector3 delta) {
            var count = paths.Count;
            for (var i = 0; i < count; ++i) {
                // Each segment keeps its own start point, so each must be moved.
                paths[i].Translate(delta);
            }
        }

        public void Add(T path)
        {
            paths.Add(path);
        }

        public T Get(int i)
        {
            return paths[i];
        }

        public T GetPathAtTime(float t)
        {
            var count = paths.Count;
            for (var i = 0; i < count; ++i) {
                var path = paths[i];
                var duration = path.Duration;
                if (duration >= t) {
                    return path;
                }
                t -= duration;
            }
            // Past the end this gives default(T), which is null for class segments.
            return default(T);
        }

        public void Clear()
        {
            paths.Clear();
        }
    }

    public class MultiPath : MultiPathT<IPath>, IPath
    {
        public MultiPath() : base(new IPath[] { })
        {
        }

        #region IPath
        float IPath.Duration
        {
            get { return Duration; }
        }

        Vector3 IPath.InitialVelocity
        {
            get { return InitialVelocity; }
        }

        Vector3 IPath.InitialPosition
        {
            get { return InitialPosition; }
        }

        Vector3 IPath.FinalVelocity
        {
            get { return FinalVelocity; }
        }

        Vector3 IPath.FinalPosition
        {
            get { return FinalPosition; }
        }

        void IPath.Translate(Vector3 v) {
            Translate(v);
        }
        #endregion
    }
}
