/*
 * Stand cutscene that performs the Bites the Dust rollback. It supplies the StandCutscene base
 * with two segments, a track, a title, colours and a swirl texture, and fills its start and end
 * hooks. At the start the server drains the whole stand meter and freezes the rewind component for
 * the cutscene's length. At the end the authority teleports the body to the saved position, and
 * the server rolls back and detonates at the spot the body occupied just before the teleport.
 */
using JJBAMod.Modules;
using JJBAMod.Modules.Stands;
using JJBAMod.Survivors.Kira.Components;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace JJBAMod.Survivors.Kira.SkillStates
{
    // Bites the Dust cutscene: drains the meter, rolls back to the saved position and detonates where the user stood.
    public class BitesTheDustCutscene : StandCutscene
    {
        /// <summary>
        /// Used as the EndHold time, as part of the freeze length, and as the end animation's
        /// duration.
        /// </summary>
        public static float endDuration = 0.7f; // hold on the finished rewind

        /// <summary>
        /// The pose segment starts at frame 291 of the 411-frame clip and lasts 84 frames, which is
        /// poseLastFrame − poseFirstFrame (375 − 291).
        /// </summary>
        private static readonly Segment[] segments = new Segment[]
        {
            new Segment { userState = "BitesTheDustCut", standState = "BitesTheDustStart", cameraSegment = "cut", frames = 161f, sound = KiraSounds.bitesTheDustCutIn },
            new Segment { userState = "BitesTheDustPose", cameraSegment = "pose", frames = 84f, sound = KiraSounds.bitesTheDustPose, clipStartFrame = poseFirstFrame, clipTotalFrames = poseClipFrames, cameraFirstFrame = 96f },
        };

        protected override Segment[] Segments => segments;
        /// <summary>
        /// Static, so every instance of this cutscene uses the same track.
        /// </summary>
        public static StandCinematic.Track track;
        protected override StandCinematic.Track Track => track;
        protected override string TitleToken => KiraSurvivor.KIRA_PREFIX + "BITESTHEDUST_TITLE";
        protected override Color TitleColor => new Color(0.95f, 0.6f, 0.85f);
        protected override Color TintColor => new Color(0.85f, 0.35f, 0.75f, 0.16f); // pink
        protected override Texture SwirlTexture => KiraAssets.bitesTheDustSwirlTexture;

        private const float poseClipFrames = 411f;
        private const float poseFirstFrame = 291f;
        private const float poseLastFrame = 375f;
        private const float poseCameraFirstFrame = 195f;

        protected override float EndHold => endDuration;

        /// <summary>
        /// Stays 1 when no stand user is found to drain.
        /// </summary>
        private float meterFraction = 1f;
        private KiraBitesTheDust bitesTheDust;

        protected override void OnCutsceneStart()
        {
            bitesTheDust = GetComponent<KiraBitesTheDust>();
            if (bitesTheDust) bitesTheDust.OnRollBackStarted();
            if (NetworkServer.active)
            {
                // Drain the whole meter; the drained fraction scales the blast
                meterFraction = standUser ? standUser.DrainAll() : 1f;
                // Freezes for the cutscene's Duration plus endDuration plus 0.3 s of margin; a 5 s
                // cutscene, for example, freezes for 6 s.
                if (bitesTheDust) bitesTheDust.ServerFreeze(characterBody.footPosition, Duration + endDuration + 0.3f);
            }
        }

        protected override void OnCutsceneEnd()
        {
            // Recorded before the teleport, because the blast goes where the body stood, not where
            // it lands.
            Vector3 rolledPositionEnd = characterBody.footPosition;

            // Only the authority moves the body; the server and other clients do not teleport it.
            if (isAuthority && bitesTheDust)
                TeleportHelper.TeleportBody(characterBody, bitesTheDust.savedFootPosition);

            if (NetworkServer.active && bitesTheDust)
            {
                bitesTheDust.ServerRollBack();

                // Blast at the spot left behind, scaled by the drained meter (at least 40%)
                float damage = 25f * Mathf.Max(meterFraction, 0.4f);
                bitesTheDust.ServerDetonate(rolledPositionEnd, damage, RollCrit());
            }

            // The sound and the flash run on every instance, not only on the server.
            Util.PlaySound(KiraSounds.bitesTheDustRollBack, gameObject);
            if (Cinematic) Cinematic.Flash(Color.white);
        }

        protected override void PlayEndAnimation()
        {
            // The end clip plays over endDuration, matching the EndHold time.
            PlayAnimation("FullBody, Override", "BitesTheDustEnd", "ShootGun.playbackRate", endDuration, 0.0f);
            if (standUser) standUser.PlayStandAnimation("BitesTheDustEnd", 0.05f);
        }
    }
}
