/*
 * Checks how the tag store starts, reads and writes tags, both the plugin's own config file and
 * the tags given by mods, and checks the tag-matching and string helpers it uses.
 */
using Menu;
using ModTags;
using System.Globalization;

public class TagStoreTests : GameTest
{
    /// <summary>
    /// The default column, with Untagged always last.
    /// </summary>
    static readonly string[] defaultTags = ["Arenas", "Regions", "Campaigns", "Creatures", "Game Mechanics", "Items", "Cosmetics", "Game Modes", "Dependency", "Accessibility", "Translations", "Tools", "Custom Slugcat", "Custom tag 1", "Untagged"];

    [Fact]
    public void J1_StartHooksTheRemixMenuAndSwitchesToItOnlyWithModtagsJson()
    {
        // Without modtags.json, Start neither asks for the modding menu nor opens one.
        File.Delete("modtags.json");
        Start("a");
        Assert.Null(Host.game.processManager.requestedProcess);
        Assert.Null(Host.menu);
        File.WriteAllText("modtags.json", "{}");
        Start("a");
        Assert.Equal(ProcessManager.ProcessID.ModdingMenu, Host.game.processManager.requestedProcess);
        Assert.Equal(defaultTags, TagOrder);
        Assert.Equal("Options", Assert.Single(Tags.Tabs).name);
    }

    [Fact]
    public void J2_TagsAddedThroughThePluginAreReadBackAtTheNextStart()
    {
        // The tag added by tagging is saved for b, read back at the next Start, and then used by
        // the filter.
        Start("a:regions", "b");
        Run("tag 2", "hold 20", "mod b", "press");
        Start("a:regions", "b");
        Assert.Equal(["Regions"], Tags.mod2tags["b"]);
        Run("tag 2");
        Assert.Equal(["a", "b"], Shown);
    }

    [Fact]
    public void ModinfoTagsAreSavedTitleCasedAndQuotedWithoutBlanks()
    {
        // The given tags are title-cased and the empty one after the last comma is dropped.
        Start("b:items,ARENAS,");
        Assert.Equal(["Items", "Arenas"], Tags.mod2tags["b"]);
        Run("tag 1", "hold 1 down");
        // Each mod tag is saved quoted, one per line in the new tag order; a tag is saved as a hex
        // colour line and an icon line.
        Assert.Equal("\"Items\"\n\"Arenas\"", Saved("ModTags_mods_b"));
        Assert.Equal("FFFFFF\nMultiplayer_Death", Saved("ModTags_tags_Arenas"));
    }

    [Fact]
    public void AnEditedConfigFileGivesCustomTagsAndIconsAndSkipsClashingTags()
    {
        Directory.CreateDirectory("ModConfigs");
        // The blank line and the empty quoted name are skipped, Game-Modes is refused with a log
        // line, and Untagged is added at the end.
        File.WriteAllText(Path.Combine("ModConfigs", Plugin.PLUGIN_ID + ".json"), """{ "ModTags_showntags": "\"Game Modes\"\n\n\"\"\n\"Game-Modes\"\n\"My Stuff\"\n\"Mine\"", "ModTags_tags_Mine": "FF0000\nShortcutGate" }""");
        Start("a");
        Assert.Equal(["Game Modes", "My Stuff", "Mine", "Untagged"], TagOrder);
        Assert.Contains("bad tag Game-Modes", output.ToString());
        // My Stuff has no saved icon and gets Circle20, while Mine gets its saved icon and colour.
        Assert.Equal(("Circle20", "ShortcutGate", "FF0000"), (Host.TagButtons[1].sprite.element.name, Host.TagButtons[2].sprite.element.name, MenuColorEffect.ColorToHex(Host.TagButtons[2].sprite.color)));
    }

    [Fact]
    public void ModInTagsMatchesAnyOrAllTagsAndUntaggedMods()
    {
        Plugin.Tags tags = new();
        tags.mod2tags["a"] = ["Regions", "Items"];
        Assert.True(tags.ModInTag("a", "Items"));
        // An empty tag name stands for untagged, so it matches a mod only when that mod has no
        // tags.
        Assert.False(tags.ModInTag("a", ""));
        Assert.True(tags.ModInTag("untagged", ""));
        Assert.True(tags.ModInTags("a", ["Items", "Arenas"]));
        // Passing false makes every tag given be required, not just one of them.
        Assert.False(tags.ModInTags("a", ["Items", "Arenas"], false));
        Assert.True(tags.ModInTags("a", ["Items", "Regions"], false));
        Assert.True(tags.ModInTags("untagged", ["", "Items"]));
        Assert.False(tags.ModInTags("a", [""]));
    }

    [Fact]
    public void TagIconTextRoundTrips()
    {
        Plugin.Tags.TagIcon icon = new(new Plugin.Tags.TagIcon("ShortcutGate", MenuColorEffect.HexToColor("FF8000")).ToString());
        Assert.Equal(("ShortcutGate", "FF8000"), (icon.icon, MenuColorEffect.ColorToHex(icon.color)));
        // Text holding only a colour gives an empty icon name.
        Assert.Equal("", new Plugin.Tags.TagIcon("00FF00").icon);
    }

    [Fact]
    public void J9_TitleCaseAndSwap()
    {
        Assert.Equal("Custom Slugcat", "cUSTOM slugcat".ToTitleCase(CultureInfo.InvariantCulture));
        Assert.Equal("Game Modes", "game MODES".ToTitleCase());
        List<string> list = ["a", "b", "c"];
        Assert.Equal(["c", "b", "a"], list.Swap(0, 2));
        // Starting from c, b, a after the first swap, swapping the values c and b gives b, c, a,
        // so Swap changes the list in place and returns it.
        Assert.Equal(["b", "c", "a"], list.Swap("c", "b"));
    }
}
