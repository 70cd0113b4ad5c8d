/*
 * Tests License, which is saved with Save, inserting on the first call and updating after that.
 * Load rebuilds a licence, resolving its tier id into an ItemSettings Policy. LoadAll and
 * LoadRecordsFor list licence rows, and Refresh is expected to clear the Active column. A second
 * test links a licence to a ProcessRecord by passing the record id to SetDuration. LookupCode and
 * CheckCode then find that licence from the record's page code and a tier.
 */
using System;
using System.Data;
using System.Linq;
using Xunit;

[Collection("database")]
public sealed class LicenseTests
{
    [Fact]
    public void SavesUpdatesLoadsListsAndRefreshesALicence()
    {
        // The policy is saved first because its item code becomes the licence's tier id.
        var policy = new ItemSettings();
        var licence = new License();
        // A fresh region code means LoadRecordsFor(region) returns exactly this licence, which
        // lets the test use Single.
        int region = StandIn.NewCode();
        StandIn.WithoutErrorBoxes(() =>
        {
            policy.SetName("licence-policy-" + StandIn.NewCode());
            Assert.True(policy.AdvanceItemPhase());
            licence.SetDuration(1);
            licence.SetRegionId(region);
            licence.SetTierId(policy.GetItemCode());
            licence.SetExpires(DateTime.Now.AddYears(1));
            licence.SetHolder("Holder");
            licence.SetScore(2.5f);
            licence.SetKind(License.LicenseKind.Renewed);
            licence.SetAttempts(2);
            Assert.True(licence.Save());
            Assert.Equal(License.LicenseState.Saved, licence.State);
            licence.SetHolder("New holder");
            Assert.True(licence.Save());
        });

        // Region and Signature rest on hidden SQL: each fails through its own error box and stays null.
        License loaded = null;
        // loaded is assigned inside the lambda so it can be checked after the boxes are closed and
        // counted.
        Assert.Equal(2, StandIn.ClosingErrorBoxes(() => loaded = License.Load(licence.Serial())));
        Assert.Equal("New holder", loaded.Holder());
        Assert.Equal(License.LicenseKind.Renewed, loaded.Kind());
        Assert.Equal(2.5f, loaded.Score());
        Assert.True(loaded.IsActive());
        // The tier id given to SetTierId comes back as the item code of the loaded Policy.
        Assert.Equal(policy.GetItemCode(), loaded.Policy.GetItemCode());
        Assert.Null(loaded.Region);
        Assert.Null(loaded.Signature());
        Assert.False(loaded.HasExpired());

        StandIn.WithoutErrorBoxes(() =>
        {
            Assert.Contains(License.LoadAll().Rows.Cast<DataRow>(), row => (int)row["Serial"] == licence.Serial());
            Assert.Equal(licence.Serial(), (int)License.LoadRecordsFor(region).Rows.Cast<DataRow>().Single()["Serial"]);
            Assert.Empty(License.LoadRecordsFor(StandIn.NewCode()).Rows);
            Assert.True(loaded.Refresh());
            // After Refresh, the Active column of the listed row reads false, although
            // loaded.IsActive was true just after saving.
            Assert.False((bool)License.LoadRecordsFor(region).Rows[0]["Active"]);
        });
    }

    [Fact]
    public void LooksUpTheLicenceOfAPageCodeAndGroup()
    {
        StandIn.WithoutErrorBoxes(() =>
        {
            var record = new ProcessRecord();
            record.SetPageCode(StandIn.NewCode());
            Assert.True(record.AdvancePhase());
            var licence = new License();
            // SetDuration receives the record id, and the lookup then goes by that record's page
            // code plus tier 5.
            licence.SetDuration(record.GetRecordId());
            licence.SetTierId(5);
            Assert.True(licence.Save());
            Assert.Equal(licence.Serial(), License.LookupCode(record.GetPageCode(), 5));
            Assert.True(License.CheckCode(record.GetPageCode(), 5));
            // The same page code with tier 6 matches no licence, and an unused page code makes
            // LookupCode give -1.
            Assert.False(License.CheckCode(record.GetPageCode(), 6));
            Assert.Equal(-1, License.LookupCode(StandIn.NewCode(), 5));
        });
    }

    [Fact]
    public void ExpiryUnknownSerialsAndMissingRows()
    {
        var expired = new License();
        expired.SetExpires(DateTime.Now.AddMinutes(-1));
        // HasExpired compares the expiry with the current time, so a minute in the past counts as
        // expired without any save.
        Assert.True(expired.HasExpired());
        Assert.Null(License.Load(999999));
        License missing = null;
        // Any boxes shown while this licence is built are closed, and their count is ignored.
        StandIn.ClosingErrorBoxes(() => missing = new License(999999, 1, 1, 1, DateTime.Now, DateTime.Now, "", 0f, true, License.LicenseKind.Standard, 0));
        // No row has serial 999999, so both Save and Refresh give false.
        Assert.False(missing.Save());
        Assert.False(missing.Refresh());
    }
}
