using System.Linq;
using Xunit;

namespace RalraRo.Ldap.Tests
{
	[Collection("slapd")]
	public class RenameSortTests
	{
		const string Moves = "ou=moves," + SlapdFixture.BaseDn;
		const string Target = "ou=target," + SlapdFixture.BaseDn;
		readonly SlapdFixture server;

		public RenameSortTests(SlapdFixture server)
		{
			this.server = server;
		}

		[Fact]
		public void RenameChangesTheDnAndTheNamingValue()
		{
			using (Client client = server.Connect())
			{
				Entry entry = client.Search(Moves, "(uid=renamer)")[0];
				entry.Rename("uid=renamed");

				Assert.Equal("uid=renamed," + Moves, entry.DN);
				Assert.Equal("renamed", entry.Attributes["uid"].Values.Cast<Value>().Single().StringValue);
				Assert.Empty(client.Search(Moves, "(uid=renamer)"));
				Assert.Equal("uid=renamed," + Moves, client.Search(Moves, "(uid=renamed)")[0].DN);
			}
		}

		[Fact]
		public void MovePutsTheEntryUnderAnotherParent()
		{
			using (Client client = server.Connect())
			{
				Entry entry = client.Search(Moves, "(uid=mover)")[0];
				entry.Move(Target);

				Assert.Equal("uid=mover," + Target, entry.DN);
				Assert.Single(client.Search(Target, "(uid=mover)", Scope.OneLevel));
				Assert.Empty(client.Search(Moves, "(uid=mover)"));
			}
		}

		[Fact]
		public void RenameToAnExistingRdnThrowsAndKeepsTheDn()
		{
			using (Client client = server.Connect())
			{
				Entry entry = client.Search(Moves, "(uid=clasher)")[0];
				var e = Assert.Throws<LdapNetworkLibraryException>(() => entry.Rename("uid=taken"));

				Assert.Equal(68, e.ErrorCode);
				Assert.Equal("uid=clasher," + Moves, entry.DN);
				Assert.Equal("clasher", entry.Attributes["uid"].Values[0].StringValue);
			}
		}

		static string[] Order(EntryCollection entries)
		{
			return Enumerable.Range(0, entries.Count).Select(i => entries[i].Attributes["cn"].Values[0].StringValue).ToArray();
		}

		[Fact]
		public void SortsByLevels()
		{
			using (Client client = server.Connect())
			{
				EntryCollection entries = client.Search("ou=sort," + SlapdFixture.BaseDn, "(objectClass=inetOrgPerson)");
				entries.SortBy("sn");
				entries.SortBy("givenName", SortDirection.Descending);

				Assert.Equal(new[] { "s4", "s3", "s2", "s1" }, Order(entries));
				Assert.Equal(new[] { "s4", "s3", "s2", "s1" }, entries.Cast<Entry>().Select(e => e.Attributes["cn"].Values[0].StringValue));
			}
		}

		[Fact]
		public void ClearSortThenSortByAnotherAttribute()
		{
			using (Client client = server.Connect())
			{
				EntryCollection entries = client.Search("ou=sort," + SlapdFixture.BaseDn, "(objectClass=inetOrgPerson)");
				entries.SortBy("sn", SortDirection.Descending);
				Assert.Equal("Smith", entries[0].Attributes["sn"].Values[0].StringValue);

				entries.ClearSort();
				entries.SortBy("givenName");
				// s4 has no givenName, so it comes first ascending.
				Assert.Equal(new[] { "s4", "s1", "s3", "s2" }, Order(entries));
			}
		}
	}
}
