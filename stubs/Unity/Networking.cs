// Plain stand-in for the host (game/engine/loader/modding library), written for this project.
using System;
using System.Collections.Generic;
namespace UnityEngine.Networking;
[AttributeUsage(AttributeTargets.Method)] public class ServerAttribute : Attribute { }
// One host: server and client are the same process.
public static class NetworkServer
{
    /// <summary>
    /// Starts true here, with no server to start; in UNet it stays false until a server is started.
    /// </summary>
    public static bool active = true;
    internal static readonly Dictionary<uint, NetworkIdentity> objects = new();
    internal static uint next;
}
public class NetworkIdentity : MonoBehaviour
{
    internal uint netId;
    void Awake() => NetworkServer.objects[netId = ++NetworkServer.next] = this;
    void OnDestroy() => NetworkServer.objects.Remove(netId);
}
public class NetworkBehaviour : MonoBehaviour
{
    public uint syncVarDirtyBits { get; private set; }
    public void SetDirtyBit(uint bits) => syncVarDirtyBits |= bits;
    public virtual bool OnSerialize(NetworkWriter writer, bool initialState) => false;
    public virtual void OnDeserialize(NetworkReader reader, bool initialState) { }
}
public class NetworkWriter
{
    internal readonly List<byte> bytes = new();
    public void Write(bool v) => bytes.Add(v ? (byte)1 : (byte)0);
    public void Write(Vector3 v) { foreach (var f in new[] { v.x, v.y, v.z }) bytes.AddRange(BitConverter.GetBytes(f)); }
    // Its own overload, or a GameObject would bind to Write(bool) through the implicit bool. Writes its netId (0: none).
    public void Write(GameObject g) => WritePackedUInt32(g && g.GetComponent<NetworkIdentity>() is NetworkIdentity n ? n.netId : 0u);
    /// <summary>
    /// Always four bytes here; UNet packs small values into fewer bytes, so byte counts differ from
    /// the real writer.
    /// </summary>
    public void WritePackedUInt32(uint v) => bytes.AddRange(BitConverter.GetBytes(v));
}
public class NetworkReader
{
    readonly byte[] bytes;
    int pos;
    public NetworkReader(NetworkWriter writer) => bytes = writer.bytes.ToArray();
    public bool ReadBoolean() => bytes[pos++] != 0;
    float F() { pos += 4; return BitConverter.ToSingle(bytes, pos - 4); }
    public Vector3 ReadVector3() => new(F(), F(), F());
    public GameObject ReadGameObject() => NetworkServer.objects.TryGetValue(ReadPackedUInt32(), out var n) && n ? n.gameObject : null;
    public uint ReadPackedUInt32() { pos += 4; return BitConverter.ToUInt32(bytes, pos - 4); }
}
