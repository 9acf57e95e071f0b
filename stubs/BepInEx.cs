// Stand-in for the mod loader (BepInEx): the attribute that marks a plug-in, its base class and the
// log, which writes to the console as the loader's log does.
using System;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    public class BepInPluginAttribute : Attribute
    {
        public BepInPluginAttribute(string guid, string name, string version)
        {
        }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected ManualLogSource Logger { get; } = new ManualLogSource();
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        public void LogError(object data)
        {
            Console.WriteLine($"[Error] {data}");
        }

        public void LogInfo(object data)
        {
            Console.WriteLine($"[Info] {data}");
        }
    }
}
