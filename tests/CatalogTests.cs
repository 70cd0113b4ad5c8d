using System.Linq;
using Xunit;

[Collection("database")]
public sealed class CatalogTests
{
    [Fact]
    public void SavesUpdatesFindsAndListsAnEntry()
    {
        var entry = new Catalog();
        entry.SetLabel("Carrier");
        entry.SetCode("L-1");
        entry.SetWeight(2.5f);
        Assert.True(entry.Advance());
        Catalog.CategoryKind kind = entry.GetKind();
        Assert.NotEqual(Catalog.CategoryKind.Default, kind);
        entry.SetWeight(3.5f);
        Assert.True(entry.Advance());
        Catalog found = Catalog.FindByKind(kind);
        Assert.Equal("Carrier", found.GetLabel());
        Assert.Equal(3.5f, found.GetWeight());
        Assert.Contains(Catalog.LoadAll().Rows.Cast<System.Data.DataRow>(), row => (int)row["iTruckLoadID"] == (int)kind);
        Assert.Null(Catalog.FindByKind((Catalog.CategoryKind)999999));
    }
}
