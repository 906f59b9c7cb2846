// Stand-in for the Mirror networking library. No real network: one process is the host, server and client at once,
// so a [Command] or [ClientRpc] runs as a plain call. The writer and reader hold real bytes.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Mirror;

public class CommandAttribute : Attribute { }
public class ClientRpcAttribute : Attribute { }
/// <summary>
/// This stub sets these flags as plain fields. In Mirror they are read-only.
/// </summary>
public class NetworkIdentity : MonoBehaviour { public bool isServer, isLocalPlayer, hasAuthority; }

public class NetworkBehaviour : MonoBehaviour
{
	NetworkIdentity id => GetComponent<NetworkIdentity>();
	public bool isServer => id.isServer;
	public bool isLocalPlayer => id.isLocalPlayer;
	public bool hasAuthority => id.hasAuthority;
}

public static class NetworkServer
{
	public static bool active;
	internal static List<GameObject> spawned = new List<GameObject>();

	public static void Spawn(GameObject obj) { obj.GetComponent<NetworkIdentity>().isServer = true; spawned.Add(obj); }
	public static void Destroy(GameObject obj) { spawned.Remove(obj); UnityEngine.Object.Destroy(obj); }
}

public class NetworkManager : MonoBehaviour
{
	public GameObject playerPrefab;

	// Starts the server and spawns the host's own player.
	public void StartHost()
	{
		NetworkServer.active = true;
		GameObject player = Instantiate(playerPrefab, playerPrefab.transform.position, playerPrefab.transform.rotation);
		player.GetComponent<NetworkIdentity>().isLocalPlayer = player.GetComponent<NetworkIdentity>().hasAuthority = true;
		NetworkServer.Spawn(player);
	}

	public void StopHost() { StopServer(); StopClient(); }
	public void StopServer() { NetworkServer.active = false; new List<GameObject>(NetworkServer.spawned).ForEach(NetworkServer.Destroy); }

	// The host's client has no connection of its own to close.
	public void StopClient() { }
}

public class NetworkWriter : List<byte> { }

public class NetworkReader
{
	internal byte[] bytes;
	public int Position;
	public int Length => bytes.Length;
	public NetworkReader(byte[] bytes) { this.bytes = bytes; }
}

public static class NetworkWriterExtensions
{
	// Zigzag, then seven bits a byte, so that small negatives stay short.
	public static void WritePackedInt32(this NetworkWriter writer, int value)
	{
		uint u = (uint)(value << 1 ^ value >> 31);
		for (; u >= 0x80; u >>= 7)
			writer.Add((byte)(u | 0x80));
		writer.Add((byte)u);
	}

	// The UTF-8 length, -1 for null, then the bytes.
	public static void WriteString(this NetworkWriter writer, string value)
	{
		writer.WritePackedInt32(value == null ? -1 : Encoding.UTF8.GetByteCount(value));
		writer.AddRange(Encoding.UTF8.GetBytes(value ?? ""));
	}
}

public static class NetworkReaderExtensions
{
	public static int ReadPackedInt32(this NetworkReader reader)
	{
		uint u = 0;
		for (int shift = 0; ; shift += 7)
		{
			// Reading past the end throws IndexOutOfRangeException here, where Mirror throws
			// EndOfStreamException.
			byte b = reader.bytes[reader.Position++];
			u |= (uint)(b & 0x7F) << shift;
			if (b < 0x80)
				return (int)(u >> 1) ^ -(int)(u & 1);
		}
	}

	public static string ReadString(this NetworkReader reader)
	{
		int n = reader.ReadPackedInt32();
		if (n < 0)
			return null;
		reader.Position += n;
		return Encoding.UTF8.GetString(reader.bytes, reader.Position - n, n);
	}
}
