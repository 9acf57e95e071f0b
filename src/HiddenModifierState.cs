/*
 * Stores one Hidden mode per profile id, reached through Plugin.ModifierState. Setting a mode
 * replaces that profile's previous one, and an unset id reads as default(HiddenMode).
 * SelectableModes orders the three choices and GetDisplayName labels them, for example "Hidden
 * (Lite)".
 */
using System;
using System.Collections.Generic;

namespace YargHiddenNotes
{
    public class HiddenModifierState
    {
        public static readonly IReadOnlyList<HiddenMode> SelectableModes = new[] { HiddenMode.Lite, HiddenMode.Normal, HiddenMode.Aggressive };

        private readonly Dictionary<Guid, HiddenMode> _modes = new Dictionary<Guid, HiddenMode>();

        public static string GetDisplayName(HiddenMode mode)
        {
            return $"Hidden ({mode})";
        }

        public HiddenMode GetModeForProfile(Guid profileId)
        {
            _modes.TryGetValue(profileId, out var mode);
            return mode;
        }

        public void SetModeForProfile(Guid profileId, HiddenMode mode)
        {
            _modes[profileId] = mode;
        }
    }
}
