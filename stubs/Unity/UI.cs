// Plain stand-in for the host (game/engine/loader/modding library), written for this project.
using System.Collections.Generic;
using UnityEngine;
namespace UnityEngine.Rendering { public enum ShadowCastingMode { Off, On } }
namespace UnityEngine.AddressableAssets
{
    public struct AsyncOperationHandle<T> { public T WaitForCompletion() => default; }
    // Finds nothing: the game's addressable content is not in the stand-in.
    public static class Addressables { public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key) => default; }
}
namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public bool raycastTarget;
        public RectTransform rectTransform => transform as RectTransform;
    }
    public class Image : Graphic { }
    public class RawImage : Graphic { public Texture texture; public Rect uvRect; }
    public class CanvasScaler : Behaviour { public enum ScaleMode { ScaleWithScreenSize } public ScaleMode uiScaleMode; }
}
namespace TMPro
{
    public enum TextAlignmentOptions { Center }
    public class TMP_FontAsset : ScriptableObject { }
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text = "";
        public TMP_FontAsset font;
        public Material fontSharedMaterial;
        public TextAlignmentOptions alignment;
        public bool enableAutoSizing;
        public float fontSizeMin, fontSizeMax;
        public float alpha { get => color.a; set => color.a = value; }
    }
}
namespace KinematicCharacterController
{
    // The body's own motor leaves the ground by its upward velocity.
    public class KinematicCharacterMotor : MonoBehaviour { public void ForceUnground(float time) { } }
}
public class AkGameObj : MonoBehaviour { }
// Stand-in sound engine: records what is posted.
public static class AkSoundEngine
{
    public static List<string> posted = new();
    public static void PostEvent(string eventName, GameObject gameObject) => posted.Add(eventName);
    public static void LoadBank(string path) { }
}
