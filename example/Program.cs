// The host's part: BepInEx and Unity load the plugin, the game starts, the Remix menu runs its frames on the player's input, and the screen is printed.
using BepInEx;
using Menu.Remix;
using Menu.Remix.MixedUI;
using System.Reflection;
using System.Text;
using UnityEngine;
using static Menu.MenuColorEffect;
using static Menu.Remix.MenuModList;
using TagButton = ModTags.Plugin.TagButton;

// Each argument names one mod, as id or id:tag1,tag2; Start turns them into the installed mod
// list.
Host.Start(args);
if (Host.menu != null) Console.Write(Host.Screen());
// Reads commands until input ends. Blank lines are skipped without an echo, and the screen is
// reprinted after a command only while a menu is open.
for (string line; (line = Console.ReadLine()) != null;)
{
    if (line.Trim() == "") continue;
    Console.WriteLine("> " + line.Trim());
    Host.Run(line.Trim());
    if (Host.menu != null) Console.Write(Host.Screen());
}

/// <summary>
/// Keeps the game and the open Remix menu as shared static state. Start must run before Run, and
/// Screen reads ConfigContainer.menuTab, so it needs an opened menu.
/// </summary>
public static class Host
{
    public static RainWorld game;
    public static ConfigContainer menu;
    /// <summary>
    /// The menu whose mouse, press button and stick fields the commands set before each frame.
    /// </summary>
    static global::Menu.Menu Input => menu.menu;

    public static void Start(string[] mods)
    {
        // An argument "foo:x,y" gives a mod with id foo and tags x and y. An argument without a
        // colon gets an empty tag list.
        ModManager.InstalledMods = [.. mods.Select(arg => arg.Split(':')).Select(parts => new ModManager.Mod { id = parts[0], tags = parts.Length > 1 ? [.. parts[1].Split(',')] : [] })];
        // Each type in the plugin's assembly that is marked BepInPlugin is created, and its
        // non-public OnEnable is invoked, as a plugin load would do.
        foreach (Type type in typeof(ModTags.Plugin).Assembly.GetTypes().Where(t => t.IsDefined(typeof(BepInPlugin))))
            type.GetMethod("OnEnable", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Activator.CreateInstance(type), null);
        game = new();
        menu = null;
        game.OnModsInit();
        // The menu opens only when mod init requested the modding menu. Otherwise menu stays null
        // and the loop prints no screen.
        if (game.processManager.requestedProcess != ProcessManager.ProcessID.ModdingMenu) return;
        Console.WriteLine("switch to ModdingMenu");
        Open();
    }

    static void Open()
    {
        // A fresh container runs one frame before the first screen is printed.
        menu = new(new(), null);
        menu.Update();
    }

    /// <summary>
    /// Visible tag buttons ordered by descending y, so the topmost one comes first and is "tag 1".
    /// </summary>
    public static List<TagButton> TagButtons => [.. ConfigContainer.menuTab.items.OfType<TagButton>().Where(b => !b.isHidden).OrderByDescending(b => b.pos.y)];

    /// <summary>
    /// First throws when no mod button has this id.
    /// </summary>
    public static ModButton Mod(string id) => ConfigContainer.menuTab.modList.sortedModButtons.First(b => b.ModID == id);

    public static bool LabelShown(TagButton button) => button.myContainer.children.OfType<FLabel>().Any(l => l.isVisible);

