/*
 * Adds a column of tag buttons beside the Remix mod list in Rain World, used to filter the list by
 * tag and to assign tags to mods. The hooks are installed once, in OnModsInit. Each time the
 * config menu is built, the tag data is loaded and one TagButton is created per shown tag, plus a
 * final "Untagged" button. Focusing a tag button puts its tag into the shared static filter, and
 * the RefreshVisibleButtons hook then lays out only the matching mods. Holding a tag button
 * switches on tagging mode, in which clicking a mod adds or removes the filtered tags instead of
 * its normal action; the tag sets are stored as string Configurables in Tags.
 */
using BepInEx;
using Menu;
using Menu.Remix;
using Menu.Remix.MixedUI;
using Menu.Remix.MixedUI.ValueTypes;
using RWCustom;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using static Menu.Remix.MenuModList;
using static RWCustom.Custom;

namespace ModTags
{
    [BepInPlugin(PLUGIN_ID, NAME, VERSION)]
    public class Plugin : BaseUnityPlugin
    {

        #region metadetails
        public const string AUTHOR = "zennovia";
        public const string NAME = "ModTags";
        public const string VERSION = "0.0.2.3";
        /// <summary>
        /// Used both as the BepInEx plugin id and as the key under which the Tags interface is
        /// registered.
        /// </summary>
        public const string PLUGIN_ID = AUTHOR + "." + NAME;
        /// <summary>
        /// Guards the OnModsInit body, so hooks and the Tags interface are set up only on the first
        /// call.
        /// </summary>
        private bool _init = false;
        public bool init = false;
        #endregion

        #region pluginHooks
        /// <summary>
        /// Kept so that the nested classes can log through this plugin's Logger.
        /// </summary>
        private static Plugin plugin;
        private static Tags modTags;
        /// <summary>
        /// These hold the game's own separator buttons, so they can be restored once the filter or
        /// tagging layout is no longer applied.
        /// </summary>
        private static ModButton buttonAboveSeparator;
        private static ModButton buttonBelowSeparator;
        // Add hooks
        private void OnEnable()
        {
            plugin = this;
            On.RainWorld.OnModsInit += RainWorld_OnModsInit;
        }

        private void RainWorld_OnModsInit(On.RainWorld.orig_OnModsInit orig, RainWorld self)
        {
            // The original runs first, so the installed mods are known before Tags binds one
            // configurable per mod.
            orig(self);
            if (_init) return;
            _init = true;
            try
            {
                On.Menu.Remix.ConfigContainer.ctor += ConfigContainer_ctor;
                On.Menu.Remix.ConfigMenuTab.ButtonManager._SetFocusPointers += ButtonManager_SetFocusPointers;
                On.Menu.Remix.MenuModList.RefreshAllButtons += MenuModList_RefreshAllButtons;
                On.Menu.Remix.MenuModList.RefreshVisibleButtons += MenuModList_RefreshVisibleButtons;
                On.Menu.Remix.MixedUI.FocusMenuPointer.GetPointed += FocusMenuPointer_GetPointed;
                On.Menu.Remix.MenuModList.ListButton.Update += ListButton_Update;
                On.Menu.Remix.MenuModList.ModButton.UpdateColor += ModButton_UpdateColor;
                On.Menu.Remix.MenuModList.ModButton.Signal += ModButton_Signal;
                modTags = new();
                // Creating Tags binds a configurable for every installed mod, so this must run
                // after orig above.
                MachineConnector.SetRegisteredOI(PLUGIN_ID, modTags);
                init = true;
            }
            catch (Exception e)
            {
                Logger.LogError(e);
                // Rethrown after logging, so a failed setup is not silently ignored.
                throw;
            }
            // When a modtags.json file exists in the root folder, the game is sent straight to the
            // modding menu.
            if (File.Exists(Path.Combine(RootFolderDirectory(), "modtags.json"))) self.processManager.RequestMainProcessSwitch(ProcessManager.ProcessID.ModdingMenu);
        }

        /// <summary>
        /// Is null while no config menu exists; the tagging setter checks for this.
        /// </summary>
        private static MenuModList list => ConfigContainer.menuTab.modList;

