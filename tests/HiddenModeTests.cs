/*
 * Tests the Hidden items with xUnit. The static constructor starts the plug-in once. Each test
 * registers a new player in the shared static PlayerContainer and points a new menu at it through
 * the private _playerIndex, so no two tests share a profile. Items are pressed through their
 * Active setter, and menus are rebuilt to check what was stored.
 */
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using TMPro;
using UnityEngine;
using Xunit;
using YARG.Core.Game;
using YARG.Menu.DifficultySelect;
using YARG.Menu.Navigation;
using YARG.Player;

namespace YargHiddenNotes.Tests
{
    public class HiddenModeTests
    {
        static HiddenModeTests()
        {
            // Started once, as the loader does: Awake applies the patches.
            new GameObject().AddComponent<Plugin>();
        }

        private static DifficultySelectMenu MenuOfNewPlayer()
        {
            PlayerContainer.Players.Add(new YargPlayer { Profile = new YargProfile() });
            var menu = new GameObject().AddComponent<DifficultySelectMenu>();
            // Count - 1 is the player just added. Players are never removed, so the list grows by
            // one with every call.
            AccessTools.Field(typeof(DifficultySelectMenu), "_playerIndex").SetValue(menu, PlayerContainer.Players.Count - 1);
            return menu;
        }

        private static T Field<T>(object target, string name)
        {
            return (T)AccessTools.Field(target.GetType(), name).GetValue(target);
        }

        private static List<NavigatableBehaviour> Navigatables(DifficultySelectMenu menu)
        {
            return Field<List<NavigatableBehaviour>>(Field<NavigationGroup>(menu, "_navGroup"), "_navigatables");
        }

        private static ModifierItem Item(DifficultySelectMenu menu, string label)
        {
            // Single throws unless exactly one item has the label, so a missing or duplicated item
            // fails the test.
            return Navigatables(menu).OfType<ModifierItem>().Single(item => item.Label == label);
        }

        private static string CardBody(DifficultySelectMenu menu)
        {
            menu.CreateMainMenu();
            // Rebuilding the main menu replaces the nav group, so CreateModifierMenu must run
            // again before Item can find modifier items.
            return Field<TextMeshProUGUI>(Navigatables(menu).OfType<DifficultyItem>().Single(), "_body").text;
        }

        [Fact]
        public void ModifierMenuListsHiddenModesBeforeStartButton()
        {
            var menu = MenuOfNewPlayer();
            menu.CreateModifierMenu();
            Item(menu, "Hidden (Normal)").Active = true;
            menu.CreateModifierMenu();

            var navigatables = Navigatables(menu);
            var container = Field<Transform>(menu, "_container");
            // Every navigatable must also be a child of the container, in the same order.
            Assert.Equal(navigatables, Enumerable.Range(0, container.childCount).Select(i => container.GetChild(i).GetComponent<NavigatableBehaviour>()));
            // Game modifiers come first, then the modes in SelectableModes order, then the start
            // button. Normal is still on after the rebuild, which shows it was stored.
            Assert.Equal(
                new[] { "No Fail False", "Hidden (Lite) False", "Hidden (Normal) True", "Hidden (Aggressive) False", "start" },
                navigatables.Select(navigatable => navigatable is ModifierItem item ? $"{item.Label} {item.Active}" : "start"));
        }

        [Fact]
        public void HiddenItemsAreOneModePerProfile()
        {
            var menu = MenuOfNewPlayer();
            var other = MenuOfNewPlayer();
            menu.CreateModifierMenu();
            other.CreateModifierMenu();
            Item(menu, "Hidden (Lite)").Active = true;
            Item(menu, "Hidden (Aggressive)").Active = true;
            Item(other, "Hidden (Lite)").Active = true;
            // Turning Aggressive on switched Lite off in the same open menu, and the other
            // profile's Lite did not turn it back on.
            Assert.False(Item(menu, "Hidden (Lite)").Active);

            menu.CreateModifierMenu();
            Assert.True(Item(menu, "Hidden (Aggressive)").Active);
            Item(menu, "Hidden (Aggressive)").Active = false;
            menu.CreateModifierMenu();
            other.CreateModifierMenu();
            // Turning the chosen mode off leaves the profile with no mode, and No Fail stays off.
            Assert.All(Navigatables(menu).OfType<ModifierItem>(), item => Assert.False(item.Active));
            Assert.True(Item(other, "Hidden (Lite)").Active);
        }

        [Fact]
        public void ModifiersCardShowsTheChosenMode()
        {
            var menu = MenuOfNewPlayer();
            Assert.Equal("None", CardBody(menu));

            menu.CreateModifierMenu();
            Item(menu, "Hidden (Lite)").Active = true;
            Assert.Equal("Hidden (Lite)", CardBody(menu));

            menu.CreateModifierMenu();
            Item(menu, "No Fail").Active = true;
            // Game modifiers are listed before the Hidden mode, one per line.
            Assert.Equal("No Fail\nHidden (Lite)", CardBody(menu));
        }
    }
}
