// The start: does the host's part on the stand-ins. The loader puts the plug-in on its manager
// object, then a client joins and the host runs its check on each object.
using System;
using NetSyncGuard;
using Unity.Netcode;
using UnityEngine;

new GameObject("BepInEx_Manager").AddComponent<Plugin>();
var door = Spawn("Door", null, 1);
door.transform.parent = new GameObject("Level").transform;
door.gameObject.AddComponent<DoorController>();
foreach (var o in new[] { door, Spawn("Lamp", true, 2), Spawn("Player", false, 3) })
    Console.WriteLine(o.name + ": check returned " + o.HostCheckForGlobalObjectIdHashOverride());

static NetworkObject Spawn(string name, bool? sceneObject, uint id)
{
    var o = new GameObject(name).AddComponent<NetworkObject>();
    o.IsSceneObject = sceneObject;
    o.NetworkObjectId = id;
    o.IsSpawned = sceneObject != null;
    o.GlobalObjectIdHash = 1000 + id;
    o.PrefabGlobalObjectIdHash = 2000 + id;
    return o;
}

class DoorController : MonoBehaviour { }
