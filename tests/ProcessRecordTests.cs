/*
 * Tests ProcessRecord, which is saved through AdvancePhase: the first call inserts and later calls
 * update. LoadRecord rebuilds a record and resolves its category code into a RecordItem Category.
 * Static lookups search several records that share one page code, picking them by PageKind
 * priority. CheckRuleTwo and CheckRuleThree mark a record as known, and DeleteRuleMarks removes
 * those marks but leaves the record itself. The Saved helper builds and inserts records with a
 * fixed weight of 4.5.
 */
using System;
using Xunit;

[Collection("database")]
public sealed class ProcessRecordTests
{
    /// <summary>
    /// Inserts a record with the given page code, category code and priority and a weight of 4.5,
    /// and fails the calling test if the insert fails.
    /// </summary>
    private static ProcessRecord Saved(int pageCode, int categoryCode, int priority)
    {
        var record = new ProcessRecord();
        record.SetPageCode(pageCode);
        record.SetCategoryCode(categoryCode);
        record.SetPriority(priority);
        record.SetWeight(4.5f);
        Assert.True(record.AdvancePhase());
        return record;
    }

    [Fact]
    public void SavesUpdatesAndLoadsARecordByItsId()
    {
        StandIn.WithoutErrorBoxes(() =>
        {
            var item = new RecordItem();
            item.SetLabel("Category");
            Assert.True(item.Advance());
            int pageCode = StandIn.NewCode();
            // The category code is the RecordItem's code, so the loaded record's Category carries
            // the label "Category".
            ProcessRecord record = Saved(pageCode, item.GetCode(), 0);
            Assert.Equal(ProcessRecord.RecordPhase.Saved, record.Phase);
            record.SetStatus(ProcessRecord.PageStatus.Active);
            Assert.True(record.AdvancePhase());

            ProcessRecord loaded = ProcessRecord.LoadRecord(record.GetRecordId());
            Assert.Equal(record.GetRecordId(), loaded.GetRecordId());
            Assert.Equal(pageCode, loaded.GetPageCode());
            Assert.Equal(ProcessRecord.PageStatus.Active, loaded.GetStatus());
            Assert.Equal(4.5f, loaded.GetWeight());
            Assert.Equal("Category", loaded.Category.GetLabel());
            // The created time is compared within 5 ms, allowing for small rounding of the stored
            // time.
            Assert.True(Math.Abs((loaded.GetCreatedOn() - record.GetCreatedOn()).TotalMilliseconds) < 5);
            Assert.Null(ProcessRecord.LoadRecord(999999));
        });
    }

    [Fact]
    public void LooksUpPairsAdjustedIdsAndOffsets()
    {
        StandIn.WithoutErrorBoxes(() =>
        {
            int pageCode = StandIn.NewCode();
            // One page code gets two Standard records, with categories 3 and then 7, and one
            // Special record with category 5.
            ProcessRecord standard = Saved(pageCode, 3, (int)ProcessRecord.PageKind.Standard);
            Saved(pageCode, 7, (int)ProcessRecord.PageKind.Standard);
            ProcessRecord special = Saved(pageCode, 5, (int)ProcessRecord.PageKind.Special);

            // CheckCombination is true when the page code has a record of that kind, and false for
            // kind 9, which no record has.
            Assert.True(ProcessRecord.CheckCombination(pageCode, (int)ProcessRecord.PageKind.Special));
            Assert.False(ProcessRecord.CheckCombination(pageCode, 9));
            Assert.True(standard.MatchesCategory((int)ProcessRecord.PageKind.Special));
            // ComputeAdjusted gives the record id of the page's record of the given kind, and -1
            // for a page code with no records.
            Assert.Equal(special.GetRecordId(), ProcessRecord.ComputeAdjusted(pageCode, ProcessRecord.PageKind.Special));
            Assert.Equal(special.GetRecordId(), standard.GetAdjusted(ProcessRecord.PageKind.Special));
            Assert.Equal(-1, ProcessRecord.ComputeAdjusted(StandIn.NewCode(), ProcessRecord.PageKind.Standard));
            // With offset 1 the Standard lookup returns 7, the category code of the second
            // Standard record saved; an unknown page code gives 0.
            Assert.Equal(7, ProcessRecord.ComputeWithOffset(pageCode, ProcessRecord.PageKind.Standard, 1));
            Assert.Equal(0, ProcessRecord.ComputeWithOffset(StandIn.NewCode(), ProcessRecord.PageKind.Standard, 1));
        });
    }

    [Fact]
    public void RuleMarksMakeARecordKnownAndValidOnce()
    {
        StandIn.WithoutErrorBoxes(() =>
        {
            ProcessRecord record = Saved(StandIn.NewCode(), 1, 0);
            // A freshly saved record is not known, and it has no rule marks to delete, so
            // DeleteRuleMarks gives false.
            Assert.False(ProcessRecord.IsKnownRecord(record.GetRecordId()));
            Assert.False(record.DeleteRuleMarks());
            Assert.True(record.CheckRuleTwo());
            Assert.True(record.CheckRuleThree());
            // CheckRuleTwo and CheckRuleThree each return true and leave the record known;
            // deleting the marks makes it unknown again, and a second delete finds nothing.
            Assert.True(ProcessRecord.IsKnownRecord(record.GetRecordId()));
            Assert.True(record.DeleteRuleMarks());
            Assert.False(ProcessRecord.IsKnownRecord(record.GetRecordId()));
            Assert.False(record.DeleteRuleMarks());
            // Removing the rule marks leaves the record row in place.
            Assert.NotNull(ProcessRecord.LoadRecord(record.GetRecordId()));
        });
    }

    [Fact]
    public void AFailedSaveIsShownAndRetried()
    {
        var record = new ProcessRecord();
        int boxes = 0;
        // The failed insert shows one box and leaves Phase at New, so the next AdvancePhase, with
        // the connection restored, inserts normally.
        StandIn.WithDatabaseDown(() => boxes = StandIn.ClosingErrorBoxes(() => Assert.False(record.AdvancePhase())));
        Assert.Equal(1, boxes);
        Assert.Equal(ProcessRecord.RecordPhase.New, record.Phase);
        Assert.True(record.AdvancePhase());
        Assert.NotNull(ProcessRecord.LoadRecord(record.GetRecordId()));
    }
}
