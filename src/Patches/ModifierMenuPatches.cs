/*
 * Hooks two build methods of the difficulty select menu with Harmony postfixes to show and edit a
 * Hidden mode stored per profile. Private menu fields are looked up once by reflection into static
 * handles, and a missing handle makes the affected postfix return without changes. The submenu
 * postfix clones the modifier item prefab for each selectable mode and places the clones before
 * the start button. Each toggle is written into Plugin.ModifierState, keyed by profile id. The
 * main menu postfix reads that mode back into the Modifiers summary card, and both postfixes log
 * and swallow any exception so the menu still builds.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using HarmonyLib;
using YARG.Core.Game;
using YARG.Localization;
using YARG.Menu.DifficultySelect;
using YARG.Menu.Navigation;
using YARG.Player;

namespace YargHiddenNotes.Patches
{
    /// <summary>
    /// Adds the Hidden modes to the per-player Modifiers menu.
    /// </summary>
    [HarmonyPatch(typeof(DifficultySelectMenu))]
    internal static class ModifierMenuPatches
    {
        /// <summary>
        /// AccessTools.Field yields null when the named field is not found, so every use of these
        /// handles checks for null first.
        /// </summary>
        private static readonly FieldInfo ContainerField = AccessTools.Field(typeof(DifficultySelectMenu), "_container");

        private static readonly FieldInfo NavGroupField = AccessTools.Field(typeof(DifficultySelectMenu), "_navGroup");

        private static readonly FieldInfo ModifierItemPrefabField = AccessTools.Field(typeof(DifficultySelectMenu), "_modifierItemPrefab");

        private static readonly FieldInfo PlayerIndexField = AccessTools.Field(typeof(DifficultySelectMenu), "_playerIndex");

        /// <summary>
        /// Holds the group's navigatables in order, and the last one is treated as the start
        /// button.
        /// </summary>
        private static readonly FieldInfo NavGroupItemsField = AccessTools.Field(typeof(NavigationGroup), "_navigatables");

        private static readonly FieldInfo DifficultyItemHeaderField = AccessTools.Field(typeof(DifficultyItem), "_header");

        private static readonly FieldInfo DifficultyItemBodyField = AccessTools.Field(typeof(DifficultyItem), "_body");

        /// <summary>
        /// Returns null when the index field is missing, the player list is null or the index falls
        /// outside the list.
        /// </summary>
        private static YargPlayer GetCurrentPlayer(DifficultySelectMenu menu)
        {
            if (PlayerIndexField == null)
            {
                return null;
            }

            // Unboxes the private index, which is used to pick this menu's player from
            // PlayerContainer.Players.
            var playerIndex = (int)PlayerIndexField.GetValue(menu);
            var players = PlayerContainer.Players;
            if (players == null || playerIndex < 0 || playerIndex >= players.Count)
            {
                return null;
            }

            return players[playerIndex];
        }

        /// <summary>
        /// Add one modifier item per selectable Hidden mode, before the start button.
        /// </summary>
        [HarmonyPatch("CreateModifierMenu")]
        [HarmonyPostfix]
        private static void CreateModifierMenu_Postfix(DifficultySelectMenu __instance)
        {
            try
            {
                var state = Plugin.ModifierState;
                if (state == null)
                {
                    return;
                }

                var profile = GetCurrentPlayer(__instance)?.Profile;
                if (profile == null)
                {
                    return;
                }

                var container = ContainerField?.GetValue(__instance) as UnityEngine.Transform;
                var navGroup = NavGroupField?.GetValue(__instance) as NavigationGroup;
                var prefab = ModifierItemPrefabField?.GetValue(__instance) as ModifierItem;
                if (container == null || navGroup == null || prefab == null)
                {
                    return;
                }

                // Navigatables always include the start button at the end.
                var insertIndex = Math.Max(0, container.childCount - 1);

                NavigatableBehaviour startNavigatable = null;
                var items = NavGroupItemsField?.GetValue(navGroup) as List<NavigatableBehaviour>;
                // Takes the last navigatable as the start button.
                if (items != null && items.Count > 0)
                {
                    startNavigatable = items[items.Count - 1];
                }
                // Detaching it lets it be appended again after the new items, so it stays last in
                // navigation order.
                if (startNavigatable != null)
                {
                    navGroup.RemoveNavigatable(startNavigatable);
                }

                // The id and starting mode are read once; every toggle callback writes through the
                // shared state by this id.
                var profileId = profile.Id;
                var currentMode = state.GetModeForProfile(profileId);
                // Filled as items are created, so by the time a user toggles an item it holds
                // every clone for this menu.
                var createdItems = new Dictionary<HiddenMode, ModifierItem>();

                foreach (var mode in HiddenModifierState.SelectableModes)
                {
                    var capturedMode = mode;
                    var item = UnityEngine.Object.Instantiate(prefab, container);
                    // Each clone starts checked only when its mode equals the stored mode.
                    item.Initialize(HiddenModifierState.GetDisplayName(capturedMode), currentMode == capturedMode, active =>
                    {
                        if (active)
                        {
                            state.SetModeForProfile(profileId, capturedMode);

                            // Radio-button behavior: only one mode may be active at a time.
                            foreach (var pair in createdItems)
                            {
                                // Null entries, including Unity objects that are already
                                // destroyed, are skipped.
                                if (pair.Key != capturedMode && pair.Value != null)
                                {
                                    pair.Value.Active = false;
                                }
                            }
                        }
                        else if (state.GetModeForProfile(profileId) == capturedMode)
                        {
                            // Clears only while the stored mode is still this one, so unchecking
                            // an item whose mode was already replaced keeps the new choice.
                            state.SetModeForProfile(profileId, HiddenMode.Off);
                        }
                    });

                    // insertIndex starts at the last child slot: with five children (four
                    // modifiers and the start button) it is 4, so clones take sibling indices 4, 5
                    // and so on and push the start button to the end; an empty container gives 0.
                    item.transform.SetSiblingIndex(insertIndex++);
                    navGroup.AddNavigatable(item);
                    createdItems[capturedMode] = item;
                }

                if (startNavigatable != null)
                {
                    navGroup.AddNavigatable(startNavigatable);
                }

                // Selection is reset only once the group has been rebuilt with the start button
                // back at the end.
                navGroup.SelectFirst();
            }
            catch (Exception ex)
            {
                // A failure leaves the menu as the game built it, possibly with some clones
                // already added.
                Plugin.Log?.LogError($"Failed to inject Hidden modifiers into Modifiers menu: {ex}");
            }
        }

        /// <summary>
        /// Reflect the selected Hidden mode in the Modifiers summary card so the setting is visible
        /// after leaving the submenu and returning to the main song-start menu.
        /// </summary>
        [HarmonyPatch("CreateMainMenu")]
        [HarmonyPostfix]
        private static void CreateMainMenu_Postfix(DifficultySelectMenu __instance)
        {
            try
            {
                var state = Plugin.ModifierState;
                if (state == null)
                {
                    return;
                }

                var profile = GetCurrentPlayer(__instance)?.Profile;
                if (profile == null)
                {
                    return;
                }

                // With Off stored, the card keeps the text the game gave it.
                var mode = state.GetModeForProfile(profile.Id);
                if (mode == HiddenMode.Off)
                {
                    return;
                }

                var container = ContainerField?.GetValue(__instance) as UnityEngine.Transform;
                if (container == null || DifficultyItemHeaderField == null || DifficultyItemBodyField == null)
                {
                    return;
                }

                // The card is found by its localized header, and the localized None name marks an
                // empty modifier list.
                var modifiersLabel = Localize.Key("Menu.DifficultySelect", "Modifiers");
                var noneLabel = Localize.ToLocalizedName(Modifier.None);
                var hiddenLabel = HiddenModifierState.GetDisplayName(mode);

                for (var i = 0; i < container.childCount; i++)
                {
                    var difficultyItem = container.GetChild(i).GetComponent<DifficultyItem>();
                    if (difficultyItem == null)
                    {
                        continue;
                    }

                    var header = DifficultyItemHeaderField.GetValue(difficultyItem) as TMPro.TextMeshProUGUI;
                    var body = DifficultyItemBodyField.GetValue(difficultyItem) as TMPro.TextMeshProUGUI;
                    if (header == null || body == null)
                    {
                        continue;
                    }

                    // Ordinal match, so the header must equal the localized label exactly.
                    if (!string.Equals(header.text, modifiersLabel, StringComparison.Ordinal))
                    {
                        continue;
                    }

                    // The trimmed body decides the edit: empty text or the None label is replaced
                    // by the mode name, and other text gets the name appended on a new line. A
                    // body that already contains the name is left as is, so a repeat run adds no
                    // duplicate.
                    var existingBodyText = body.text?.Trim() ?? string.Empty;
                    if (string.IsNullOrEmpty(existingBodyText) || string.Equals(existingBodyText, noneLabel, StringComparison.Ordinal))
                    {
                        body.text = hiddenLabel;
                    }
                    else if (!existingBodyText.Contains(hiddenLabel, StringComparison.Ordinal))
                    {
                        body.text = existingBodyText + "\n" + hiddenLabel;
                    }

                    // Only the first Modifiers card is handled, whether or not its text changed.
                    break;
                }
            }
            catch (Exception ex)
            {
                // Errors are logged only, so the summary card may simply lack the Hidden mode.
                Plugin.Log?.LogError($"Failed to update Modifiers summary card for Hidden modifier: {ex}");
            }
        }
    }
}
