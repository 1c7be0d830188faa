/*
 * Plays the tag column through host commands and checks what the Remix menu shows: where the tags
 * are, their colours and labels, how a focused or hovered tag filters the mod list, how a short
 * press switches a tag's mods, how a long hold starts tagging mods, how holding with the stick
 * moves a tag, and how the controller moves between the column and the list. Tag numbers count
 * down the column from 1, so with the default tags 1 is Arenas, 2 is Regions and 15 is Untagged.
 */
using Menu.Remix;
using ModTags;
using UnityEngine;
using static Menu.Remix.MenuModList;

public class MenuTests : GameTest
{
    /// <summary>
    /// One flag per mod, ordered by mod id, so that re-sorting the list does not change the order.
    /// </summary>
    static bool[] On => [.. List.sortedModButtons.OrderBy(b => b.ModID).Select(b => b.selectEnabled)];
    static string[] Labelled => [.. Host.TagButtons.Where(Host.LabelShown).Select(b => b.description)];
    static (ModButton, ModButton) Separators => (ModButton._ButtonAboveSeparator, ModButton._ButtonBelowSeparator);

    [Fact]
    public void J3_TagColumnShowsLabelsAndWhetherATagsModsAreOn()
    {
        Start("a:Regions", "b:Items,Regions", "c");
        List<Plugin.TagButton> tags = Host.TagButtons;
        // Fifteen tags, 38 apart from y 644, so the last sits at 644 - 38 * 14 = 112.
        Assert.Equal(Enumerable.Range(0, 15).Select(i => new Vector2(493f, 644f - 38f * i)), tags.Select(b => b.pos));
        Assert.Equal("Sandbox_SmallQuestionmark", tags[14].sprite.element.name);
        // Regions has mods but none of them on and gets cDark, while Campaigns has no mods and
        // gets the very dark grey.
        Assert.Equal([ModButton.cDark, Menu.MenuColorEffect.rgbVeryDarkGrey], [tags[1].colorEdge, tags[2].colorEdge]);
        Mod("a").selectEnabled = Mod("b").selectEnabled = true;
        Run("frames 1");
        Assert.Equal(ModButton.cGrey, tags[1].colorEdge);
        Run("mod b");
        // Mod b's tags are labelled in column order, Regions above Items.
        Assert.Equal(["Regions", "Items"], Labelled);
        Run("tag 1");
        Assert.Equal(["Arenas"], Labelled);
        Assert.Equal(Color.white, tags[0].colorEdge);
    }

    [Fact]
    public void J4_FocusedTagFiltersTheListUntilFocusLeavesTheColumn()
    {
        Start("a:Regions", "b:Items,Regions", "c");
        Run("tag 2");
        Assert.Equal(["a", "b"], Shown);
        // Moving into the list keeps the filter, and only going up past the top tag brings every
        // mod back.
        Run("left");
        Assert.Equal(Mod("a"), ConfigContainer.FocusedElement);
        Assert.Equal(["a", "b"], Shown);
        Run("right", "up", "up");
        Assert.Equal(["a", "b", "c"], Shown);
    }

    [Fact]
    public void FilterByUntaggedByMouseAndNotInSearchMode()
    {
        Start("a:Regions", "b:Items,Regions", "c");
        // Untagged shows only c, the mod with no tags, and moving down to the Apply button clears
        // that filter.
        Run("tag 15");
        Assert.Equal(["c"], Shown);
        Run("down");
        Assert.Equal(["a", "b", "c"], Shown);
        // The point 500, 612 lies over the column; the hover filters nothing after three frames
        // and filters to Regions on the fourth.
        Run("mouse 500 612", "frames 3");
        Assert.Equal(["a", "b", "c"], Shown);
        Run("frames 1");
        Assert.Equal(["a", "b"], Shown);
        // Moving the mouse over the mod list keeps the filter, and only a press elsewhere clears
        // it.
        Run("mouse 300 650");
        Assert.Equal(["a", "b"], Shown);
        Run("mouse 100 100", "press");
        Assert.Equal(["a", "b", "c"], Shown);
        Run("tag 2");
        List._SearchMode = true;
        List.RefreshVisibleButtons();
        Assert.Equal(["a", "b", "c"], Shown);
        List._SearchMode = false;
        // Up from Arenas reaches the Search button, and pressing it turns search mode on, which
        // greys the tags and stops Regions from filtering.
        Run("tag 1", "up", "press", "tag 2");
        Assert.Equal(ConfigContainer.Mode.ConfigSearch, List.CfgContainer._Mode);
        Assert.All(Host.TagButtons, b => Assert.True(b.greyedOut));
        Assert.Equal(["a", "b", "c"], Shown);
    }