        private void ButtonManager_SetFocusPointers(On.Menu.Remix.ConfigMenuTab.ButtonManager.orig__SetFocusPointers orig, ConfigMenuTab.ButtonManager self, ConfigMenuTab tab)
        {
            orig(self, tab);
            // Up from the Apply button goes to the tag pointer, which returns the last tag button
            // when the focused element is an OpSimpleButton and the direction is Up.
            self.applyButton.SetNextFocusable(UIfocusable.NextDirection.Up, TagButton.pointer);
        }

        #region listbuttons and sorted modbuttons
        /// <summary>
        /// Tagging mode: while on, clicks on mod buttons edit tags, and the list shows matching
        /// mods above a separator.
        /// </summary>
        static bool _tagging = false;
        public static bool tagging
        {
            get => _tagging;
            set
            {
                if (_tagging == value) return;
                _tagging = value;
                if(list == null) return;
                // On leaving tagging mode, _curIcon is moved off its saved value before
                // _UpdateIcon gets that saved value, so the icon is re-applied over the
                // Circle20/MonkA element set in ModButton_UpdateColor.
                if (!tagging)
                {
                    foreach(ModButton modButton in list.sortedModButtons)
                    {
                        ModButton.IconContext icon = modButton._curIcon;
                        modButton._curIcon = ModButton.IconContext.Selected;
                        if (modButton._curIcon == icon) modButton._curIcon = ModButton.IconContext.Normal;
                        modButton._UpdateIcon(icon);
                    }
                }
                list.RefreshVisibleButtons();
            }
        }

        private UIfocusable FocusMenuPointer_GetPointed(On.Menu.Remix.MixedUI.FocusMenuPointer.orig_GetPointed orig, FocusMenuPointer self, UIfocusable.NextDirection dir)
        {
            // Moving right from the mod list returns to the tag button that was focused last,
            // instead of the default target.
            if (self.menuUI == FocusMenuPointer.MenuUI.Items && dir == UIfocusable.NextDirection.Right && TagButton.lastFocused != null) return TagButton.lastFocused;
            return orig(self, dir);
        }

        /// <summary>
        /// Tags of the currently focused tag buttons; an empty-string entry stands for "mods with
        /// no tags".
        /// </summary>
        static readonly HashSet<string> filter = [];
        /// <summary>
        /// Maps each default tag to an atlas element name for its icon. The keys also form the
        /// default shown-tag list in the Tags constructor.
        /// </summary>
        static readonly Dictionary<string, string> defaultIcons = new()
        {
            {"Arenas", "Multiplayer_Death"},
            {"Regions", "ShortcutGate"},
            {"Campaigns", "GuidanceMoon"},
            {"Creatures", "Kill_Green_Lizard"},
            {"Game Mechanics", "FlowerMarker"},
            {"Items", "Symbol_DangleFruit"},
            {"Cosmetics", "GuidanceSlugcat"},
            {"Game Modes", "smallKarmaRingReinforced"},
            {"Dependency", "disableAll"},
            {"Accessibility", "Kill_Overseer"},
            {"Translations", "ScholarB"},
            {"Tools","Cursor"},
            {"Custom Slugcat", "Kill_Slugcat"},
            { " ", ""}
        };
        /// <summary>
        /// Order in this list gives each button's vertical slot, its Up/Down neighbours and the
        /// saved tag order.
        /// </summary>
        static readonly List<TagButton> tagButtons = [];
        private void ConfigContainer_ctor(On.Menu.Remix.ConfigContainer.orig_ctor orig, ConfigContainer self, Menu.Menu menu, Menu.MenuObject owner)
        {
            // The static state is reset each time the menu is built, so buttons from a previous
            // menu are not kept in the lists.
            _tagging = false;
            tagButtons.Clear();
            filter.Clear();
            // Loaded before orig, so shownTags and tag2icon are ready when the buttons are created
            // below.
            modTags.Load();
            orig(self, menu, owner);
            ConfigContainer.menuTab.myContainer.MoveToFront();
            ConfigContainer.menuTab.tabCtrler.myContainer.HandleAddedToContainer(self.myContainer);
            ConfigContainer.menuTab.tabCtrler.myContainer.MoveToBack();
            foreach (string tag in modTags.shownTags)
            {
                // The indexer is safe here because Load adds a tag to shownTags only after
                // LoadTagIcon has cached its icon.
                TagButton tagButton = new(tag, modTags.tag2icon[tag]);
                ConfigContainer.menuTab.AddItems(tagButton);
            }
            // The empty-tag button is added last, so it always sits at the bottom. Hold ignores
            // it, and reordering never swaps with it.
            ConfigContainer.menuTab.AddItems(new TagButton("", new Tags.TagIcon("Sandbox_SmallQuestionmark", Color.white)));
        }

