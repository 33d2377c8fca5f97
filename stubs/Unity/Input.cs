// Plain stand-in for the host (game/engine/loader/modding library), written for this project.
using System.Collections.Generic;
namespace UnityEngine;
public enum KeyCode { A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z }
public static class Input
{
    // Held keys, each with the step (Time.frameCount) in which it counts as just pressed.
    internal static readonly Dictionary<KeyCode, int> held = new();
    public static bool GetKey(KeyCode k) => held.ContainsKey(k);
    public static bool GetKeyDown(KeyCode k) => held.TryGetValue(k, out var f) && Time.frameCount == f;
    // Stand-in: the host presses and releases keys; GetKeyDown holds during the first step after Press.
    public static void Press(KeyCode k) => held.TryAdd(k, Time.frameCount + 1);
    public static void Release(KeyCode k) => held.Remove(k);
}