    [Fact]
    public void J5_LongHoldTagsModsWithAPress()
    {
        Start("a:Regions", "b", "c");
        // Holding Regions for 20 frames starts tagging: mods with the tag are sorted above the
        // separator and marked with another icon, and every list button except Search is greyed.
        Run("tag 2", "hold 20");
        Assert.Contains("sound MENU_Button_Standard_Button_Pressed", output.ToString());
        Assert.Equal((Mod("a"), Mod("b")), Separators);
        Assert.Equal(["Circle20", "MonkA", "MonkA"], List.visibleModButtons.Select(b => b._icon.element.name));
        Assert.Equal(ModButton.cDark, Mod("b").colorEdge);
        Assert.Equal([ListButton.ButtonRole.Sort, ListButton.ButtonRole.EnableAll, ListButton.ButtonRole.DisableAll], List._roleButtons.Where(b => b.greyedOut).Select(b => b.role));
        // Pressing mod b adds Regions to it and saves it, and pressing again removes the tag and
        // saves an empty value.
        Run("left", "mod b", "press");
        Assert.Contains("sound MENU_Checkbox_Check", output.ToString());
        Assert.Equal("\"Regions\"", Saved("ModTags_mods_b"));
        Run("press");
        Assert.Contains("sound MENU_Checkbox_Uncheck", output.ToString());
        Assert.Equal("", Saved("ModTags_mods_b"));
    }

    [Fact]
    public void EndingTaggingGivesBackTheGamesIconsAndSeparators()
    {
        Start("a", "b:Regions", "c");
        Mod("a").selectEnabled = true;
        List.RefreshAllButtons();
        Run("tag 2", "hold 20");
        // While tagging, the tagged mod b sorts above the enabled mod a.
        Assert.Equal((Mod("b"), Mod("a")), Separators);
        Run("right");
        Assert.False(Plugin.tagging);
        // After tagging ends, the icons again show which mods are on, and after two more moves up
        // the separators again follow the enabled mod a.
        Assert.Equal(["ModIconSelected", "ModIconNormal", "ModIconNormal"], List.sortedModButtons.Select(b => b._icon.element.name));
        Run("up", "up");
        Assert.Equal((Mod("a"), Mod("b")), Separators);
        Assert.DoesNotContain(List._roleButtons, b => b.greyedOut);
    }

    [Fact]
    public void J6_ShortPressSwitchesATagsModsOnOrOff()
    {
        Start("a:Regions", "b:Regions", "c");
        Run("tag 2", "press");
        Assert.Equal([true, true, false], On);
        Run("press");
        Assert.Equal([false, false, false], On);
        Mod("a").selectEnabled = true;
        // With only a on, the press turns both on: a press turns the tag's mods off only when all
        // of them are on.
        Run("press");
        Assert.Equal([true, true, false], On);
    }

    [Fact]
    public void J7_HoldingATagWithTheStickMovesItAndSavesTheOrder()
    {
        Start("a");
        // A hold of nine frames moves Arenas two places down, each step with a scroll sound.
        Run("tag 1", "hold 9 down");
        Assert.Equal(["Regions", "Campaigns", "Arenas"], TagOrder[..3]);
        Assert.Contains("sound MENU_First_Scroll_Tick", output.ToString());
        Assert.Contains("sound MENU_Scroll_Tick", output.ToString());
        // One frame of holding up moves Arenas, now tag 3, one place up, and the new order is
        // still there after a fresh Start.
        Run("tag 3", "hold 1 up");
        Start("a");
        Assert.Equal(["Regions", "Arenas", "Campaigns"], TagOrder[..3]);
    }

    [Fact]
    public void NoTagMovesPastUntagged()
    {
        Start("a");
        // Custom tag 1 cannot move below Untagged, and Untagged cannot move above it.
        Run("tag 14", "hold 9 down", "tag 15", "hold 9 up");
        Assert.Equal(["Custom tag 1", "Untagged"], TagOrder[13..]);
    }

    [Fact]
    public void J8_ControllerMovesThroughTheColumnAndBackToTheList()
    {
        Start("a:Regions", "b", "c:Regions");
        List<Plugin.TagButton> tags = Host.TagButtons;
        // Down from the top tag reaches the second tag, and two moves up reach the Search button
        // above the column.
        Run("tag 1", "down");
        Assert.Equal(tags[1], ConfigContainer.FocusedElement);
        Run("up", "up");
        Assert.Equal(List._roleButtons[0], ConfigContainer.FocusedElement);
        Run("tag 15", "down");
        Assert.Equal(ConfigContainer.menuTab.buttonManager.applyButton, ConfigContainer.FocusedElement);
        Run("up");
        Assert.Equal(tags[14], ConfigContainer.FocusedElement);
        // Moving left from a tag focuses the focused mod if it has the tag, as c does, and
        // otherwise the first mod with that tag, as a is for b; moving right goes back to the tag,
        // and a second move right leaves tagging on.
        Run("mod b", "tag 2", "left");
        Assert.Equal(Mod("a"), ConfigContainer.FocusedElement);
        Run("mod c", "tag 2", "left");
        Assert.Equal(Mod("c"), ConfigContainer.FocusedElement);
        Run("right");
        Assert.Equal(tags[1], ConfigContainer.FocusedElement);
        Run("right");
        Assert.Equal(tags[1], ConfigContainer.FocusedElement);
        Assert.True(Plugin.tagging);
    }
}