        /// <summary>
        /// True while RefreshVisibleButtons has replaced the game's separator buttons. It is reset
        /// on a full refresh so the game's new separators are captured again.
        /// </summary>
        static bool changedSeparators = false;
        private void MenuModList_RefreshAllButtons(On.Menu.Remix.MenuModList.orig_RefreshAllButtons orig, MenuModList self)
        {
            changedSeparators = false;
            orig(self);
        }


        /// <summary>
        /// Temporarily replaces sortedModButtons for the layout done by orig. For example, with
        /// sorted [A,B,C,D] and B, D matching the filter, the list becomes [B,D]. With tagging on
        /// as well it becomes [B,D,A,C], with D above the separator and A below it.
        /// </summary>
        private void MenuModList_RefreshVisibleButtons(On.Menu.Remix.MenuModList.orig_RefreshVisibleButtons orig, MenuModList self)
        {
            List<ModButton> sorted = self.sortedModButtons;
            // Capture only while the game's values are in place; otherwise the values written
            // below would be saved as the game's.
            if (!changedSeparators)
            {
                buttonAboveSeparator = ModButton._ButtonAboveSeparator;
                buttonBelowSeparator = ModButton._ButtonBelowSeparator;
            }
            bool changed = false;
            if (!self._SearchMode)
            {
                if (filter.Count > 0)
                {
                    self.sortedModButtons = [.. sorted.Where(button => modTags.ModInTags(button.ModID, filter))];
                    ModButton._ButtonBelowSeparator = null;
                    ModButton._ButtonAboveSeparator = null;
                    changed = true;
                }
                if (tagging)
                {
                    // When nothing matches, the full list is used with no separator; the filter
                    // step above has already cleared the separator fields.
                    if (self.sortedModButtons.Count > 0)
                    {
                        ModButton._ButtonAboveSeparator = self.sortedModButtons.Last();
                        // Except keeps the original order of the non-matching mods. FirstOrDefault
                        // gives null when every mod matched.
                        IEnumerable<ModButton> rest = sorted.Except(self.sortedModButtons);
                        ModButton._ButtonBelowSeparator = rest.FirstOrDefault();
                        self.sortedModButtons.AddRange(rest);
                        changed = true;
                    }
                    else self.sortedModButtons = sorted;
                }
            }
            // The saved separators are written back only on the change from replaced to not
            // replaced. While still replaced, the values set above stay in place.
            if (changedSeparators != changed)
            {
                if (!changed)
                {
                    ModButton._ButtonAboveSeparator = buttonAboveSeparator;
                    ModButton._ButtonBelowSeparator = buttonBelowSeparator;
                }
                changedSeparators = changed;
            }
            orig(self);
            // The real order is restored after layout, so other code still sees the unfiltered
            // list.
            self.sortedModButtons = sorted;
        }

        private void ListButton_Update(On.Menu.Remix.MenuModList.ListButton.orig_Update orig, ListButton self)
        {
            orig(self);
            // While tagging, list buttons whose role enum value is at or after Sort are greyed
            // out.
            if (tagging && self.role >= ListButton.ButtonRole.Sort) self.greyedOut = true;
        }

        private void ModButton_UpdateColor(On.Menu.Remix.MenuModList.ModButton.orig_UpdateColor orig, ModButton self)
        {
            orig(self);
            if (!tagging) return;
            // In tagging mode the icon acts as a checkbox: Circle20 for mods matching the filter,
            // MonkA for the rest. The edge colour also dims the mods that don't match.
            bool withFilter = modTags.ModInTags(self.ModID, filter);
            self._icon.element = Futile.atlasManager.GetElementWithName(withFilter ? "Circle20" : "MonkA");
            if (!withFilter) self.colorEdge = ModButton.cDark;
            else if (self.type == ModButton.ItfType.Nav) self.colorEdge = ModButton.cBlank;
            else self.colorEdge = ModButton.cGrey;
        }

