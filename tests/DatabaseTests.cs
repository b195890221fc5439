/*
 * Points SolvizaDB at the fixture's server with the right password. It then checks that the
 * session and recording insert procedures write rows that the Exist queries and a plain query can
 * read back. Inserting the same session key twice must return false.
 */
using System;
using Xunit;

namespace QualaTra.Tests
{
	public class DatabaseTests : IClassFixture<StandIn>
	{
		public DatabaseTests(StandIn standIn)
		{
			SolvizaDB.ConnectionString = standIn.ConnectionString(StandIn.Password);
		}

		[Fact]
		public void StoredProceduresInsertSessionsAndRecordings()
		{
			DateTime t = new DateTime(2024, 5, 6, 7, 8, 9);
			Assert.True(SolvizaDB.sp_InsertSession("P1", "Conf1", "5.1", "cfg.xml", "ex.xml", "res.xml", "rep.xml", t, t.AddHours(1), 12, "site.xml", 3, true));
			Assert.True(SolvizaDB.sp_InsertRecording("EVT_P1", "P1"));

			Assert.True(SolvizaDB.ExistSession("P1"));
			Assert.True(SolvizaDB.ExistRecording("EVT_P1"));
			Assert.False(SolvizaDB.ExistRecording("EVT_P2"));
			// The end time is one hour after the start; taking the first 19 characters drops any
			// fractional seconds in the returned text.
			Assert.Equal("2024-05-06 08:08:09", SolvizaDB.ExecStringValueQuery("SELECT EndTime FROM dbo.tblSession WHERE SessionId = 'P1'").Substring(0, 19));
			// A second insert of the same key fails as SQL Server refuses it.
			Assert.False(SolvizaDB.sp_InsertSession("P1", "Conf1", "5.1", "cfg.xml", "ex.xml", "res.xml", "rep.xml", t, t, 12, "site.xml", 3, true));
		}
	}
}
