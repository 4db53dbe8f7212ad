// Stand-in for Netcode for GameObjects: the NetworkObject members that the plug-in reads and patches.
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Unity.Netcode
{
    public class NetworkObject : MonoBehaviour
    {
        internal uint GlobalObjectIdHash;
        internal uint PrefabGlobalObjectIdHash;

        public bool? IsSceneObject { get; internal set; }
        public ulong NetworkObjectId { get; internal set; }
        public bool IsSpawned { get; internal set; }

        // Run by the host on each object when a client joins; throws if IsSceneObject was never set.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal uint HostCheckForGlobalObjectIdHashOverride() =>
            IsSceneObject.Value ? GlobalObjectIdHash : PrefabGlobalObjectIdHash;
    }
}