        /// <summary>
        /// In tagging mode orig is skipped, so a click does not enable or disable the mod. A mod
        /// that matches any filter tag loses every filter tag; otherwise it gains each non-empty
        /// filter tag. Each Add/Remove call writes the config file.
        /// </summary>
        private void ModButton_Signal(On.Menu.Remix.MenuModList.ModButton.orig_Signal orig, ModButton self, UIfocusable uifocusable)
        {
            if (!tagging) { orig(self, uifocusable); return; }
            if (modTags.ModInTags(self.ModID, filter))
            {
                foreach (string tag in filter) modTags.RemoveMod(self.ModID, tag);
                self.PlaySound(SoundID.MENU_Checkbox_Uncheck);
            }
            else
            {
                foreach (string tag in filter) if (tag != "") modTags.AddMod(self.ModID, tag);
                self.PlaySound(SoundID.MENU_Checkbox_Check);
            }
        }
        #endregion

        /// <summary>
        /// Stores tag data through Remix configurables: one encoded string per installed mod, one
        /// for the shown-tag order, and one per tag for its icon and colour.
        /// </summary>
        public class Tags : OptionInterface
        {
            /// <summary>
            /// Display order of the non-empty tags; this order sets the order of the TagButtons.
            /// </summary>
            public List<string> shownTags = [];
            private readonly Dictionary<string, Configurable<string>> modConfigs = [];
            /// <summary>
            /// The in-memory tag sets, read by all queries. Changes reach modConfigs through
            /// UpdateModTags.
            /// </summary>
            public Dictionary<string, HashSet<string>> mod2tags = [];
            /// <summary>
            /// Bound lazily, in LoadTagIcon, the first time each tag is seen.
            /// </summary>
            private readonly Dictionary<string, Configurable<string>> tagConfigs = [];
            public Dictionary<string, TagIcon> tag2icon = [];
            public class TagIcon
            {
                /// <summary>
                /// Format is the hex colour, a newline, then the icon name; the string constructor
                /// below parses it back.
                /// </summary>
                public override string ToString() => MenuColorEffect.ColorToHex(color) + "\n" + icon;
                public string icon = "";
                public Color color;
                public TagIcon(string str)
                {
                    // Without a second line the icon stays empty, and TagButton then falls back to
                    // Circle20 unless the atlas has an element of that name.
                    string[] split = str.Split('\n');
                    if (split.Length != 0)
                    {
                        color = MenuColorEffect.HexToColor(split[0]);
                        if (split.Length > 1) icon = split[1];
                    }
                }
                public TagIcon(string icon, Color color)
                {
                    this.icon = icon;
                    this.color = color;
                }
            }
            readonly Configurable<string> shownTagsConfig;
            /// <summary>
            /// Drops empty names and passes each name through ToTitleCase, then wraps it in quotes,
            /// one per line. DecodeTags trims only quote characters, so whitespace inside a name
            /// survives a round trip.
            /// </summary>
            private static string EncodeTags(IEnumerable<string> tags) => string.Join("\n", tags.Where(x => x != "").Select(x => '"' + x.ToTitleCase() + '"'));
            /// <summary>
            /// Empty entries are dropped, so an empty-string tag is never stored for a mod.
            /// </summary>
            private static IEnumerable<string> DecodeTags(string tags) => tags.Split('\n').Select(x => x.Trim('"')).Where(x => x != "");
            public Tags()
            {
                // The default shown tags are the keys of defaultIcons, in that order.
                shownTagsConfig = config.Bind(NAME + "_showntags", EncodeTags(defaultIcons.Keys));
                foreach (ModManager.Mod mod in ModManager.InstalledMods)
                {
                    string name = NAME + "_mods_" + mod.id;
                    // Characters other than letters, digits and underscores become underscores,
                    // e.g. "ModTags_mods_a.b-c" becomes "ModTags_mods_a_b_c".
                    name = new string([.. name.Select(c => char.IsLetterOrDigit(c) || c == '_' ? c : '_')]);
                    // The default for each mod is the tag list that ModManager holds for that mod.
                    Configurable<string> tags = config.Bind(name, EncodeTags(mod.tags));
                    modConfigs.Add(mod.id, tags);
                }
            }
            public override void Initialize()
            {
                OpTab main = new(this, "Options");
                Tabs = [main];
            }

