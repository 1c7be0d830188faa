/*
 * Base class for the test classes, each of which gets its own temporary working folder holding an
 * empty modtags.json, with console output captured so log and sound lines can be checked
 * afterwards. Start clears every hook and starts the host with the given mods, Run feeds it
 * commands, and the helpers read the plugin's tags, its saved config file and the mod list's
 * state. Parallel runs are switched off because the working directory, Console.Out and the hook
 * fields are shared by the whole process.
 */
using Menu.Remix;
using ModTags;
using System.Reflection;
using System.Text.Json;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    readonly string folder = Directory.CreateTempSubdirectory("modtags").FullName;
    protected readonly StringWriter output = new();

    protected GameTest()
    {
        Directory.SetCurrentDirectory(folder);
        File.WriteAllText("modtags.json", "{}");
        Console.SetOut(output);
    }

    public void Dispose()
    {
        Directory.SetCurrentDirectory(Path.GetTempPath());
        Directory.Delete(folder, true);
    }

    protected static void Start(params string[] mods)
    {
        // Empties every private static field of the On types, which holds the events' subscribers,
        // so hooks added by an earlier Start do not wrap the methods a second time.
        foreach (FieldInfo hooks in typeof(On.RainWorld).Assembly.GetTypes().Where(t => t.Namespace?.StartsWith("On") == true).SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.NonPublic)))
            hooks.SetValue(null, null);
        Host.Start(mods);
    }

    protected static void Run(params string[] commands)
    {
        foreach (string command in commands) Host.Run(command);
    }

    protected static Plugin.Tags Tags => (Plugin.Tags)typeof(Plugin).GetField("modTags", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
    /// <summary>
    /// Reads the plugin's config file in the working folder as a map from key to string.
    /// </summary>
    protected static string Saved(string key) => JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(Path.Combine("ModConfigs", Plugin.PLUGIN_ID + ".json")))[key];
    protected static MenuModList List => ConfigContainer.menuTab.modList;
    protected static string[] Shown => [.. List.visibleModButtons.Select(b => b.ModID)];
    protected static MenuModList.ModButton Mod(string id) => Host.Mod(id);
    protected static string[] TagOrder => [.. Host.TagButtons.Select(b => b.description)];
}
