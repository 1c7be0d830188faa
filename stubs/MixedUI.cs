// Stand-in for Rain World's Remix UI kit (Menu.Remix.MixedUI): options saved to a file, tabs, and the focusable elements with the focus, input and press logic of a frame.
using Menu.Remix.MixedUI.ValueTypes;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;
using UnityEngine;
using static Menu.Remix.MenuModList;

namespace Menu.Remix.MixedUI.ValueTypes
{
    public class Configurable<T>(T value)
    {
        public T Value = value;
    }
}

namespace Menu.Remix.MixedUI
{
    public class OptionInterface
    {
        public class ConfigHolder
        {
            readonly Dictionary<string, Configurable<string>> bound = [];
            Dictionary<string, string> saved = [];
            string path;
            public Configurable<string> Bind(string key, string defaultValue)
            {
                bound.Add(key, null);
                return bound[key] = new(saved.TryGetValue(key, out string value) ? value : defaultValue);
            }
            internal void Load(string path)
            {
                this.path = path;
                if (File.Exists(path)) saved = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path));
                foreach (KeyValuePair<string, Configurable<string>> pair in bound) if (saved.TryGetValue(pair.Key, out string value)) pair.Value.Value = value;
            }
            internal void Save()
            {
                foreach (KeyValuePair<string, Configurable<string>> pair in bound) saved[pair.Key] = pair.Value.Value;
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, JsonSerializer.Serialize(saved, new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
            }
        }
        public ConfigHolder config = new();
        public OpTab[] Tabs = [];
        public virtual void Initialize() { }
        public void _SaveConfigFile() => config.Save();
    }

    public class OpTab(OptionInterface owner, string name)
    {
        public OptionInterface owner = owner;
        public string name = name;
        public FContainer myContainer = new();
        public readonly List<UIelement> items = [];
        public void AddItems(params UIelement[] elements) => items.AddRange(elements);
    }

    public class UIelement(Vector2 pos, Vector2 size)
    {
        public Vector2 pos = pos, size = size;
        public FContainer myContainer = new();
        public string description = "";
        public bool isHidden;
        public global::Menu.Menu Menu => ConfigContainer.instance.menu;
        public bool MenuMouseMode => Menu.mouseMode;
        public Vector2 MousePos => Menu.mousePosition - pos;
        public Vector2 CtlrInput => Menu.stick;
        internal bool MouseOver => !isHidden && MousePos.x >= 0f && MousePos.y >= 0f && MousePos.x < size.x && MousePos.y < size.y;
        public void Hide() => isHidden = true;
        public virtual void Change() { }
        public virtual void Update() { }
        public virtual void GrafUpdate(float timeStacker) { }
    }

    public class UIfocusable(Vector2 pos, Vector2 size) : UIelement(pos, size)
    {
        public enum NextDirection { Left, Up, Right, Down, Back }
        public readonly FocusPointer[] nextFocusable = new FocusPointer[5];
        public bool greyedOut, mute;
        public SoundID soundClick = SoundID.MENU_Button_Standard_Button_Pressed;
        bool wasHeld;
        public bool Focused => ConfigContainer.FocusedElement == this;
        public bool held => Focused && !greyedOut && (MenuMouseMode ? Menu.mouseDown : Menu.pressButton);
        public void SetNextFocusable(NextDirection dir, FocusPointer pointer) => nextFocusable[(int)dir] = pointer;
        public void SetNextFocusable(params FocusPointer[] pointers) => pointers.CopyTo(nextFocusable, 0);
        public void PlaySound(SoundID soundID)
        {
            // Rain World plays the sound, while this stub only prints its id. A muted element
            // prints nothing.
            if (!mute) Console.WriteLine("sound " + soundID);
        }
        public virtual void Signal(UIfocusable trigger) { }
        public override void Update()
        {
            if (wasHeld && !held && Focused) Signal(this);
            wasHeld = held;
        }
    }

    public class DyeableRect
    {
        public float fillAlpha = 0.3f;
    }

    public class OpSimpleButton(Vector2 pos, Vector2 size) : UIfocusable(pos, size)
    {
        public Color colorEdge = MenuColorEffect.rgbMediumGrey;
        public DyeableRect _rect = new();
    }

    public class OpSimpleImageButton(Vector2 pos, Vector2 size, string spriteName) : OpSimpleButton(pos, size)
    {
        public FSprite sprite = new(spriteName);
    }

    public abstract class FocusPointer
    {
        public abstract UIfocusable GetPointed(UIfocusable.NextDirection dir);
    }

    public class FocusMenuPointer : FocusPointer
    {
        public enum MenuUI { Items, Browser }
        public static class MenuTab
        {
            public static UIfocusable ApplyButton => ConfigContainer.menuTab.buttonManager.applyButton;
        }
        public MenuUI menuUI;
        public static FocusMenuPointer GetPointer(MenuUI menuUI) => new() { menuUI = menuUI };
        public ModButton GetLastActiveModButton() => ModButton.lastActive;
        public override UIfocusable GetPointed(UIfocusable.NextDirection dir) => On.Menu.Remix.MixedUI.FocusMenuPointer.RunGetPointed(this, dir, (self, d) => self.menuUI == MenuUI.Browser ? self.GetLastActiveModButton() : null);
    }
}
