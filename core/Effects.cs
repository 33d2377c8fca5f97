using R2API;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.UI;

namespace JJBAMod.Modules
{
    // Effects every stand shares, cloned once from the game's own by JJBAPlugin.
    public static class SharedEffects
    {
        public static GameObject punchSwingEffect;
        public static GameObject punchHitImpactEffect;
        public static GameObject bitesTheDustExplosionEffect;

        internal static void Init()
        {
            punchSwingEffect = Clone("Prefabs/Effects/CommandoSwingEffect", "JJBAPunchSwingEffect", true, false);
            punchHitImpactEffect = Clone("Prefabs/Effects/ImpactEffects/HitsparkCommando", "JJBAPunchHitImpactEffect", false, false);
            // Scaled by the blast radius it is spawned with.
            bitesTheDustExplosionEffect = Clone("Prefabs/Effects/OmniEffect/OmniExplosionVFX", "JJBABitesTheDustExplosionEffect", false, true);
        }

        private static GameObject Clone(string path, string name, bool parentToTransform, bool applyScale)
        {
            GameObject source = LegacyResourcesAPI.Load<GameObject>(path);
            if (!source)
            {
                Log.Warning("The game has no effect " + path);
                return null;
            }
            return Asset.AddEffect(PrefabAPI.InstantiateClone(source, name, false), null, parentToTransform, applyScale);
        }
    }

    // Plays a texture sheet's frames (columns x rows, left to right from the top) at framesPerSecond
    // as a billboard of the given size and colour, facing the game's camera.
    public class SpriteFlipbook : MonoBehaviour
    {
        public Texture2D texture;
        public int columns = 1;
        public int rows = 1;
        public float framesPerSecond = 10f;
        public float size = 1f;
        public bool loop = true;
        public bool randomStart;
        public Color color = Color.white;

        private RawImage image;
        private float startTime;

        private void Start()
        {
            GameObject board = new GameObject("Flipbook", typeof(RectTransform));
            board.transform.SetParent(transform, false);
            board.AddComponent<Canvas>().renderMode = RenderMode.WorldSpace;
            image = board.AddComponent<RawImage>();
            image.texture = texture;
            image.color = color;
            image.raycastTarget = false;
            image.rectTransform.sizeDelta = new Vector2(size, size);
            startTime = Time.time - (randomStart ? Random.Range(0, columns * rows) / framesPerSecond : 0f);
            Update();
        }

        private void Update()
        {
            if (!image) return;
            int frames = Mathf.Max(1, columns * rows);
            int frame = Mathf.FloorToInt((Time.time - startTime) * framesPerSecond);
            // A sheet that does not loop plays once, then hides.
            if (!loop && frame >= frames)
            {
                image.enabled = false;
                return;
            }
            frame %= frames;
            image.uvRect = new Rect(frame % columns / (float)columns, 1f - (frame / columns + 1) / (float)rows, 1f / columns, 1f / rows);
            if (CameraRigController.readOnlyInstancesList.Count > 0)
                image.transform.rotation = CameraRigController.readOnlyInstancesList[0].currentCameraState.rotation;
        }
    }

    // Keeps the projectile it sits on from blowing up on its owner or the owner's team: it starts
    // inside their reach, so its impact explosion stays off while it touches any of them.
    public class KnifeCollisionGuard : MonoBehaviour
    {
        private ProjectileController controller;
        private ProjectileImpactExplosion explosion;
        private float radius;

        private void Start()
        {
            controller = GetComponent<ProjectileController>();
            explosion = GetComponent<ProjectileImpactExplosion>();
            SphereCollider sphere = GetComponent<SphereCollider>();
            radius = sphere ? sphere.radius * transform.lossyScale.x : 0.5f;
            FixedUpdate();
        }

        private void FixedUpdate()
        {
            if (explosion) explosion.enabled = !TouchesFriend();
        }

        private bool TouchesFriend()
        {
            GameObject owner = controller ? controller.owner : null;
            if (!owner) return false;
            TeamIndex team = TeamComponent.GetObjectTeam(owner);
            foreach (Collider collider in Physics.OverlapSphere(transform.position, radius, LayerIndex.entityPrecise.mask | LayerIndex.world.mask, QueryTriggerInteraction.Collide))
            {
                GameObject root = collider.transform.root.gameObject;
                if (root == owner || team != TeamIndex.None && TeamComponent.GetObjectTeam(root) == team) return true;
            }
            return false;
        }
    }
}
