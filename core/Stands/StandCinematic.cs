/*
 * Plays a scripted camera sequence for the local player who is viewing a given body, with a
 * letterbox overlay. LoadTrack parses a text asset into per-segment lists of camera keys. Begin
 * spawns a component that holds those keys, the shot list and the placement, builds a screen-space
 * overlay and registers itself as the rig's override camera. While the override is active, the rig
 * asks GetCameraState for the camera each frame; that method walks the shot list by elapsed age
 * and interpolates two keys. Update animates the bars, tint, title, flash and swirl from the same
 * age. Flash starts a closing phase that destroys the object 0.9 seconds later; End destroys it at
 * once unless that phase has begun.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using RoR2;
using TMPro;

namespace JJBAMod.Modules.Stands
{
    // Overrides the local player's camera with a recorded camera track, placed relative to
    // an origin and facing, and wraps it in a letterbox, a tint, a swirl and a scene title.
    public class StandCinematic : MonoBehaviour, ICameraStateProvider
    {
        /// <summary>
        /// One recorded camera frame in track space; GetCameraState applies origin, facing and
        /// scale to it afterwards.
        /// </summary>
        public struct CameraKey
        {
            public Vector3 position;
            public Vector3 forward;
            public Vector3 up;
            public float fov;
        }

        /// <summary>
        /// Maps frames firstFrame to firstFrame + frameCount of one segment onto duration seconds;
        /// shots play in array order, so each one starts at the sum of the earlier durations.
        /// </summary>
        public struct Shot
        {
            public string segment;   // track section
            public float duration;   // seconds on the scene timeline
            public float firstFrame;
            public float frameCount;
        }

        public class Track
        {
            // segment -> per-frame camera keys.
            public Dictionary<string, List<CameraKey>> segments = new Dictionary<string, List<CameraKey>>();
        }

        private Track track;
        private string titleToken;
        private Color titleColor;
        private Color tintColor;
        private Color flashColor;
        private Texture swirlTexture;

        private const float EaseTime = 0.25f;
        private const float RollBackSeconds = 0.5f;
        private const float TopFraction = 0.12f;
        private const float BottomFraction = 0.12f;
        private const float TitleSeconds = 0.3f;
        private const float FlashOutSeconds = 0.8f;
        private const float SwirlPinchSeconds = 0.8f;
        private const float SwirlTiling = 3f;

        private CameraRigController rig;
        private Shot[] shots;
        private Vector3 origin;
        private Quaternion facing;
        /// <summary>
        /// Seconds since the component started, advanced in Update; both the camera and the overlay
        /// are driven from it.
        /// </summary>
        private float age;
        private GameObject overlay;
        private RectTransform topBar;
        private RectTransform bottomBar;
        private Image tint;
        private Image flash;
        private RawImage swirl;
        private float swirlAngle;
        private TextMeshProUGUI title;
        private float scale = 1f;
        /// <summary>
        /// Negative means the closing phase has not started; otherwise it holds the age at which
        /// Flash was called.
        /// </summary>
        private float rollBackTime = -1f;

        public static Track LoadTrack(TextAsset asset)
        {
            // Every call builds a new table, so a missing asset gives an empty one
            // and Begin then refuses to start.
            var track = new Track();
            if (!asset)
                return track;

            // A usable line has at least 12 space-separated fields: segment name, a field that is
            // not read, position xyz, forward xyz, up xyz and fov. Shorter lines, such as blank
            // ones, are skipped, and a non-number in fields 2 to 11 makes float.Parse throw.
            foreach (string line in asset.text.Split('\n'))
            {
                // Trim also strips a trailing carriage return; two spaces in a row would give an
                // empty field, which fails to parse.
                string[] parts = line.Trim().Split(' ');

                // The dataset is pinned to the invariant separator rather than the
                // current culture's.
                float F(int i) => float.Parse(parts[i], CultureInfo.InvariantCulture);
                if (parts.Length < 12)
                    continue;

                // Keys are indexed by their order of appearance within their segment, so lines of
                // different segments may interleave.
                if (!track.segments.TryGetValue(parts[0], out List<CameraKey> keys))
                    track.segments[parts[0]] = keys = new List<CameraKey>();
                keys.Add(new CameraKey
                {
                    position = new Vector3(F(2), F(3), F(4)),
                    forward = new Vector3(F(5), F(6), F(7)),
                    up = new Vector3(F(8), F(9), F(10)),
                    fov = F(11),
                });
            }
            return track;
        }

        public static StandCinematic Begin(CharacterBody body, Vector3 origin, Quaternion facing, float scale, Shot[] shots, Track track,
            string titleToken, Color titleColor, Color tintColor, Texture swirlTexture)
        {
            // Callers get null here and must check for it.
            if (track == null || track.segments.Count == 0)
                return null;

            // Only the first rig that follows this body and belongs to a local user is taken; with
            // none, nothing is created and null is returned.
            foreach (CameraRigController rig in CameraRigController.readOnlyInstancesList)
            {
                if (!rig || rig.targetBody != body || rig.localUserViewer == null)
                    continue;

                var cinematic = new GameObject("StandCinematic").AddComponent<StandCinematic>();
                cinematic.rig = rig;
                cinematic.origin = origin;
                cinematic.facing = facing;
                cinematic.scale = scale;
                cinematic.shots = shots;
                cinematic.track = track;
                cinematic.titleToken = titleToken;
                cinematic.titleColor = titleColor;
                cinematic.tintColor = tintColor;
                cinematic.swirlTexture = swirlTexture;
                cinematic.BuildOverlay();
                rig.SetOverrideCam(cinematic, 0.15f);
                return cinematic;
            }
            return null;
        }

        // Time reversal: hands the camera back and lets the overlay play its closing effects,
        // flashing the given colour.
        public void Flash(Color color)
        {
            flashColor = color;
            // Calling Flash again restarts the closing phase from the new age.
            rollBackTime = age;
            if (rig)
                rig.SetOverrideCam(null, 0.4f);
        }

        public void End()
        {
            // Only hand the camera back if it is still ours.
            if (rig && rig.IsOverrideCam(this))
                rig.SetOverrideCam(null, 0.4f);
            // After Flash, destruction is left to Update so that the closing fades can finish.
            if (rollBackTime < 0f)
                Destroy(gameObject);
        }

        void OnDestroy()
        {
            // Zero blend here, since this provider is about to disappear.
            if (rig && rig.IsOverrideCam(this))
                rig.SetOverrideCam(null, 0f);
            if (overlay)
                Destroy(overlay);
        }

        void Update()
        {
            // Example: at age 0.1 env is 0.4, so each bar covers 4.8% of the screen; after a
            // rollback at age 5, env is 0.5 at age 5.25 and 0 from age 5.5.
            age += Time.deltaTime;
            // Letterbox envelope: eases in at the start, closes again on rollback.
            float env = rollBackTime < 0f ? Mathf.Clamp01(age / EaseTime) : 1f - Mathf.Clamp01((age - rollBackTime) / RollBackSeconds);

            if (topBar)
            {
                topBar.anchorMin = new Vector2(0f, 1f - TopFraction * env);
                bottomBar.anchorMax = new Vector2(1f, BottomFraction * env);
                tint.color = new Color(tintColor.r, tintColor.g, tintColor.b, tintColor.a * env);
            }

            // The title fades in once the first shot has played out.
            float shotAge = shots.Length > 0 ? age - shots[0].duration : age;
            if (title)
                title.alpha = rollBackTime < 0f ? Mathf.Clamp01(shotAge / TitleSeconds) : env;

            if (flash)
            {
                // The full flash colour at the moment of rollback, fading out afterwards.
                float t = rollBackTime < 0f ? 0f : Mathf.Clamp01((age - rollBackTime) / FlashOutSeconds);
                // Alpha 1 at rollback, 0.5 after 0.4 s, 0 from 0.8 s.
                flash.color = new Color(flashColor.r, flashColor.g, flashColor.b, rollBackTime < 0f ? 0f : 1f - t);
            }

            if (swirl)
            {
                float t = rollBackTime < 0f ? -1f : age - rollBackTime;

                // Before rollback the swirl turns slowly; on rollback it spins hard the other
                // way, slows down and fades out.
                float speed = t < 0f ? 12f : -720f * Mathf.Exp(-t * 2.5f);
                swirlAngle += speed * Time.deltaTime;
                swirl.rectTransform.localRotation = Quaternion.Euler(0f, 0f, swirlAngle);

                float brightness = t < 0f ? 0.12f * env : 0.40f * (1f - Mathf.Clamp01(t / SwirlPinchSeconds));
                swirl.color = new Color(0.8f, 0.3f, 0.9f, brightness);
            }
            // The 0.9 s delay outlasts the longest fade (0.8 s), so every effect has reached zero
            // before the object goes.
            if (rollBackTime >= 0f && age - rollBackTime > 0.9f)
                Destroy(gameObject);
        }

        public void GetCameraState(CameraRigController cameraRigController, ref CameraState cameraState)
        {
            // Example: shots of 2 s and 4 s, the second with firstFrame 10 and frameCount 30. At
            // age 3 the first shot is skipped, leaving t = 1. Then frame = 10 + 0.25 * 30 = 17.5,
            // which blends keys 17 and 18 half and half.
            float t = age;
            for (int i = 0; i < shots.Length; i++)
            {
                Shot shot = shots[i];
                // The last shot holds until the cinematic ends.
                if (t > shot.duration && i != shots.Length - 1)
                {
                    t -= shot.duration;
                    continue;
                }
                // A missing or empty segment, or an empty shot list, leaves cameraState as the rig
                // passed it in.
                if (!track.segments.TryGetValue(shot.segment, out List<CameraKey> keys) || keys.Count == 0)
                    return;

                float frame = shot.firstFrame + Mathf.Clamp01(t / shot.duration) * shot.frameCount;
                // The clamps keep indices in range: frames past the end of the segment give a
                // equal to b and f equal to 1, so the last key is held, and negative frames hold
                // key 0.
                int a = Mathf.Clamp(Mathf.FloorToInt(frame), 0, keys.Count - 1);
                int b = Mathf.Min(a + 1, keys.Count - 1);
                float f = Mathf.Clamp01(frame - a);

                CameraKey ka = keys[a], kb = keys[b];
                Vector3 fwd = facing * Vector3.Lerp(ka.forward, kb.forward, f);
                Vector3 up = facing * Vector3.Lerp(ka.up, kb.up, f);

                // Scale multiplies only the recorded offset: a key at (0,1,3) with scale 2 lands
                // at origin + facing * (0,2,6).
                cameraState.position = origin + facing * (Vector3.Lerp(ka.position, kb.position, f) * scale);
                cameraState.rotation = Quaternion.LookRotation(fwd, up);
                cameraState.fov = Mathf.Lerp(ka.fov, kb.fov, f);
                return;
            }
        }

        /// <summary>
        /// While this provider is active, the player has no look, no control and no HUD.
        /// </summary>
        public bool IsUserLookAllowed(CameraRigController cameraRigController) => false;
        public bool IsUserControlAllowed(CameraRigController cameraRigController) => false;
        public bool IsHudAllowed(CameraRigController cameraRigController) => false;

        void BuildOverlay()
        {
            // The overlay is a separate root object, not a child of the cinematic, which is why
            // OnDestroy removes it explicitly.
            overlay = new GameObject("BitesTheDustOverlay");
            Canvas canvas = overlay.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            canvas.sortingOrder = 500;
            CanvasScaler scaler = overlay.AddComponent<CanvasScaler>();
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;

            // The swirl sits behind everything else: a large square of it, spun about the
            // middle of the screen, cropped by the bars.
            if (swirlTexture)
            {
                var go = new GameObject("Swirl", typeof(RectTransform));
                go.transform.SetParent(overlay.transform, false);
                var rt = (RectTransform)go.transform;
                // Large enough that it covers the corners while it spins.
                rt.anchorMin = rt.anchorMax = new Vector2(0.5f, 0.5f);
                rt.sizeDelta = new Vector2(2400f, 2400f);
                swirl = go.AddComponent<RawImage>();
                swirl.texture = swirlTexture;
                // The texture repeats three times per axis only if its wrap mode allows repeating.
                swirl.uvRect = new Rect(0f, 0f, SwirlTiling, SwirlTiling);
                swirl.color = Color.clear;
                swirl.raycastTarget = false;
            }

            // Children draw in creation order: swirl, tint, bars, then the flash, so the flash
            // also covers the bars.
            tint = Panel("Tint", Vector2.zero, Vector2.one, Color.clear);
            // Both bars start with zero height; Update opens them by moving one anchor.
            topBar = Panel("TopBar", new Vector2(0f, 1f), Vector2.one, Color.black).rectTransform;
            bottomBar = Panel("BottomBar", Vector2.zero, new Vector2(1f, 0f), Color.black).rectTransform;
            flash = Panel("Flash", Vector2.zero, Vector2.one, Color.clear);

            var textGo = new GameObject("Title", typeof(RectTransform));
            // The title stretches over the bottom bar, so its box grows and shrinks with the bar.
            textGo.transform.SetParent(bottomBar, false);
            var trt = (RectTransform)textGo.transform;
            trt.anchorMin = Vector2.zero;
            trt.anchorMax = Vector2.one;
            trt.offsetMin = trt.offsetMax = Vector2.zero;
            title = textGo.AddComponent<TextMeshProUGUI>();

            // Borrow the HUD's font so the card sits in the game instead of fighting it.
            TextMeshProUGUI src = rig.hud ? rig.hud.GetComponentInChildren<TextMeshProUGUI>(true) : null;
            if (src)
            {
                title.font = src.font;
                title.fontSharedMaterial = src.fontSharedMaterial;
            }
            // The token is resolved once, when the overlay is built.
            title.text = RoR2.Language.GetString(titleToken);
            title.alignment = TextAlignmentOptions.Center;
            title.enableAutoSizing = true;
            title.fontSizeMin = 10f;
            title.fontSizeMax = 48f;
            title.color = titleColor;
            title.alpha = 0f;
        }

        /// <summary>
        /// Adds an image to the overlay that stretches between the given anchors with zero offsets
        /// and ignores raycasts.
        /// </summary>
        Image Panel(string name, Vector2 anchorMin, Vector2 anchorMax, Color color)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(overlay.transform, false);
            var rt = (RectTransform)go.transform;
            rt.anchorMin = anchorMin;
            rt.anchorMax = anchorMax;
            rt.offsetMin = rt.offsetMax = Vector2.zero;
            var image = go.AddComponent<Image>();
            image.color = color;
            image.raycastTarget = false;
            return image;
        }
    }
}
