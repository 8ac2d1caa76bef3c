// Stand-in for the Spine runtime (Spine, Spine.Unity): keeps animation state and colour; no skeleton data, nothing drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class Animation
    {
        public string Name { get; }
        // Without skeleton data every animation is taken to last one second.
        public float duration = 1f;
        public float Duration { get => duration; set => duration = value; }
        public Animation(string name) { Name = name; }
    }

    public class TrackEntry
    {
        public Animation Animation { get; internal set; }
        public bool Loop { get; set; }
    }

    // Raised by AnimationState.Event for keys in the animation data; with no data none is ever raised.
    public class Event { }

    public class AnimationState
    {
        public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);
        public event TrackEntryEventDelegate Event;

        readonly Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();

        /// <summary>
        /// Accepts any name and makes a fresh entry, where the Spine runtime throws for a name
        /// missing from the skeleton data; entries never advance, so timeScale goes unread.
        /// </summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
            => tracks[trackIndex] = new TrackEntry { Animation = new Animation(animationName), Loop = loop };

        public TrackEntry GetCurrent(int trackIndex) => tracks.TryGetValue(trackIndex, out var e) ? e : null;

        public void ClearTrack(int trackIndex) { tracks.Remove(trackIndex); }
    }

    public class SkeletonData
    {
        /// <summary>
        /// Never null here, where Spine returns null for a name the data lacks.
        /// </summary>
        public Animation FindAnimation(string animationName) => new Animation(animationName);
    }

    public class Skeleton
    {
        public float R = 1f, G = 1f, B = 1f, A = 1f;
        public bool FlipX;
        public SkeletonData Data { get; } = new SkeletonData();

        public void SetSkin(string skinName) { }
        public void SetAttachment(string slotName, string attachmentName) { }
    }
}

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        public bool loop;
        public float timeScale = 1f;
        [NonSerialized] Spine.AnimationState _state;
        [NonSerialized] Skeleton _skeleton;

        public Spine.AnimationState state => _state ??= new Spine.AnimationState();
        public Spine.AnimationState AnimationState => state;
        public Skeleton Skeleton => _skeleton ??= new Skeleton();

        public string AnimationName
        {
            get => state.GetCurrent(0)?.Animation.Name;
            set
            {
                var cur = state.GetCurrent(0);
                if (cur != null && cur.Animation.Name == value && cur.Loop == loop) return;
                if (string.IsNullOrEmpty(value)) state.ClearTrack(0);
                else state.SetAnimation(0, value, loop);
            }
        }
    }

    public class SkeletonUtilityBone : MonoBehaviour
    {
        public string boneName;
    }

    public class SkeletonUtility : MonoBehaviour
    {
        public List<SkeletonUtilityBone> utilityBones = new List<SkeletonUtilityBone>();
    }
}
