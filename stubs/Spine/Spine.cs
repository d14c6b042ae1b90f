/*
 * Stand-in for the Spine runtime (namespace Spine): no skeleton is posed or drawn. An AnimationState
 * plays named animations on tracks in simulated time; every animation lasts AnimationState.StandInDuration
 * seconds (1 s unless a run or test sets another), a looping track completes once per loop, and the
 * Start, Complete and End events fire as in Spine.
 */
using System;
using System.Collections.Generic;

namespace Spine
{
    public class Animation
    {
        public Animation(string name, float duration) { Name = name; Duration = duration; }
        public string Name { get; }
        public float Duration { get; }
        public override string ToString() { return Name; }
    }

    public class TrackEntry
    {
        public Animation Animation { get; internal set; }
        public int TrackIndex { get; internal set; }
        public bool Loop { get; set; }
        public float TrackTime { get; set; }
        internal bool started;
        public event AnimationState.TrackEntryDelegate Start, End, Complete;

        internal void OnStart() { Start?.Invoke(this); }
        internal void OnEnd() { End?.Invoke(this); }
        internal void OnComplete() { Complete?.Invoke(this); }
        public override string ToString() { return Animation == null ? "<none>" : Animation.Name; }
    }

    public class AnimationState
    {
        /// <summary>Stand-in setting: how long every animation lasts, in seconds of game time.</summary>
        public static float StandInDuration = 1f;

        public delegate void TrackEntryDelegate(TrackEntry trackEntry);
        public event TrackEntryDelegate Start, End, Complete;

        readonly List<TrackEntry> tracks = new List<TrackEntry>();
        readonly List<Action> queue = new List<Action>();
        bool draining;

        /// <summary>Replaces the track's animation: the old entry ends now, the new one starts on the next update.</summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            if (string.IsNullOrEmpty(animationName)) throw new ArgumentException("animationName");
            while (tracks.Count <= trackIndex) tracks.Add(null);
            if (tracks[trackIndex] != null) Queue(tracks[trackIndex], e => e.OnEnd(), End);
            var entry = new TrackEntry { Animation = new Animation(animationName, StandInDuration), TrackIndex = trackIndex, Loop = loop };
            tracks[trackIndex] = entry;
            Drain();
            return entry;
        }

        /// <summary>The entry playing on the track, or null.</summary>
        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex < tracks.Count ? tracks[trackIndex] : null;
        }

        public void ClearTracks()
        {
            for (int i = 0; i < tracks.Count; i++)
            {
                if (tracks[i] != null) Queue(tracks[i], e => e.OnEnd(), End);
                tracks[i] = null;
            }
            Drain();
        }

        /// <summary>Advances every track by delta seconds and fires the events they cross.</summary>
        public void Update(float delta)
        {
            foreach (var entry in tracks)
            {
                if (entry == null) continue;
                if (!entry.started) { entry.started = true; Queue(entry, e => e.OnStart(), Start); }
                var duration = entry.Animation.Duration;
                var before = entry.TrackTime;
                entry.TrackTime += delta;
                int completes = duration <= 0f ? (before == 0f ? 1 : 0)
                    : entry.Loop ? (int)(entry.TrackTime / duration) - (int)(before / duration)
                    : before < duration && entry.TrackTime >= duration ? 1 : 0;
                for (int n = 0; n < completes; n++) Queue(entry, e => e.OnComplete(), Complete);
            }
            Drain();
        }

        // Events fire after the state has changed, in order, so a handler may set new animations.
        void Queue(TrackEntry entry, Action<TrackEntry> own, TrackEntryDelegate all)
        {
            queue.Add(() => { own(entry); all?.Invoke(entry); });
        }

        void Drain()
        {
            if (draining) return;
            draining = true;
            try
            {
                while (queue.Count > 0)
                {
                    var action = queue[0];
                    queue.RemoveAt(0);
                    action();
                }
            }
            finally { draining = false; }
        }
    }

    public class Skeleton
    {
        public void SetBonesToSetupPose() { }
        public void SetSlotsToSetupPose() { }
    }
}