            /// <summary>
            /// Rebuilds shownTags and mod2tags from the config values. A shown tag whose icon
            /// configurable cannot be bound is skipped. tag2icon is not cleared, so icons cached
            /// earlier are kept.
            /// </summary>
            public void Load()
            {
                shownTags.Clear();
                foreach (string tag in DecodeTags(shownTagsConfig.Value).Distinct())
                {
                    plugin.Logger.LogInfo("tag " + tag);
                    TagIcon tagIcon = LoadTagIcon(tag);
                    if (tagIcon == null) continue;
                    plugin.Logger.LogInfo("loaded icon:" + tagIcon.icon + " color:" + MenuColorEffect.ColorToHex(tagIcon.color));
                    shownTags.Add(tag);
                }
                mod2tags.Clear();
                foreach (KeyValuePair<string, Configurable<string>> pair in modConfigs)
                {
                    string key = pair.Key;
                    IEnumerable<string> tags = DecodeTags(pair.Value.Value);
                    // mod2tags was cleared above, so Add cannot meet a duplicate key here.
                    mod2tags.Add(key, [.. tags]);
                    plugin.Logger.LogInfo("mod " + key + ": [ " + string.Join(", ", mod2tags[key]) + " ]");
                }
            }

            /// <summary>
            /// Binds the tag's configurable on first use. Its default is the defaultIcons entry (or
            /// no icon) in white. A bind failure is logged and null is returned. The parsed icon is
            /// cached, so later calls reuse the first parse.
            /// </summary>
            public TagIcon LoadTagIcon(string tagname)
            {
                if (!tagConfigs.TryGetValue(tagname, out Configurable<string> configurable))
                {
                    string name = NAME + "_tags_" + tagname;
                    name = new string([.. name.Select(c => char.IsLetterOrDigit(c) || c == '_' ? c : '_')]);
                    try
                    {
                        if (!defaultIcons.TryGetValue(tagname, out string icon)) icon = "";
                        TagIcon def = new(icon, Color.white);
                        configurable = config.Bind(name, def.ToString());
                        tagConfigs.Add(tagname, configurable);
                    }
                    catch (Exception e)
                    {
                        plugin.Logger.LogError($"bad tag {tagname} ({name}): {e}");
                        return null;
                    }
                }
                if (!tag2icon.TryGetValue(tagname, out TagIcon tagIcon))
                {
                    tagIcon = new(configurable.Value);
                    tag2icon.Add(tagname, tagIcon);
                }
                return tagIcon;
            }

            /// <summary>
            /// Writes every value with saving deferred, then writes the config file once.
            /// </summary>
            public void Save()
            {
                if (shownTags.Count > 0) shownTagsConfig.Value = EncodeTags(shownTags);
                UpdateTagIcons(false);
                foreach (string key in mod2tags.Keys) UpdateModTags(key, false);
                _SaveConfigFile();
            }

            /// <summary>
            /// The id must be one bound in the constructor; modConfigs has no other keys, and the
            /// indexer throws for an unknown id.
            /// </summary>
            public void UpdateModTags(string id = "", bool save = true)
            {
                modConfigs[id].Value = EncodeTags(mod2tags[id]);
                if (save) _SaveConfigFile();
                plugin.Logger.LogInfo("saving mod " + id + ": [ " + string.Join(", ", mod2tags[id]) + " ]");
            }

            public void UpdateTagIcons(bool save = true)
            {
                shownTagsConfig.Value = EncodeTags(shownTags);
                plugin.Logger.LogInfo("saving tag order: [ " + string.Join(", ", shownTags) + " ]");
                foreach (KeyValuePair<string, Configurable<string>> pair in tagConfigs)
                {
                    if(tag2icon.TryGetValue(pair.Key, out TagIcon tagIcon)) pair.Value.Value = tagIcon.ToString();
                }
                if (save) _SaveConfigFile();
            }


