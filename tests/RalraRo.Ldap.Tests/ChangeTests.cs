using System;
using System.IO;
using System.Linq;
using Xunit;

namespace RalraRo.Ldap.Tests
{
	[Collection("slapd")]
	public class ChangeTests
	{
		const string Changes = "ou=changes," + SlapdFixture.BaseDn;
		readonly SlapdFixture server;

		public ChangeTests(SlapdFixture server)
		{
			this.server = server;
		}

		Entry Find(Client client, string uid)
		{
			return client.Search(Changes, "(uid=" + uid + ")")[0];
		}

		// What the server holds now, read with a new search.
		string[] Stored(Client client, string uid, string attributeName)
		{
			AttributeCollection attributes = Find(client, uid).Attributes;
			if (!attributes.Exists(attributeName))
			{
				return new string[0];
			}
			return attributes[attributeName].Values.Cast<Value>().Select(v => v.StringValue).OrderBy(v => v).ToArray();
		}

		[Fact]
		public void AddsValuesAndAttributes()
		{
			using (Client client = server.Connect())
			{
				AttributeCollection attributes = Find(client, "adder").Attributes;
				string file = Path.GetTempFileName();
				File.WriteAllText(file, "from a file");

				Attribute mail = attributes.Add("mail", "a2@example.com");
				mail.Values.Add(new byte[] { (byte)'a', (byte)'3', (byte)'@', (byte)'x' });
				attributes.Add("description", "from a string");
				attributes.AddFromFile("jpegPhoto", file);
				attributes["description"].Values.AddFromFile(file);
				File.Delete(file);

				Assert.Equal(3, mail.Values.Count);
				Assert.Equal(new[] { "a1@example.com", "a2@example.com", "a3@x" }, Stored(client, "adder", "mail"));
				Assert.Equal(2, Stored(client, "adder", "description").Length);
				Assert.Equal("from a file", Find(client, "adder").Attributes["jpegPhoto"].Values[0].StringValue);
			}
		}

		[Fact]
		public void ChangesOneValueAndKeepsTheOthers()
		{
			using (Client client = server.Connect())
			{
				AttributeCollection attributes = Find(client, "changer").Attributes;
				attributes["telephoneNumber"].Values[0].StringValue = "222";
				Value m1 = attributes["mail"].Values.Cast<Value>().Single(v => v.StringValue == "m1@example.com");
				m1.StringValue = "m3@example.com";

				Assert.Equal(new[] { "222" }, Stored(client, "changer", "telephoneNumber"));
				Assert.Equal(new[] { "m2@example.com", "m3@example.com" }, Stored(client, "changer", "mail"));
				Assert.Equal("m3@example.com", m1.StringValue);
			}
		}

		[Fact]
		public void BinaryValueAndReadFromFileRoundTrip()
		{
			using (Client client = server.Connect())
			{
				Value photo = Find(client, "photo").Attributes["jpegPhoto"].Values[0];
				photo.BinaryValue = new byte[] { 0xFE, 0x00, 0x7F };
				Assert.Equal(new byte[] { 0xFE, 0x00, 0x7F }, Find(client, "photo").Attributes["jpegPhoto"].Values[0].BinaryValue);

				string file = Path.GetTempFileName();
				File.WriteAllBytes(file, new byte[] { 9, 8, 7, 0x90 });
				photo.ReadFromFile(file);
				Find(client, "photo").Attributes["jpegPhoto"].Values[0].WriteToFile(file);
				Assert.Equal(new byte[] { 9, 8, 7, 0x90 }, File.ReadAllBytes(file));
				Assert.Equal(4, photo.RawByteSize);
				File.Delete(file);
			}
		}

		[Fact]
		public void DeletesValuesUntilTheAttributeIsGone()
		{
			using (Client client = server.Connect())
			{
				AttributeCollection attributes = Find(client, "valuedeleter").Attributes;
				Attribute mail = attributes["mail"];
				Value d1 = mail.Values[0];
				d1.Delete();
				Assert.Equal(new[] { "d2@example.com" }, Stored(client, "valuedeleter", "mail"));
				Assert.Single(mail.Values);

				mail.Values[0].Delete();
				Assert.Empty(Stored(client, "valuedeleter", "mail"));
				Assert.True(mail.IsDeleted);
				Assert.False(attributes.Exists("mail"));

				Assert.Throws<InvalidStateException>(() => d1.StringValue = "again@example.com");
				Assert.Throws<InvalidStateException>(() => d1.Delete());
				Assert.Throws<InvalidStateException>(() => mail.Values.Add("again@example.com"));
			}
		}

		[Fact]
		public void DeletesAnAttribute()
		{
			using (Client client = server.Connect())
			{
				AttributeCollection attributes = Find(client, "attributedeleter").Attributes;
				Attribute description = attributes["description"];
				Value value = description.Values[0];
				description.Delete();

				Assert.True(description.IsDeleted);
				Assert.False(attributes.Exists("description"));
				Assert.Empty(Stored(client, "attributedeleter", "description"));
				Assert.Throws<InvalidStateException>(() => description.Delete());
				Assert.Throws<InvalidStateException>(() => value.StringValue = "back");
			}
		}

		[Fact]
		public void DeletesAnEntry()
		{
			using (Client client = server.Connect())
			{
				EntryCollection entries = client.Search(Changes, "(|(uid=entrydeleter)(uid=refused))");
				Entry entry = entries.Cast<Entry>().Single(e => e.DN.StartsWith("uid=entrydeleter"));
				Value mail = entry.Attributes["mail"].Values[0];
				entry.Delete();

				Assert.Single(entries);
				Assert.Empty(client.Search(Changes, "(uid=entrydeleter)"));
				Assert.Throws<InvalidStateException>(() => entry.Delete());
				Assert.Throws<InvalidStateException>(() => entry.Rename("uid=back"));
				Assert.Throws<InvalidStateException>(() => entry.Move(SlapdFixture.BaseDn));
				Assert.Throws<InvalidStateException>(() => entry.Attributes.Add("description", "back"));
				Assert.Throws<InvalidStateException>(() => mail.StringValue = "back@example.com");
			}
		}

		[Fact]
		public void RefusedChangeThrowsAndKeepsTheValue()
		{
			using (Client client = server.Connect())
			{
				Value sn = Find(client, "refused").Attributes["sn"].Values[0];
				var e = Assert.Throws<LdapNetworkLibraryException>(() => sn.StringValue = "");
				Assert.Equal(21, e.ErrorCode);
				Assert.Equal("Refused", sn.StringValue);
				Assert.Equal(new[] { "Refused" }, Stored(client, "refused", "sn"));
			}
		}
	}
}
