/*
 * Keeps the most recently woken manager as a static instance and collects the Spawnpoint-tagged
 * objects when asked.
 */
using UnityEngine;
using Mirror;

public class NetworkHandler : NetworkManager
{
    public static NetworkHandler inst;
    public GameObject[] Spawnpoints;

    void Awake()
    {
        inst = this;
    }

    public void LoadSpawnPoints()
    {
        Spawnpoints = GameObject.FindGameObjectsWithTag("Spawnpoint");
    }
}
