/*
 * Tests Record, an entry tied to an ItemSettings policy through its group id. SavedEntry saves a
 * policy and then an entry pointing at it, so loading the entry rebuilds the policy. The flag
 * queries read LevelFlags rows that the test writes directly with StandIn.Execute. Delete is
 * expected to remove both the entry and its rule marks. A licence counts as linked when its
 * duration is the entry's record id and its tier is the entry's group id.
 */
using System;
using System.Data;
using System.Linq;
using Xunit;

[Collection("database")]
public sealed class RecordTests
{
    /// <summary>
    /// Saves a policy with max level 3 and rate 2, then an entry whose group id is that policy's
    /// item code; a failure in either save fails the calling test.
    /// </summary>
    private static Record SavedEntry()
    {
        var policy = new ItemSettings();
        policy.SetName("policy-" + StandIn.NewCode());
        policy.SetMaxLevel(3);
        policy.SetRate(2f);
        Assert.True(policy.AdvanceItemPhase());
        var entry = new Record();
        entry.SetPageCode(StandIn.NewCode());
        entry.SetGroupId(policy.GetItemCode());
        Assert.True(entry.Advance());
        return entry;
    }

    [Fact]
    public void SavesUpdatesLoadsAndListsAnEntry()
    {
        StandIn.WithoutErrorBoxes(() =>
        {
            Record entry = SavedEntry();
            Assert.Equal(Record.PhaseKind.Saved, entry.phase);
            entry.SetWeight(9f);
            Assert.True(entry.Advance());

            // Load takes the entry id, which is listed as LevelID, while LoadByKey takes the
            // record id; each gives null for an id with no row.
            Record loaded = Record.Load(entry.GetEntryId());
            Assert.Equal(entry.GetRecordId(), loaded.GetRecordId());
            Assert.Equal(entry.GetPageCode(), loaded.GetPageCode());
            Assert.Equal(9f, loaded.GetWeight());
            // The loaded entry carries its policy, so the max level set in SavedEntry reads back
            // as 3.
            Assert.Equal(3, loaded.policy.GetMaxLevel());
            Record byKey = Record.LoadByKey(entry.GetRecordId());
            Assert.Equal(entry.GetEntryId(), byKey.GetEntryId());
            Assert.Equal(entry.GetGroupId(), byKey.GetGroupId());
            Assert.Contains(Record.GetAllEntries().Rows.Cast<DataRow>(), row => (int)row["LevelID"] == entry.GetEntryId());
            Assert.Null(Record.Load(999999));
            Assert.Null(Record.LoadByKey(999999));
        });
    }

    [Fact]
    public void AnswersFlagsAndLevelsFromTheFlagRows()
    {
        StandIn.WithoutErrorBoxes(() =>
        {
            Record entry = SavedEntry();
            // Basic gets a row with Flag true and Value 7, Intermediate gets a row with Flag false
            // and Value 0, and Advanced gets no row.
            StandIn.Execute("INSERT INTO LevelFlags (LevelID, Kind, Flag, Value) VALUES (@p0, @p1, @p2, @p3)", entry.GetEntryId(), (int)Catalog.CategoryKind.Basic, true, (byte)7);
            StandIn.Execute("INSERT INTO LevelFlags (LevelID, Kind, Flag, Value) VALUES (@p0, @p1, @p2, @p3)", entry.GetEntryId(), (int)Catalog.CategoryKind.Intermediate, false, (byte)0);

            // HasFlag and IsFlagSet follow the Flag column, so Intermediate is false even though
            // its row exists.
            Assert.True(entry.HasFlag(Catalog.CategoryKind.Basic));
            Assert.False(entry.HasFlag(Catalog.CategoryKind.Intermediate));
            Assert.False(Record.HasFlagFor(entry.GetEntryId(), Catalog.CategoryKind.Advanced));
            Assert.True(entry.IsFlagSet(Catalog.CategoryKind.Basic));
            Assert.False(Record.IsFlagSetFor(entry.GetEntryId(), Catalog.CategoryKind.Intermediate));
            // IsFlagClear needs a row with Flag false, so Advanced, which has no row, is not
            // clear.
            Assert.True(entry.IsFlagClear(Catalog.CategoryKind.Intermediate));
            Assert.False(entry.IsFlagClear(Catalog.CategoryKind.Basic));
            Assert.False(entry.IsFlagClear(Catalog.CategoryKind.Advanced));
            // GetFlagValue gives the stored byte, and 0 when no row exists.
            Assert.Equal(7, entry.GetFlagValue(Catalog.CategoryKind.Basic));
            Assert.Equal(0, Record.GetFlagValueFor(entry.GetEntryId(), Catalog.CategoryKind.Advanced));
            Assert.True(entry.HasNonZeroFlag(Catalog.CategoryKind.Basic));

            // HasLevel only checks that a row exists, so Intermediate counts even with its flag
            // off.
            Assert.True(entry.HasLevel(Catalog.CategoryKind.Basic));
            Assert.True(entry.HasLevel(Catalog.CategoryKind.Intermediate));
            Assert.False(entry.HasLevel(Catalog.CategoryKind.Advanced));
            Assert.False(entry.HasLevel(Catalog.CategoryKind.Default));
        });
    }

    [Fact]
    public void DeleteRemovesTheEntryAndItsRuleMarks()
    {
        StandIn.WithoutErrorBoxes(() =>
        {
            Record entry = SavedEntry();
            // CheckRuleTwo makes the record id known, which lets the test check that Delete also
            // removes that mark.
            Assert.True(entry.CheckRuleTwo());
            Assert.True(entry.Delete());
            Assert.Null(Record.Load(entry.GetEntryId()));
            Assert.False(ProcessRecord.IsKnownRecord(entry.GetRecordId()));
            // After the delete a second Delete gives false, and Advance also gives false because
            // the update finds no row.
            Assert.False(entry.Delete());
            Assert.False(entry.Advance());
        });
    }

    [Fact]
    public void FindsTheLicenceLinkedToTheEntry()
    {
        StandIn.WithoutErrorBoxes(() =>
        {
            Record entry = SavedEntry();
            // No licence is linked until one is saved with duration equal to the record id and
            // tier equal to the group id; GetLinkedId then gives that licence's serial.
            Assert.False(entry.HasLinkedId());
            var licence = new License();
            licence.SetDuration(entry.GetRecordId());
            licence.SetTierId(entry.GetGroupId());
            licence.SetHolder("Linked");
            Assert.True(licence.Save());
            Assert.True(entry.HasLinkedId());
            Assert.Equal(licence.Serial(), entry.GetLinkedId());
        });
    }
}
