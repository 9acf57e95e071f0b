// Stand-in for the rhythm game's own types: a profile's game modifiers, the players, a small English
// text table and the song-start menu (DifficultySelectMenu) with its two menus, built as the game does.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using YARG.Core.Game;
using YARG.Localization;
using YARG.Menu.Navigation;
using YARG.Player;

namespace YARG.Core.Game
{
    /// <summary>
    /// Models a profile's modifier flags and two menus built from them. CreateModifierMenu makes
    /// one ModifierItem for each flag other than None, and each item's callback sets or clears its
    /// flag on the first player's profile. CreateMainMenu joins the names of the set flags into one
    /// card body, or shows the name of None when no flag is set. Each menu call first swaps in a
    /// fresh container and navigation group, so items from an earlier call are dropped rather than
    /// reused.
    /// </summary>
    [Flags]
    public enum Modifier
    {
        None = 0,
        NoFail = 1
    }

    public class YargProfile
    {
        public Guid Id { get; } = Guid.NewGuid();

        public Modifier Modifiers { get; set; }
    }
}

namespace YARG.Player
{
    public class YargPlayer
    {
        public YargProfile Profile { get; set; }
    }

    public static class PlayerContainer
    {
        public static List<YargPlayer> Players { get; } = new List<YargPlayer>();
    }
}

namespace YARG.Localization
{
    public static class Localize
    {
        private static readonly Dictionary<string, string> English = new Dictionary<string, string>
        {
            ["Menu.DifficultySelect.Modifiers"] = "Modifiers",
            ["Modifier.None"] = "None",
            ["Modifier.NoFail"] = "No Fail"
        };

        public static string Key(string section, string name)
        {
            var key = section + "." + name;
            return English.TryGetValue(key, out var text) ? text : key;
        }

        public static string ToLocalizedName(Modifier modifier)
        {
            return Key("Modifier", modifier.ToString());
        }
    }
}

namespace YARG.Menu.Navigation
{
    public class NavigatableBehaviour : MonoBehaviour
    {
    }

    public class NavigationGroup
    {
        private readonly List<NavigatableBehaviour> _navigatables = new List<NavigatableBehaviour>();

        public void AddNavigatable(NavigatableBehaviour navigatable)
        {
            _navigatables.Add(navigatable);
        }

        public void RemoveNavigatable(NavigatableBehaviour navigatable)
        {
            _navigatables.Remove(navigatable);
        }

        public void SelectFirst()
        {
            // Nothing is drawn here, so there is no selection to move.
        }
    }
}

namespace YARG.Menu.DifficultySelect
{
    public class ModifierItem : NavigatableBehaviour
    {
        private bool _active;

        private Action<bool> _onToggle;

        public string Label { get; private set; }

        /// <summary>
        /// Setting a new value calls onToggle, as a press does.
        /// </summary>
        public bool Active
        {
            get => _active;
            set
            {
                if (_active != value)
                {
                    _active = value;
                    _onToggle(value);
                }
            }
        }

        public void Initialize(string label, bool active, Action<bool> onToggle)
        {
            Label = label;
            _active = active;
            _onToggle = onToggle;
        }
    }

    public class DifficultyItem : NavigatableBehaviour
    {
        private readonly TextMeshProUGUI _header = new TextMeshProUGUI();

        private readonly TextMeshProUGUI _body = new TextMeshProUGUI();

        internal void Initialize(string header, string body)
        {
            _header.text = header;
            _body.text = body;
        }
    }

    public class DifficultySelectMenu : MonoBehaviour
    {
        private Transform _container;

        private NavigationGroup _navGroup;

        private ModifierItem _modifierItemPrefab = new GameObject().AddComponent<ModifierItem>();

        private int _playerIndex = 0;

        private static IEnumerable<Modifier> GameModifiers => Enum.GetValues(typeof(Modifier)).Cast<Modifier>().Where(modifier => modifier != Modifier.None);

        private YargProfile Profile => PlayerContainer.Players[_playerIndex].Profile;

        // One item per game modifier, toggling it on the current player's profile, then the start button.
        public void CreateModifierMenu()
        {
            Clear();
            var profile = Profile;
            foreach (var modifier in GameModifiers)
            {
                var item = Instantiate(_modifierItemPrefab, _container);
                item.Initialize(Localize.ToLocalizedName(modifier), profile.Modifiers.HasFlag(modifier), active =>
                {
                    profile.Modifiers = active ? profile.Modifiers | modifier : profile.Modifiers & ~modifier;
                });
                _navGroup.AddNavigatable(item);
            }

            Add<NavigatableBehaviour>();
        }

        // The Modifiers card, listing the player's game modifiers one a line, then the start button.
        public void CreateMainMenu()
        {
            Clear();
            var modifiers = Profile.Modifiers;
            var body = modifiers == Modifier.None
                ? Localize.ToLocalizedName(Modifier.None)
                : string.Join("\n", GameModifiers.Where(modifier => modifiers.HasFlag(modifier)).Select(Localize.ToLocalizedName));
            Add<DifficultyItem>().Initialize(Localize.Key("Menu.DifficultySelect", "Modifiers"), body);
            Add<NavigatableBehaviour>();
        }

        private void Clear()
        {
            _container = new GameObject().transform;
            _navGroup = new NavigationGroup();
        }

        private T Add<T>() where T : NavigatableBehaviour, new()
        {
            var navigatable = new GameObject().AddComponent<T>();
            navigatable.transform.SetParent(_container);
            _navGroup.AddNavigatable(navigatable);
            return navigatable;
        }
    }
}
