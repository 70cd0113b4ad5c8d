/*
 * Tests RecordStore2, which stores email requests through static calls. One test takes a single
 * request through insert, load by id, update, load by key, existence checks and delete. It uses a
 * key from StandIn.NewCode so that the key lookups match only this row. The other test forces an
 * insert to fail and counts the error box it shows.
 */
using System;
using System.Data;
using System.Linq;
using Xunit;

[Collection("database")]
public sealed class EmailTests
{
    [Fact]
    public void InsertsLoadsUpdatesListsAndDeletesARequest()
    {
        StandIn.WithoutErrorBoxes(() =>
        {
            // NewCode makes the key unique among keys this run creates, so TryLoadByCode and
            // ExistsByCode match only this request.
            string key = "key-" + StandIn.NewCode();
            // The insert leaves attachments, modifiedBy and notes null, sets attempts to 2 and
            // transferId to 5, and sets a completion date one day ahead.
            int id = RecordStore2.InsertRecord("to@example.org", "Subject", null, "Body", key, DateTime.Now.AddDays(1), 2, "", "tester", null, 5, null);
            Assert.NotEqual(-1, id);

            // Attachments and modifiedBy start as "kept" to prove the load writes the stored nulls
            // over them; notes starts as "kept" too and is expected to keep that value.
            string recipients = null, subject = null, attachments = "kept", body = null, storedKey = null, error = null, createdBy = null, modifiedBy = "kept", notes = "kept";
            DateTime? completeDate = null;
            short? attempts = null;
            int? transferId = null;
            Assert.True(RecordStore2.TryLoadById(id, ref recipients, ref subject, ref attachments, ref body, ref storedKey, ref completeDate, ref attempts, ref error, ref createdBy, ref modifiedBy, ref transferId, ref notes));
            Assert.Equal("Subject", subject);
            Assert.Equal(key, storedKey);
            Assert.Equal((short)2, attempts);
            Assert.Equal(5, transferId);
            Assert.Null(attachments);
            Assert.Null(modifiedBy);
            Assert.Equal("kept", notes);
            // The new request, with its completion date still ahead, shows up in GetAllRecords.
            Assert.Contains(RecordStore2.GetAllRecords().Rows.Cast<DataRow>(), row => (int)row["EmailId"] == id);

            Assert.True(RecordStore2.UpdateRecord(id, "to@example.org", "Sent", "a.txt", "Body", key, DateTime.Now.AddDays(-1), 3, "", "tester", "sender", 5, "done"));
            int? foundId = null;
            // The lookup by key hands back the row id through foundId and fills the same ref
            // fields as the load by id.
            Assert.True(RecordStore2.TryLoadByCode(key, ref foundId, ref recipients, ref subject, ref attachments, ref body, ref completeDate, ref attempts, ref error, ref createdBy, ref modifiedBy, ref transferId, ref notes));
            Assert.Equal(id, foundId);
            Assert.Equal("Sent", subject);
            Assert.Equal("a.txt", attachments);
            Assert.Equal("done", notes);
            // Once updated, which moved its date to yesterday among other changes, the request is
            // no longer listed.
            Assert.DoesNotContain(RecordStore2.GetAllRecords().Rows.Cast<DataRow>(), row => (int)row["EmailId"] == id);

            Assert.True(RecordStore2.ExistsById(id));
            Assert.True(RecordStore2.ExistsByCode(key));
            // Delete succeeds once; after it every lookup fails, a second delete gives false, and
            // an update of the gone id gives false.
            Assert.True(RecordStore2.DeleteById(id));
            Assert.False(RecordStore2.ExistsById(id));
            Assert.False(RecordStore2.ExistsByCode(key));
            Assert.False(RecordStore2.TryLoadById(id, ref recipients, ref subject, ref attachments, ref body, ref storedKey, ref completeDate, ref attempts, ref error, ref createdBy, ref modifiedBy, ref transferId, ref notes));
            Assert.False(RecordStore2.DeleteById(id));
            Assert.False(RecordStore2.UpdateRecord(id, "", "", null, "", key, DateTime.Now, 0, "", "", null, 0, null));
        });
    }

    [Fact]
    public void AFailedCallIsShownInAnErrorBox()
    {
        int id = 0;
        int boxes = 0;
        // id starts at 0, so the -1 shows that InsertRecord returned its failure value rather than
        // leaving id unset.
        StandIn.WithDatabaseDown(() => boxes = StandIn.ClosingErrorBoxes(() => id = RecordStore2.InsertRecord("", "", null, "", "", DateTime.Now, 0, "", "", null, 0, null)));
        Assert.Equal(-1, id);
        Assert.Equal(1, boxes);
    }
}
