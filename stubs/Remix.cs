// Stand-in for Rain World's Remix mod menu (Menu.Remix): the options registry, the menu with its mod list, list buttons and Apply button, and one frame of it.
using Menu.Remix.MixedUI;
using RWCustom;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Menu.Remix
{
    public static class MachineConnector
    {
        internal static readonly Dictionary<string, OptionInterface> registeredOIs = [];
        public static void SetRegisteredOI(string id, OptionInterface oi)
        {
            oi.config.Load(Path.Combine(Custom.RootFolderDirectory(), "ModConfigs", id + ".json"));
            registeredOIs[id] = oi;
        }
    }

    public class ConfigContainer : MenuObject
    {
        public enum Mode { ModView, ConfigSearch }
        public static ConfigContainer instance;
        public static ConfigMenuTab menuTab;
        public static UIfocusable FocusedElement;
        public FContainer myContainer = new();
        public Mode _Mode;
        public ConfigContainer(Menu menu, MenuObject owner) : base(menu, owner) => On.Menu.Remix.ConfigContainer.Runctor(this, menu, owner, (self, m, o) =>
        {
            instance = self;
            FocusedElement = null;
            menuTab = new(self);
            foreach (OptionInterface oi in MachineConnector.registeredOIs.Values) oi.Initialize();
            menuTab.modList.RefreshAllButtons();
        });
        public void Update()
        {
            if (menu.mouseMode) FocusedElement = menuTab.items.LastOrDefault(e => e.MouseOver) as UIfocusable;
            foreach (UIelement element in menuTab.items.ToList()) element.Update();
            foreach (UIelement element in menuTab.items.ToList()) element.GrafUpdate(0f);
        }
    }

    public class ConfigMenuTab : OpTab
    {
        public class ButtonManager
        {
            public OpSimpleButton applyButton = new(new(600f, 20f), new(110f, 30f)) { description = "Apply" };
            public ButtonManager(ConfigMenuTab tab) => _SetFocusPointers(tab);
            public void _SetFocusPointers(ConfigMenuTab tab) => On.Menu.Remix.ConfigMenuTab.ButtonManager.Run_SetFocusPointers(this, tab, (self, t) => self.applyButton.SetNextFocusable(UIfocusable.NextDirection.Up, FocusMenuPointer.GetPointer(FocusMenuPointer.MenuUI.Browser)));
        }
        public MenuModList modList;
        public ButtonManager buttonManager;
        public UIelement tabCtrler = new(default, default);
        public ConfigMenuTab(ConfigContainer container) : base(null, "")
        {
            modList = new(container);
            buttonManager = new(this);
            AddItems([.. modList.modButtons, .. modList._roleButtons, buttonManager.applyButton]);
        }
    }

    public class MenuModList
    {
        public interface IAmPartOfModList { }
        public ConfigContainer CfgContainer;
        internal readonly List<ModButton> modButtons;
        public List<ModButton> sortedModButtons, visibleModButtons = [];
        public ListButton[] _roleButtons;
        public string[] _currentSelections = [];
        public bool _SearchMode;
        public MenuModList(ConfigContainer container)
        {
            CfgContainer = container;
            sortedModButtons = modButtons = [.. ModManager.InstalledMods.Select(mod => new ModButton(this, mod.id))];
            foreach (ModButton button in modButtons) button.SetNextFocusable(UIfocusable.NextDirection.Right, FocusMenuPointer.GetPointer(FocusMenuPointer.MenuUI.Items));
            _roleButtons = [.. Enum.GetValues(typeof(ListButton.ButtonRole)).Cast<ListButton.ButtonRole>().Select(role => new ListButton(this, role))];
        }
        public void RefreshAllButtons() => On.Menu.Remix.MenuModList.RunRefreshAllButtons(this, self =>
        {
            self.sortedModButtons = [.. self.modButtons.OrderBy(b => !b.selectEnabled)];
            self._currentSelections = [.. self.sortedModButtons.Where(b => b.selectEnabled).Select(b => b.ModID)];
            int on = self._currentSelections.Length;
            ModButton._ButtonAboveSeparator = on > 0 && on < self.modButtons.Count ? self.sortedModButtons[on - 1] : null;
            ModButton._ButtonBelowSeparator = ModButton._ButtonAboveSeparator == null ? null : self.sortedModButtons[on];
            self.RefreshVisibleButtons();
        });
        /// <summary>
        /// Every sorted button stays visible here, whatever the search mode, while the game's list
        /// hides mods that do not match a search.
        /// </summary>
        public void RefreshVisibleButtons() => On.Menu.Remix.MenuModList.RunRefreshVisibleButtons(this, self =>
        {
            self.visibleModButtons = [.. self.sortedModButtons];
            foreach (ModButton button in self.modButtons) button.isHidden = !self.visibleModButtons.Contains(button);
            for (int i = 0; i < self.visibleModButtons.Count; i++) self.visibleModButtons[i].pos = new(200f, 644f - 30f * i);
        });
        public void _ToggleMod_SubEnable(ModButton button, ref int selections)
        {
            button.selectEnabled = true;
            selections++;
        }
        public void _ToggleMod_SubDisable(ModButton button) => button.selectEnabled = false;

        public class ModButton(MenuModList list, string id) : OpSimpleButton(default, new(250f, 24f))
        {
            public enum IconContext { Normal, Selected }
            public enum ItfType { Blank, Nav }
            public static readonly Color cDark = MenuColorEffect.HexToColor("3C3C3C"), cBlank = MenuColorEffect.HexToColor("D2D2D2"), cGrey = MenuColorEffect.rgbMediumGrey;
            public static ModButton _ButtonAboveSeparator, _ButtonBelowSeparator;
            internal static ModButton lastActive;
            public string ModID = id;
            public bool selectEnabled;
            public IconContext _curIcon;
            public FSprite _icon = new("ModIcon" + IconContext.Normal);
            public ItfType type = MachineConnector.registeredOIs.ContainsKey(id) ? ItfType.Nav : ItfType.Blank;
            public void _UpdateIcon(IconContext context)
            {
                if (context == _curIcon) return;
                _curIcon = context;
                _icon.element = Futile.atlasManager.GetElementWithName("ModIcon" + context);
            }
            public void UpdateColor() => On.Menu.Remix.MenuModList.ModButton.RunUpdateColor(this, self =>
            {
                self.colorEdge = self.selectEnabled ? cBlank : cGrey;
                self._UpdateIcon(self.selectEnabled ? IconContext.Selected : IconContext.Normal);
            });
            public override void Signal(UIfocusable trigger) => On.Menu.Remix.MenuModList.ModButton.RunSignal(this, trigger, (self, t) =>
            {
                int selections = list._currentSelections.Length;
                if (self.selectEnabled) list._ToggleMod_SubDisable(self);
                else list._ToggleMod_SubEnable(self, ref selections);
                list.RefreshAllButtons();
            });
            public override void Update()
            {
                if (Focused) lastActive = this;
                base.Update();
            }
            public override void GrafUpdate(float timeStacker) => UpdateColor();
        }

        public class ListButton(MenuModList list, ListButton.ButtonRole role) : OpSimpleButton(new(200f + 60f * (int)role, 680f), new(50f, 24f))
        {
            public enum ButtonRole { Search, Sort, EnableAll, DisableAll }
            public ButtonRole role = role;
            public override void Update() => On.Menu.Remix.MenuModList.ListButton.RunUpdate(this, self =>
            {
                self.greyedOut = false;
                base.Update();
            });
            /// <summary>
            /// Only the Search role acts in this stub; in the game Sort, EnableAll and DisableAll
            /// also reorder or switch the mods.
            /// </summary>
            public override void Signal(UIfocusable trigger)
            {
                if (role != ButtonRole.Search) return;
                list._SearchMode = !list._SearchMode;
                list.CfgContainer._Mode = list._SearchMode ? ConfigContainer.Mode.ConfigSearch : ConfigContainer.Mode.ModView;
                list.RefreshVisibleButtons();
            }
        }
    }
}