    public static void Run(string line)
    {
        string[] words = line.Split(' ');
        if (words[0] == "menu")
        {
            Open();
            return;
        }
        if (menu == null)
        {
            Console.WriteLine("the Remix menu is not open");
            return;
        }
        // Mouse mode turns on with "mouse" and stays on only through press, hold and frames. Any
        // other command, such as "up" or an unknown word, switches back to controller mode.
        Input.mouseMode = words[0] == "mouse" || Input.mouseMode && words[0] is "press" or "hold" or "frames";
        switch (words[0])
        {
            case "tag":
                // Tags are counted from 1 in screen order, so "tag 1" selects TagButtons[0].
                ConfigContainer.FocusedElement = TagButtons[int.Parse(words[1]) - 1];
                break;
            case "mod":
                ConfigContainer.FocusedElement = Mod(words[1]);
                break;
            case "up" or "down" or "left" or "right":
                // The parse ignores case, so "up" gives NextDirection.Up, whose int value indexes
                // nextFocusable.
                UIfocusable.NextDirection dir = Enum.Parse<UIfocusable.NextDirection>(words[0], true);
                // Focus stays where it is if nothing is focused, no pointer is set for that
                // direction, or the pointer yields null.
                ConfigContainer.FocusedElement = ConfigContainer.FocusedElement?.nextFocusable[(int)dir]?.GetPointed(dir) ?? ConfigContainer.FocusedElement;
                break;
            case "press":
                // One held frame. The release is seen by the frame at the end of Run, which is
                // when UIfocusable.Update signals the press.
                Hold(1, 0f);
                break;
            case "hold":
                // "hold 5 up" holds for 5 frames with the stick at 1. Any other third word gives
                // -1, and no third word leaves the stick centred.
                Hold(int.Parse(words[1]), words.Length < 3 ? 0f : words[2] == "up" ? 1f : -1f);
                break;
            case "mouse":
                Input.mousePosition = new(float.Parse(words[1]), float.Parse(words[2]));
                break;
            case "frames":
                // The loop starts at 1 because the Update after the switch runs the last frame, so
                // "frames 3" runs three frames in all.
                for (int i = 1; i < int.Parse(words[1]); i++) menu.Update();
                break;
            default:
                // Returning here skips the closing Update, so an unknown command runs no frame.
                Console.WriteLine("unknown command: " + line);
                return;
        }
        // Each known command ends with one frame, so the menu reacts before the screen is printed.
        menu.Update();
    }

    static void Hold(int frames, float stickY)
    {
        // Both buttons are set because held reads mouseDown in mouse mode and pressButton
        // otherwise.
        Input.mouseDown = Input.pressButton = true;
        Input.stick = new(0f, stickY);
        for (int i = 0; i < frames; i++) menu.Update();
        Input.mouseDown = Input.pressButton = false;
        Input.stick = default;
    }

    /// <summary>
    /// Known colours get names on the screen, and any other colour is printed as hex.
    /// </summary>
    static string Name(Color c) => c == Color.white ? "white" : c == ModButton.cGrey ? "grey" : c == ModButton.cDark ? "dark" : c == ModButton.cBlank ? "blank" : c == rgbVeryDarkGrey ? "very dark" : ColorToHex(c);

    static string Name(UIfocusable e) => e switch
    {
        TagButton b => "tag " + b.description,
        ModButton b => "mod " + b.ModID,
        ListButton b => "list button " + b.role,
        null => "none",
        _ => e.description,
    };

    public static string Screen()
    {
        MenuModList list = ConfigContainer.menuTab.modList;
        StringBuilder screen = new("tags:\n");
        foreach (TagButton b in TagButtons)
            screen.AppendLine($"  {b.description,-16} icon {b.sprite.element.name + " " + ColorToHex(b.sprite.color),-32} label {(LabelShown(b) ? "shown" : "-"),-6} edge {Name(b.colorEdge)}{(b.greyedOut ? " greyed" : "")}");
        screen.AppendLine("mods:");
        foreach (ModButton b in list.visibleModButtons)
        {
            screen.AppendLine($"  {b.ModID,-16} {(b.selectEnabled ? "on " : "off")} icon {b._icon.element.name,-16} edge {Name(b.colorEdge)}");
            // The separator line follows the mod button stored as the one above it.
            if (b == ModButton._ButtonAboveSeparator) screen.AppendLine("  ---- separator ----");
        }
        screen.AppendLine("greyed list buttons: " + string.Join(", ", list._roleButtons.Where(b => b.greyedOut).Select(b => b.role)));
        return screen.AppendLine($"focus: {Name(ConfigContainer.FocusedElement)}{(Input.mouseMode ? $" (mouse at {Input.mousePosition.x} {Input.mousePosition.y})" : "")}").ToString();
    }
}
