// Stands in for Spine 3.x (spine-csharp's AnimationState, spine-unity's SkeletonGraphic with the project's
// dontusetimescale patch). Nothing is drawn: each animation is a placeholder clip of PlaceholderClipLength
// seconds, and Complete is raised at its end (at each loop end for a looping one), as Spine does.
// SkeletonGraphic is in the global namespace because some scripts use it without `using Spine.Unity;`.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class TrackEntry
    {
        public readonly string AnimationName;
        public readonly bool Loop;
        public readonly float EndTime;
        public float Time;

        public TrackEntry(string animationName, bool loop, float endTime)
        {
            AnimationName = animationName;
            Loop = loop;
            EndTime = endTime;
        }
    }

    public class AnimationState
    {
        public const float PlaceholderClipLength = 1f;

        public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);
        public event CompleteDelegate Complete;

        readonly List<TrackEntry> tracks = new List<TrackEntry>();
        internal object owner; // the SkeletonGraphic it belongs to

        /// <summary>Replaces the track's animation; it starts from time 0.</summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            while (tracks.Count <= trackIndex) tracks.Add(null);
            TrackEntry entry = new TrackEntry(animationName, loop, PlaceholderClipLength);
            tracks[trackIndex] = entry;
            return entry;
        }

        /// <summary>Advances every track and raises Complete for each that reaches its end.</summary>
        public void Update(float delta)
        {
            for (int i = 0; i < tracks.Count; i++)
            {
                TrackEntry entry = tracks[i];
                if (entry == null) continue;
                float last = entry.Time;
                entry.Time += delta;
                bool complete = entry.Loop
                    ? (int)(entry.Time / entry.EndTime) > (int)(last / entry.EndTime)
                    : last < entry.EndTime && entry.Time >= entry.EndTime;
                if (complete && Complete != null) Complete(this, i, (int)(entry.Time / entry.EndTime));
            }
        }

        /// <summary>The current animation names joined by ", ", or "&lt;none&gt;".</summary>
        public override string ToString()
        {
            List<string> names = new List<string>();
            foreach (TrackEntry entry in tracks)
            {
                if (entry != null) names.Add(entry.AnimationName);
            }
            return names.Count == 0 ? "<none>" : string.Join(", ", names);
        }
    }
}

// Only here so that `using Spine.Unity;` compiles: a namespace needs a type to exist in the built library.
namespace Spine.Unity
{
    static class Namespace { }
}

public class SkeletonGraphic : MonoBehaviour
{
    /// <summary>Project patch: animate on unscaled time, so the animation runs while Time.timeScale is 0.</summary>
    public bool dontusetimescale;

    Spine.AnimationState state;

    public Spine.AnimationState AnimationState
    {
        get
        {
            // A copy made by Instantiate gets its own state, as in Unity, where the state is not serialized.
            if (state == null || !ReferenceEquals(state.owner, this))
            {
                state = new Spine.AnimationState();
                state.owner = this;
            }
            return state;
        }
    }

    public virtual void Update()
    {
        if (state != null && ReferenceEquals(state.owner, this)) state.Update(dontusetimescale ? Time.unscaledDeltaTime : Time.deltaTime);
    }
}
