/*
 * Runs the plug-in against the stub menu outside the game. It registers two players with fresh
 * profiles, adds the Plugin component so its Awake runs as the loader's would, and builds player
 * 1's Modifiers menu. Each command-line argument names an item label whose Active flag is flipped,
 * and the menu is printed after every press. Then, for each player, the private _playerIndex is
 * set by reflection and the song-start menu is rebuilt, printing each Modifiers card's header and
 * indented body.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using TMPro;
using UnityEngine;
using YARG.Core.Game;
using YARG.Menu.DifficultySelect;
using YARG.Menu.Navigation;
using YARG.Player;

namespace YargHiddenNotes.Example
{
    // Does the loader's and the game's part: starts the plug-in and drives the game's menu.
    public static class Program
    {
        public static void Main(string[] args)
        {
            PlayerContainer.Players.Add(new YargPlayer { Profile = new YargProfile() });
            PlayerContainer.Players.Add(new YargPlayer { Profile = new YargProfile() });
            // Awake applies the Harmony patches, so this has to come before any menu is built.
            new GameObject().AddComponent<Plugin>();

            var menu = new GameObject().AddComponent<DifficultySelectMenu>();
            menu.CreateModifierMenu();
            PrintModifierMenu(menu);
            foreach (var label in args)
            {
                // Labels must match exactly, case included. An unknown label is reported and
                // skipped, and the run goes on.
                var item = Navigatables(menu).OfType<ModifierItem>().FirstOrDefault(i => i.Label == label);
                if (item == null)
                {
                    Console.WriteLine($"No item \"{label}\" in the Modifiers menu");
                    continue;
                }

                // The setter runs the item's toggle callback as a press would, so naming the same
                // label twice turns it on and then off again.
                item.Active = !item.Active;
                Console.WriteLine($"Pressed \"{label}\"");
                PrintModifierMenu(menu);
            }

            for (var playerIndex = 0; playerIndex < PlayerContainer.Players.Count; playerIndex++)
            {
                // Only the menu's player index changes here. Both players are printed, though only
                // player 1's menu was toggled.
                AccessTools.Field(typeof(DifficultySelectMenu), "_playerIndex").SetValue(menu, playerIndex);
                menu.CreateMainMenu();
                Console.WriteLine($"Song-start menu of player {playerIndex + 1}:");
                foreach (var card in Navigatables(menu).OfType<DifficultyItem>())
                {
                    Console.WriteLine($"  {Field<TextMeshProUGUI>(card, "_header").text}");
                    // Indents every line of a multi-line body, so "No Fail\nHidden (Lite)" prints
                    // as two lines indented four spaces.
                    Console.WriteLine($"    {Field<TextMeshProUGUI>(card, "_body").text.Replace("\n", "\n    ")}");
                }
            }
        }

        private static T Field<T>(object target, string name)
        {
            return (T)AccessTools.Field(target.GetType(), name).GetValue(target);
        }

        private static List<NavigatableBehaviour> Navigatables(DifficultySelectMenu menu)
        {
            // Reads the nav group's list in insertion order, which is the menu's order. Each
            // Create call replaces the group, so the list has to be read again after every
            // rebuild.
            return Field<List<NavigatableBehaviour>>(Field<NavigationGroup>(menu, "_navGroup"), "_navigatables");
        }

        private static void PrintModifierMenu(DifficultySelectMenu menu)
        {
            Console.WriteLine("Modifiers menu of player 1:");
            foreach (var navigatable in Navigatables(menu))
            {
                Console.WriteLine(navigatable is ModifierItem item ? $"  [{(item.Active ? "x" : " ")}] {item.Label}" : "  [Start]");
            }
        }
    }
}
