/*
 * Patches Netcode's NetworkObject host check so that any object whose IsSceneObject property reads
 * null is set to false before the original method runs, and logs each fixed object once. Awake
 * looks up the property, its non-public setter and the check method by reflection, and installs
 * the prefix only when all three exist. The prefix, the counters and the logging share static
 * state. Describe builds a readable report from the object's hierarchy path, its MonoBehaviour
 * types and two hash fields read by reflection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BepInEx;
using BepInEx.Logging;
using HarmonyLib;
using Unity.Netcode;
using UnityEngine;

namespace NetSyncGuard
{
    [BepInPlugin(Guid, Name, Version)]
    public class Plugin : BaseUnityPlugin
    {
        public const string Guid = "talvotor.netsyncguard";
        public const string Name = "NetSyncGuard";
        public const string Version = "1.0.0";

        internal static ManualLogSource Log;

        /// <summary>
        /// Instance IDs already logged, so a repeated check on the same object warns only the first
        /// time.
        /// </summary>
        private static readonly HashSet<int> Reported = new HashSet<int>();
        private static PropertyInfo _isSceneObject;
        /// <summary>
        /// Counts caught failures in the prefix; once it reaches 10 the prefix stops doing
        /// anything.
        /// </summary>
        private static int _errors;

        private void Awake()
        {
            Log = Logger;
            try
            {
                _isSceneObject = AccessTools.Property(typeof(NetworkObject), "IsSceneObject");
                var check = AccessTools.Method(
                    typeof(NetworkObject), "HostCheckForGlobalObjectIdHashOverride");
                // A missing setter counts as not found, because the prefix writes the property and
                // would otherwise fail on every call.
                if (_isSceneObject == null || _isSceneObject.GetSetMethod(true) == null
                    || check == null)
                {
                    Logger.LogWarning("NetworkObject.IsSceneObject or HostCheckForGlobalObjectIdHashOverride not found (Netcode changed?); doing nothing");
                    return;
                }
                new Harmony(Guid).Patch(check, prefix: new HarmonyMethod(
                    typeof(Plugin).GetMethod(nameof(HostCheckPrefix),
                        BindingFlags.NonPublic | BindingFlags.Static)));
                Logger.LogInfo(Name + " " + Version + " loaded");
            }
            catch (System.Exception e)
            {
                Logger.LogError("Couldn't apply the join-sync guard: " + e);
            }
        }

        private static void HostCheckPrefix(NetworkObject __instance)
        {
            if (_errors >= 10 || __instance == null) return;
            try
            {
                // Only a null value is replaced; an object already marked true or false is left as
                // it is.
                if (_isSceneObject.GetValue(__instance, null) != null) return;

                _isSceneObject.GetSetMethod(true).Invoke(__instance, new object[] { false });
                if (Reported.Add(__instance.GetInstanceID()))
                    Log.LogWarning("Fixed an object that would have broken joining: " + Describe(__instance));
            }
            catch (System.Exception e)
            {
                _errors++;
                Log.LogWarning("Guard failed (" + _errors + "/10): " + e.Message);
            }
        }

        private static string Field(NetworkObject o, string name)
        {
            try
            {
                var f = AccessTools.Field(typeof(NetworkObject), name);
                // Gives "?" both when the field doesn't exist and when reading it throws, so the
                // report still builds.
                return f == null ? "?" : System.Convert.ToString(f.GetValue(o));
            }
            catch { return "?"; }
        }

        private static string Describe(NetworkObject o)
        {
            var path = o.name;
            try
            {
                // Prepends each ancestor's name, so an object "Door" under "Level/Props" yields
                // "Level/Props/Door".
                for (var p = o.transform.parent; p != null; p = p.parent) path = p.name + "/" + path;
            }
            catch { }
            var comps = "";
            try
            {
                // Null entries are skipped, and each type is listed once with its assembly name.
                comps = string.Join(", ",
                    o.GetComponents<MonoBehaviour>().Where(c => c != null)
                        .Select(c => c.GetType().FullName + " [" + c.GetType().Assembly.GetName().Name + "]")
                        .Distinct().ToArray());
            }
            catch { }
            return "'" + path + "' id=" + o.NetworkObjectId + " spawned=" + o.IsSpawned
                + " hash=" + Field(o, "GlobalObjectIdHash")
                + " prefabHash=" + Field(o, "PrefabGlobalObjectIdHash")
                + " components: " + comps;
        }
    }
}
