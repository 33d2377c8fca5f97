// Plain stand-in for the host (game/engine/loader/modding library), written for this project.
using System;
using System.Collections.Generic;
using RoR2.UI;
using UnityEngine;
namespace RoR2;
public struct CameraState { public Vector3 position; public Quaternion rotation; public float fov; }
public interface ICameraStateProvider
{
    void GetCameraState(CameraRigController cameraRigController, ref CameraState cameraState);
    bool IsHudAllowed(CameraRigController cameraRigController);
}
// No renderer: the rig only computes where the camera would be, each Update.
public class CameraRigController : MonoBehaviour
{
    static readonly List<CameraRigController> instances = new();
    public static IReadOnlyList<CameraRigController> readOnlyInstancesList => instances;
    public CharacterBody targetBody;
    public LocalUser localUserViewer;
    public HUD hud;
    public CameraState currentCameraState;
    public ICameraStateProvider overrideCam { get; private set; }
    void Awake() => instances.Add(this);
    void OnDestroy() => instances.Remove(this);
    /// <summary>
    /// The lerpDuration argument is ignored in this stub, so the new provider takes over at once;
    /// the game's rig blends toward it over that many seconds.
    /// </summary>
    public void SetOverrideCam(ICameraStateProvider provider, float lerpDuration) => overrideCam = provider;
    public bool IsOverrideCam(ICameraStateProvider provider) => overrideCam == provider;
    void Update()
    {
        if (overrideCam is UnityEngine.Object owner && !owner) overrideCam = null;
        var body = localUserViewer?.cachedBody;
        if (body) targetBody = body;
        if (overrideCam != null) overrideCam.GetCameraState(this, ref currentCameraState);
        else if (targetBody)
        {
            // Behind and above the body as its camera params place it, looking where it aims, kicked by recoil.
            var bank = targetBody.GetComponent<InputBankTest>();
            var aim = (bank ? bank.aimDirection : targetBody.transform.forward).normalized;
            var p = targetBody.GetComponent<CameraTargetParams>();
            currentCameraState.rotation = Quaternion.LookRotation(aim) * Quaternion.Euler(p.recoilPitch, p.recoilYaw, 0f);
            currentCameraState.position = targetBody.transform.position + Vector3.up * p.pivotVerticalOffset + aim * p.cameraDepth;
            currentCameraState.fov = p.fovOverride > 0f ? p.fovOverride : 60f;
            float settle = Mathf.Exp(-10f * Time.deltaTime);
            (p.recoilPitch, p.recoilYaw) = (p.recoilPitch * settle, p.recoilYaw * settle);
        }
        if (hud && hud.mainContainer) hud.mainContainer.SetActive(overrideCam == null || overrideCam.IsHudAllowed(this));
    }
}
public class LocalUser
{
    CharacterBody body;
    public UserProfile userProfile = new();
    public CharacterMaster cachedMaster;
    public CameraRigController cameraRigController;
    public CharacterBody cachedBody { get => body ? body : cachedMaster ? cachedMaster.GetBody() : null; set => body = value; }
}
// The host's one local player is always signed in.
public static class LocalUserManager
{
    static readonly LocalUser user = new();
    /// <summary>
    /// This stub always returns the same user, while the game's method returns null when no local
    /// user is signed in.
    /// </summary>
    public static LocalUser GetFirstLocalUser() => user;
}
public class UserProfile
{
    public static event Action<UserProfile, UnlockableDef> onUnlockableGranted;
    public List<string> achievementsList = new();
    readonly List<UnlockableDef> unlockables = new();
    internal void GrantUnlockable(UnlockableDef unlockableDef)
    {
        if (unlockables.Contains(unlockableDef)) return;
        unlockables.Add(unlockableDef);
        onUnlockableGranted?.Invoke(this, unlockableDef);
    }
}
public static class Language
{
    static readonly Dictionary<string, string> strings = new() { ["COMMANDO_BODY_NAME"] = "Commando", ["BEETLE_BODY_NAME"] = "Beetle" };
    public static string GetString(string token) => token != null && strings.TryGetValue(token, out var text) ? text : token;
    public static void SetString(string token, string text) => strings[token] = text;
}