            /// <summary>
            /// Creates and stores an empty set for an unknown id, so even read-only queries add
            /// entries to mod2tags.
            /// </summary>
            private HashSet<string> FromMod(string id)
            {
                if (!mod2tags.TryGetValue(id, out HashSet<string> tagSet)) mod2tags.Add(id, tagSet = []);
                return tagSet;
            }
            /// <summary>
            /// The empty tag means "untagged": it matches only mods with no tags.
            /// </summary>
            public bool ModInTag(string id, string tag) => tag == "" ? FromMod(id).Count == 0 : FromMod(id).Contains(tag);
            /// <summary>
            /// An untagged mod matches only when the filter holds the empty tag. Otherwise any=true
            /// means at least one shared tag, and any=false means all filter tags. E.g. tags
            /// {Items,Regions} with filter {Items,Creatures}: any gives true, all gives false.
            /// </summary>
            public bool ModInTags(string id, ICollection<string> filter, bool any = true)
            {
                HashSet<string> tags = FromMod(id);
                if (tags.Count == 0) return filter.Contains("");
                return any ? tags.Overlaps(filter) : tags.IsSupersetOf(filter);
            }
            /// <summary>
            /// Returns whether the set changed, but always rewrites the mod's value and saves the
            /// file.
            /// </summary>
            public bool AddMod(string id, string tag)
            {
                bool added = FromMod(id).Add(tag);
                UpdateModTags(id);
                return added;
            }
            public bool RemoveMod(string id, string tag)
            {
                bool removed = FromMod(id).Remove(tag);
                UpdateModTags(id);
                return removed;
            }

        }
        /// <summary>
        /// Image button in the tag column. Focus filters the mod list by its tag. A short press
        /// toggles every mod with the tag, and a long press toggles tagging mode. Holding with
        /// vertical input moves the button up or down.
        /// </summary>
        public class TagButton : OpSimpleImageButton, IAmPartOfModList
        {
            /// <summary>
            /// One pointer is shared by all tag buttons for every focus direction.
            /// </summary>
            public static FocusTagButtonPointer pointer = new();
            public class FocusTagButtonPointer : FocusPointer
            {
                private static FocusMenuPointer menuPointer;
                /// <summary>
                /// For a focused tag button, Left goes to the last active mod button if it is
                /// visible, else to the first visible one. Up and Down go to the neighbouring tag
                /// button. For example, Up from index 0 goes past the top to the first role button,
                /// and Down from the last index goes to the Apply button. Right toggles tagging
                /// mode and keeps focus.
                /// </summary>
                public override UIfocusable GetPointed(UIfocusable.NextDirection dir)
                {
                    menuPointer ??= FocusMenuPointer.GetPointer(FocusMenuPointer.MenuUI.Browser);
                    int index;
                    if (ConfigContainer.FocusedElement is TagButton tagButton && (index = tagButtons.IndexOf(tagButton)) != -1)
                    {
                        switch (dir)
                        {
                            case UIfocusable.NextDirection.Left:
                                ModButton lastActive = menuPointer.GetLastActiveModButton();
                                if (list.visibleModButtons.Contains(lastActive)) return lastActive;
                                return list.visibleModButtons.FirstOrDefault();
                            case UIfocusable.NextDirection.Up:
                                index--;
                                break;
                            case UIfocusable.NextDirection.Down:
                                index++;
                                break;
                            case UIfocusable.NextDirection.Right:
                                tagButton.Hold(true);
                                return null;
                            default:
                                return null;
                        }
                        if (index < 0) return list._roleButtons[0];
                        else if (index >= tagButtons.Count) return FocusMenuPointer.MenuTab.ApplyButton;
                        return tagButtons[index];
                    }
                    else if (ConfigContainer.FocusedElement is OpSimpleButton && dir == UIfocusable.NextDirection.Up)
                        return tagButtons.Last();
                    return null;
                }
            }

