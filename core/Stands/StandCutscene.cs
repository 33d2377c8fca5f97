using EntityStates;
using UnityEngine;

namespace JJBAMod.Modules.Stands
{
    // A stand's cutscene on the body machine: its segments play in turn on the user and the stand,
    // the local camera follows the track, then the end animation holds for EndHold before the main state.
    public abstract class StandCutscene : BaseState
    {
        // Every frame count of a cutscene (segments, clips, camera keys) is at this rate.
        public const float FrameRate = 30f;
        private const string Layer = "FullBody, Override";
        private const string PlaybackRate = "ShootGun.playbackRate";

        public class Segment
        {
            public string userState, standState, cameraSegment, sound;
            public float frames;
            // Where given, the user clip starts at clipStartFrame of its clipTotalFrames and plays at its own speed.
            public float clipStartFrame, clipTotalFrames;
            public float cameraFirstFrame;
        }

        protected abstract Segment[] Segments { get; }
        protected abstract StandCinematic.Track Track { get; }
        protected abstract string TitleToken { get; }
        protected abstract Color TitleColor { get; }
        protected abstract Color TintColor { get; }
        protected abstract Texture SwirlTexture { get; }
        protected abstract float EndHold { get; }
        protected abstract void OnCutsceneStart();
        protected abstract void OnCutsceneEnd();
        protected abstract void PlayEndAnimation();

        protected StandUser standUser;
        protected StandCinematic Cinematic { get; private set; }

        // The segments' length; the end hold comes after it.
        protected float Duration
        {
            get
            {
                float frames = 0f;
                foreach (Segment segment in Segments)
                    frames += segment.frames;
                return frames / FrameRate;
            }
        }

        private int segment;
        private float segmentEnd;

        public override void OnEnter()
        {
            base.OnEnter();
            standUser = GetComponent<StandUser>();
            OnCutsceneStart();

            // Begin finds the rig only on the machine of the player who owns this body.
            var shots = new StandCinematic.Shot[Segments.Length];
            for (int i = 0; i < shots.Length; i++)
                shots[i] = new StandCinematic.Shot { segment = Segments[i].cameraSegment, duration = Segments[i].frames / FrameRate, firstFrame = Segments[i].cameraFirstFrame, frameCount = Segments[i].frames };
            Vector3 forward = characterDirection ? characterDirection.forward : transform.forward;
            forward.y = 0f;
            Cinematic = StandCinematic.Begin(characterBody, characterBody.footPosition, RoR2.Util.QuaternionSafeLookRotation(forward), 1f, shots, Track,
                TitleToken, TitleColor, TintColor, SwirlTexture);
            Play(0);
        }

        private void Play(int i)
        {
            segment = i;
            if (i >= Segments.Length)
            {
                OnCutsceneEnd();
                PlayEndAnimation();
                return;
            }
            Segment s = Segments[i];
            segmentEnd += s.frames / FrameRate;
            if (s.clipTotalFrames > 0f)
            {
                PlayAnimation(Layer, s.userState, PlaybackRate, s.clipTotalFrames / FrameRate, 0f);
                Animator animator = GetModelAnimator();
                if (animator) animator.Play(s.userState, animator.GetLayerIndex(Layer), s.clipStartFrame / s.clipTotalFrames);
            }
            else
                PlayAnimation(Layer, s.userState, PlaybackRate, s.frames / FrameRate, 0f);
            if (standUser && !string.IsNullOrEmpty(s.standState)) standUser.PlayStandAnimation(s.standState, 0.05f);
            if (!string.IsNullOrEmpty(s.sound)) RoR2.Util.PlaySound(s.sound, gameObject);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (segment < Segments.Length)
            {
                if (fixedAge >= segmentEnd) Play(segment + 1);
            }
            else if (isAuthority && fixedAge >= segmentEnd + EndHold)
                outer.SetNextStateToMain();
        }

        public override void OnExit()
        {
            if (Cinematic) Cinematic.End();
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Death;
    }
}
