// Stand-in for Rain World's own classes outside the Remix menu: the game object, its process manager, the installed mods, sounds, RWCustom and the menu base.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class RainWorld
{
    public ProcessManager processManager = new();
    public void OnModsInit() => On.RainWorld.RunOnModsInit(this, self => { });
}

public class ProcessManager
{
    public enum ProcessID { MainMenu, ModdingMenu }
    public ProcessID? requestedProcess;
    /// <summary>
    /// Only records the request here, while the game also switches to the requested process.
    /// </summary>
    public void RequestMainProcessSwitch(ProcessID id) => requestedProcess = id;
}

public static class ModManager
{
    public class Mod
    {
        public string id;
        public List<string> tags = [];
    }
    public static List<Mod> InstalledMods = [];
}

public enum SoundID { MENU_Button_Standard_Button_Pressed, MENU_Checkbox_Check, MENU_Checkbox_Uncheck, MENU_First_Scroll_Tick, MENU_Scroll_Tick }

namespace RWCustom
{
    public static class Custom
    {
        /// <summary>
        /// Gives the working directory here, where the game gives its install folder.
        /// </summary>
        public static string RootFolderDirectory() => Directory.GetCurrentDirectory();
        public static string GetFont() => "font";
    }
}

namespace Menu
{
    public class Menu
    {
        public bool mouseMode, mouseDown, pressButton;
        public Vector2 mousePosition, stick;
    }

    public class MenuObject(Menu menu, MenuObject owner)
    {
        public Menu menu = menu;
        public MenuObject owner = owner;
    }

    public static class MenuColorEffect
    {
        public static readonly Color rgbMediumGrey = HexToColor("828282"), rgbVeryDarkGrey = HexToColor("1E1E1E");
        public static string ColorToHex(Color c) => $"{(int)Math.Round(c.r * 255f):X2}{(int)Math.Round(c.g * 255f):X2}{(int)Math.Round(c.b * 255f):X2}";
        public static Color HexToColor(string hex) => new(Convert.ToInt32(hex.Substring(0, 2), 16) / 255f, Convert.ToInt32(hex.Substring(2, 2), 16) / 255f, Convert.ToInt32(hex.Substring(4, 2), 16) / 255f, 1f);
    }
}