            /// <summary>
            /// Button i sits at defaultPos + i * offset; e.g. i = 2 gives (493, 568).
            /// </summary>
            static Vector2 defaultPos = new(493f, 644f), offset = new(0f, -38f), defaultSize = new(32f, 32f);
            private string tag;
            private Tags.TagIcon tagIcon;
            private bool wasFocused = false;
            private bool _expanded = false;
            /// <summary>
            /// When expanded, the button widens to show its label. Buttons without a label never
            /// change size here.
            /// </summary>
            private bool expanded
            {
                get
                {
                    return _expanded;
                }
                set
                {
                    if (expanded == value) return;
                    _expanded = value;
                    if (label == null) return;
                    if (expanded)
                    {
                        size = new Vector2(defaultSize.x + label.textRect.width + 16, size.y);
                        label.isVisible = true;
                    }
                    else
                    {
                        size = defaultSize;
                        label.isVisible = false;
                    }
                }
            }
            public static TagButton lastFocused;
            private FLabel label = null;
            /// <summary>
            /// Falls back to Circle20 when the atlas has no element with the configured name.
            /// </summary>
            public TagButton(string tag, Tags.TagIcon tagIcon) : base(defaultPos, defaultSize, Futile.atlasManager.DoesContainElementWithName(tagIcon.icon) ? tagIcon.icon : "Circle20")
            {
                tagButtons.Add(this);
                this.tagIcon = tagIcon;
                this.tag = tag;
                // Scales the sprite so its larger side is 24; e.g. a 48x32 sprite gets scale 0.5.
                sprite.scale = 24f / Math.Max(sprite.width, sprite.height);
                sprite.color = tagIcon.color;
                this.tag = tag;
                // An empty tag is the "Untagged" button. A whitespace-only tag is named by its
                // length, e.g. "Custom tag 1" for a single space.
                description = tag == "" ? "Untagged" : string.IsNullOrWhiteSpace(tag) ? $"Custom tag {tag.Length}" : tag;
                SetNextFocusable(pointer, pointer, pointer, pointer, pointer);
                // Only tags with visible text get a label.
                if (!string.IsNullOrWhiteSpace(tag))
                {
                    label = new(RWCustom.Custom.GetFont(), tag) { color = MenuColorEffect.rgbMediumGrey, anchorX = 0f, isVisible = false };
                    label.SetPosition(defaultSize.x + 4, defaultSize.y / 2);
                    myContainer.AddChild(label);
                }
            }
            /// <summary>
            /// Saves the sprite position and restores it after base.Change, so whatever base.Change
            /// does to the sprite's x and y is undone.
            /// </summary>
            public override void Change()
            {
                float x = sprite.x, y = sprite.y;
                base.Change();
                sprite.x = x;
                sprite.y = y;
            }

            public override void GrafUpdate(float timeStacker)
            {
                // The edge is white while focused. Otherwise it is very dark when no listed mod
                // has the tag, grey when every tagged mod is enabled, and dark when some are not.
                // The buttons sequence is lazy, so it is evaluated again here.
                colorEdge = wasFocused ? Color.white : !buttons.Any() ? MenuColorEffect.rgbVeryDarkGrey : buttons.All(b => b.selectEnabled) ? ModButton.cGrey : ModButton.cDark;
                if (ConfigContainer.FocusedElement is ModButton focusedButton)
                {
                    // While a mod button has focus, the buttons of that mod's tags expand and get
                    // a grey edge, showing which tags it has.
                    bool withTag = modTags.ModInTag(focusedButton.ModID, tag);
                    if (!wasFocused)
                    {
                        expanded = withTag;
                        if (withTag) colorEdge = ModButton.cGrey;
                        else if (colorEdge == ModButton.cGrey) colorEdge = ModButton.cDark;
                    }
                }
                else if (!wasFocused)
                {
                    expanded = false;
                }
                base.GrafUpdate(timeStacker);
                // Set after the base update, so it overrides the fill alpha chosen there.
                _rect.fillAlpha = .75f;
            }

            /// <summary>
            /// Keeps the filter and lastFocused in step with focus. Moving focus off the tag column
            /// also ends tagging mode.
            /// </summary>
            public void Focus(bool focused)
            {
                if (focused)
                {
                    expanded = true;
                    filter.Add(tag);
                    lastFocused = this;
                }
                else
                {
                    expanded = false;
                    filter.Remove(tag);
                    if (lastFocused == this) lastFocused = null;
                    if (ConfigContainer.FocusedElement is not TagButton) tagging = false;
                }
                list.RefreshVisibleButtons();
            }

