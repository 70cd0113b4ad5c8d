/*
 * Saves ItemSettings through AdvanceItemPhase, which inserts on the first call and updates after
 * that. It then loads the same row back by its numeric item code and by its name. A name or id
 * with no matching row gives null, and an update of a row that does not exist gives false.
 */
using System.Data;
using System.Linq;
using Xunit;

[Collection("database")]
public sealed class ItemSettingsTests
{
    [Fact]
    public void SavesUpdatesAndLoadsSettingsByIdAndByName()
    {
        // The NewCode suffix keeps the name unique among rows this run creates, so LoadItemByName
        // can match only this row.
        string name = "settings-" + StandIn.NewCode();
        var settings = new ItemSettings();
        settings.SetName(name);
        settings.SetDescription("Gold");
        settings.SetMinLevel(1);
        settings.SetMaxLevel(3);
        settings.SetRate(1.5f);
        // The first call inserts and sets Phase to Saved; the next call updates, which is why both
        // loads see max level 4.
        Assert.True(settings.AdvanceItemPhase());
        Assert.Equal(ItemSettings.ItemPhase.Saved, settings.Phase);
        settings.SetMaxLevel(4);
        Assert.True(settings.AdvanceItemPhase());

        ItemSettings byId = ItemSettings.LoadItemById(settings.GetItemCode());
        Assert.Equal(1, byId.GetMinLevel());
        Assert.Equal(4, byId.GetMaxLevel());
        Assert.Equal(1.5f, byId.GetRate());
        ItemSettings byName = ItemSettings.LoadItemByName(name);
        Assert.Equal(settings.GetItemCode(), byName.GetItemCode());
        Assert.Equal(4, byName.GetMaxLevel());
        // LoadAllItems lists the name under the column log.
        Assert.Contains(ItemSettings.LoadAllItems().Rows.Cast<DataRow>(), row => (string)row["log"] == name);
    }

    [Fact]
    public void UnknownSettingsAreNullAndAMissingRowIsNotUpdated()
    {
        Assert.Null(ItemSettings.LoadItemById(999999));
        Assert.Null(ItemSettings.LoadItemByName("no such settings"));
        // The constructor sets an item code of 999999, so AdvanceItemPhase tries an update, and
        // with no such row it gives false.
        Assert.False(new ItemSettings(999999, "none", "", 1, 2, 0f).AdvanceItemPhase());
    }
}
