/*
 * Serves as the BepInEx entry point. Awake publishes the logger and a new HiddenModifierState as
 * static properties, then applies every Harmony patch in this assembly under PluginGuid; running
 * Awake again would discard every stored mode.
 */
using BepInEx;
using BepInEx.Logging;
using HarmonyLib;

namespace YargHiddenNotes
{
    [BepInPlugin(PluginGuid, "Hidden Notes", "1.0.0")]
    public class Plugin : BaseUnityPlugin
    {
        public const string PluginGuid = "yarghiddennotes";

        public static ManualLogSource Log { get; private set; }

        public static HiddenModifierState ModifierState { get; private set; }

        private void Awake()
        {
            Log = Logger;
            ModifierState = new HiddenModifierState();
            new Harmony(PluginGuid).PatchAll();
            Log.LogInfo("Hidden modes added to the Modifiers menu");
        }
    }
}