            /// <summary>
            /// Does nothing for the Untagged button. A long press (held) toggles tagging mode. A
            /// short-press release outside tagging mode enables every tagged mod if any is
            /// disabled, and disables them all otherwise.
            /// </summary>
            public void Hold(bool held)
            {
                if (tag == "") return;
                if (held)
                {
                    PlaySound(soundClick);
                    tagging = !tagging;
                }
                else if (!tagging)
                {
                    bool anyOff = buttons.Any(button => !button.selectEnabled);
                    // The running selection count is passed by ref, so each enable call sees the
                    // selections made before it.
                    int selections = list._currentSelections.Length;
                    foreach (ModButton modButton in buttons)
                    {
                        if (anyOff) list._ToggleMod_SubEnable(modButton, ref selections);
                        else list._ToggleMod_SubDisable(modButton);
                    }
                    list.RefreshAllButtons();
                }
            }
            /// <summary>
            /// holdCounter rises 0.05 per update, so a hold fires after 20 updates. It is then set
            /// to -1, so the release is not also taken as a short press.
            /// </summary>
            float holdCounter = 0f;
            /// <summary>
            /// Mouse hover delay: it rises 0.2 per update, so focus registers after 5 updates.
            /// </summary>
            float focusCounter = 0f;
            /// <summary>
            /// Counts held updates with vertical input; a swap happens on every 8th.
            /// </summary>
            int scrollCounter = 0;
            private IEnumerable<ModButton> buttons = [];
            private bool IsTagged(ModButton b) => modTags.ModInTag(b.ModID, tag);
            public override void Update()
            {
                int i = tagButtons.IndexOf(this);
                // A button not in tagButtons is left over from an earlier menu and is hidden.
                if (i < 0) Hide();
                else
                {
                    pos = defaultPos + i * offset;
                    // In config-search mode the button is greyed out and drops any focus it held,
                    // so its tag leaves the filter.
                    greyedOut = list.CfgContainer._Mode == ConfigContainer.Mode.ConfigSearch;
                    if (greyedOut)
                    {
                        if (wasFocused)
                        {
                            wasFocused = false;
                            Focus(false);
                        }
                        base.Update();
                        return;
                    }
                    buttons = list.sortedModButtons.Where(b => modTags.ModInTag(b.ModID, tag));
                    // Focus persists after the element loses it. With the mouse, the pointer's x
                    // must stay below the collapsed width, no other tag button may have finished
                    // its hover delay, and a mouse press counts only while some element has focus.
                    // With a controller, focus must be on a mod button. This keeps the filter
                    // active while the user browses the matching mods.
                    bool focus = Focused || (wasFocused && (MenuMouseMode ? (MousePos.x < defaultSize.x && !(ConfigContainer.FocusedElement is TagButton tagButton && tagButton.focusCounter >= 1) && (!Menu.mouseDown || ConfigContainer.FocusedElement != null)) : ConfigContainer.FocusedElement is ModButton));
                    if (MenuMouseMode)
                    {
                        if (!focus) focusCounter = 0f;
                        else if (focusCounter < 1f)
                        {
                            focusCounter += 0.2f;
                            focus = focusCounter >= 1f;
                        }
                        // The label opens in step with the hover delay; e.g. a label 60 wide at
                        // counter 0.4 gives width 32 + 76 * 0.4 = 62.4.
                        if (label != null && !expanded) size = new Vector2(defaultSize.x + (label.textRect.width + 16) * focusCounter, size.y);
                    }
                    else focusCounter = 0f;
                    // Flips wasFocused and passes the new value to Focus.
                    if (wasFocused != focus) Focus(wasFocused = !wasFocused);
                    if (held)
                    {
                        if (holdCounter >= 0f) holdCounter += 0.05f;
                        if (holdCounter >= 1f)
                        {
                            Hold(true);
                            holdCounter = -1f;
                        }
                        // Vertical input while held cancels the long press and tries to swap with
                        // the neighbour below (input y < 0) or above. The empty-tag button is
                        // never a swap target.
                        if (CtlrInput.y != 0 && tag != "")
                        {
                            holdCounter = -1f;
                            int j = i + (CtlrInput.y < 0 ? 1 : -1);
                            if (j >= 0 && j < tagButtons.Count && tagButtons[j].tag != "")
                            {
                                if (scrollCounter % 8 == 0)
                                {
                                    PlaySound(scrollCounter == 0 ? SoundID.MENU_First_Scroll_Tick : SoundID.MENU_Scroll_Tick);
                                    tagButtons.Swap(i, j);
                                    // The saved order is rebuilt from the new button order,
                                    // leaving out the empty tag.
                                    modTags.shownTags = [.. tagButtons.Select(x => x.tag).Where(x => x != "")];
                                    modTags.UpdateTagIcons();
                                }
                                scrollCounter++;
                            }
                            else scrollCounter = 0;
                        }
                        else scrollCounter = 0;
                    }
                    else
                    {
                        // A positive holdCounter means a hold that was released before it fired;
                        // this counts as a short press.
                        if (wasFocused && holdCounter > 0f) Hold(false);
                        holdCounter = 0f;
                        scrollCounter = 0;
                    }
                    // mute is set only while the base update runs.
                    mute = true;
                    base.Update();
                    mute = false;
                }
            }
        }
        #endregion
    }
}
