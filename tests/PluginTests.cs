/*
 * Each test swaps the console for a buffer and then adds Plugin to a fresh game object, so the
 * stub's AddComponent runs the plug-in's Awake. The first test reads the load line and the Harmony
 * prefix that Awake leaves behind. The second test calls the patched NetworkObject check and
 * compares the return values, the flag changes and the exact log text.
 */
using System;
using System.IO;
using HarmonyLib;
using Unity.Netcode;
using UnityEngine;
using Xunit;

namespace NetSyncGuard.Tests
{
    // Both tests read the console, so they stay in one class and never run in parallel.
    public class PluginTests
    {
        private const string Loaded = "[Info:NetSyncGuard] NetSyncGuard 1.0.0 loaded";
        /// <summary>
        /// The stub ManualLogSource writes through Console, so every log line lands in this buffer.
        /// </summary>
        private readonly StringWriter _console = new StringWriter();

        public PluginTests()
        {
            Console.SetOut(_console);
            // xUnit creates a new instance for each test, so every test captures its own load line
            // first.
            new GameObject("BepInEx_Manager").AddComponent<Plugin>();
        }

        /// <summary>
        /// A null sceneObject leaves the flag unset; 7, 11 and 22 are chosen to be easy to spot in
        /// the warning text.
        /// </summary>
        private static NetworkObject Make(string name, bool? sceneObject)
        {
            var o = new GameObject(name).AddComponent<NetworkObject>();
            o.IsSceneObject = sceneObject;
            o.NetworkObjectId = 7;
            o.IsSpawned = true;
            o.GlobalObjectIdHash = 11;
            o.PrefabGlobalObjectIdHash = 22;
            return o;
        }

        [Fact]
        public void LoadLogsAndPatchesTheCheck()
        {
            Assert.Contains(Loaded, _console.ToString());
            var check = AccessTools.Method(typeof(NetworkObject), "HostCheckForGlobalObjectIdHashOverride");
            Assert.Contains(Harmony.GetPatchInfo(check).Prefixes, p => p.owner == Plugin.Guid);
        }

        [Fact]
        public void GuardSetsAnUnsetObjectOnceAndLeavesSetOnesAlone()
        {
            var unset = Make("Obj", null);
            unset.transform.parent = new GameObject("Parent").transform;
            unset.gameObject.AddComponent<Marker>();
            // This first call applies the fix, and the second call below must not log again, since
            // the expected output holds exactly one warning.
            unset.HostCheckForGlobalObjectIdHashOverride();

            Assert.Equal(22u, unset.HostCheckForGlobalObjectIdHashOverride());
            Assert.False(unset.IsSceneObject);
            Assert.Equal(11u, Make("Scene", true).HostCheckForGlobalObjectIdHashOverride());
            Assert.Equal(22u, Make("Prefab", false).HostCheckForGlobalObjectIdHashOverride());
            // The path joins the parent and object names with '/', and the components appear in
            // the order they were added, each followed by its assembly name in brackets.
            Assert.Equal(Loaded + Environment.NewLine + "[Warning:NetSyncGuard] Fixed an object that would have "
                + "broken joining: 'Parent/Obj' id=7 spawned=True hash=11 prefabHash=22 components: "
                + "Unity.Netcode.NetworkObject [Stubs], NetSyncGuard.Tests.PluginTests+Marker [NetSyncGuard.Tests]"
                + Environment.NewLine, _console.ToString());
        }

        private class Marker : MonoBehaviour { }
    }
}
