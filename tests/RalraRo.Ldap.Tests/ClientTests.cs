using System;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using Xunit;

namespace RalraRo.Ldap.Tests
{
	[Collection("slapd")]
	public class ClientTests
	{
		const string People = "ou=people," + SlapdFixture.BaseDn;
		readonly SlapdFixture server;

		public ClientTests(SlapdFixture server)
		{
			this.server = server;
		}

		static Entry Alice(Client client)
		{
			return client.Search(People, "(uid=alice)")[0];
		}

		[Fact]
		public void BindsWithRootDnAndSearches()
		{
			using (Client client = server.Connect())
			{
				Assert.Equal("uid=alice,ou=people,dc=example,dc=com", Alice(client).DN);
			}
		}

		[Fact]
		public void RefusedBindThrowsAuthenticationFailed()
		{
			var e = Assert.Throws<AuthenticationFailedException>(() => server.Connect(new Client(), SlapdFixture.RootDn, "wrong"));
			Assert.Equal(49, e.ErrorCode);
		}

		[Fact]
		public void BindsAnonymously()
		{
			using (Client client = server.Connect(new Client(), "", ""))
			{
				Assert.Equal("Alice Archer", Alice(client).Attributes["cn"].Values[0].StringValue);
			}
		}

		[Fact]
		public void ConnectsOverSsl()
		{
			using (Client client = server.Connect(new Client(), ssl: true))
			{
				Assert.Single(client.Search(People, "(uid=bob)"));
			}
		}

		[Fact]
		public void ConnectWithoutLicenceThrowsLicenseException()
		{
			using (Client client = new Client())
			{
				Assert.Throws<LicenseException>(() => client.Connect(server.Host, server.Port, SlapdFixture.RootDn, SlapdFixture.RootPassword));
				Assert.Throws<InvalidStateException>(() => client.Search(People, "(uid=alice)"));
			}
		}

		[Fact]
		public void SearchesEachScope()
		{
			using (Client client = server.Connect())
			{
				Assert.Single(client.Search(People, "(objectClass=*)", Scope.Base));
				Assert.Equal(4, client.Search(People, "(objectClass=*)", Scope.OneLevel).Count);
				Assert.Equal(5, client.Search(People, "(objectClass=*)", Scope.SubTree).Count);
			}
		}

		[Fact]
		public void SearchReturnsOnlyTheNamedAttributes()
		{
			using (Client client = server.Connect())
			{
				var names = new StringCollection { "sn", "mail" };
				AttributeCollection attributes = client.Search(People, "(uid=alice)", Scope.OneLevel, names, 10)[0].Attributes;
				Assert.Equal(2, attributes.Count);
				Assert.True(attributes.Exists("mail"));
				Assert.False(attributes.Exists("cn"));
			}
		}

		[Fact]
		public void SearchReturnsAttributesOnly()
		{
			using (Client client = server.Connect())
			{
				Entry alice = client.Search(People, "(uid=alice)", Scope.SubTree, null, 0, true)[0];
				Assert.True(alice.Attributes.Exists("mail"));
				Assert.Empty(alice.Attributes["mail"].Values);
			}
		}

		[Fact]
		public void SearchSizeLimitKeepsTheEntriesThatCame()
		{
			using (Client client = server.Connect())
			{
				client.SearchSizeLimit = 2;
				Assert.Equal(2, client.Search(People, "(objectClass=inetOrgPerson)").Count);
			}
		}

		[Fact]
		public void ReadsEntriesAttributesAndValues()
		{
			using (Client client = server.Connect())
			{
				EntryCollection entries = client.Search(People, "(sn=Archer)", Scope.OneLevel);
				var copied = new Entry[2];
				entries.CopyTo(copied, 0);
				int seen = 0;
				foreach (Entry entry in entries)
				{
					Assert.Same(copied[seen], entry);
					Assert.Same(entries[seen++], entry);
				}
				Assert.Equal(2, seen);

				Entry alice = Alice(client);
				AttributeCollection attributes = alice.Attributes;
				var copiedAttributes = new Attribute[attributes.Count];
				attributes.CopyTo(copiedAttributes, 0);
				int index = 0;
				foreach (Attribute attribute in attributes)
				{
					Assert.Same(attributes[index], attribute);
					Assert.Same(copiedAttributes[index++], attribute);
					Assert.Same(attribute, attributes[attribute.Name]);
				}
				Assert.Equal(attributes.Count, index);

				ValueCollection mail = attributes["MAIL"].Values;
				Assert.Equal(new[] { "alice@example.com", "alice.archer@example.com" },
					new[] { mail[0].StringValue, mail[1].StringValue });

				Value photo = attributes["jpegPhoto"].Values[0];
				byte[] bytes = { 0xFF, 0xD8, 0xFF, 0x00, 0x01, 0x02, 0x80, 0xFE };
				Assert.Equal(bytes, photo.BinaryValue);
				Assert.Equal(8, photo.RawByteSize);
				string file = Path.GetTempFileName();
				photo.WriteToFile(file);
				Assert.Equal(bytes, File.ReadAllBytes(file));
				File.Delete(file);
				alice.Dispose();
			}
		}

		[Fact]
		public void UnconnectedClientRefusesSearchAndClose()
		{
			using (Client client = new Client())
			{
				Assert.Throws<InvalidStateException>(() => client.Search(People, "(uid=alice)"));
				Assert.Throws<InvalidStateException>(() => client.Close());
			}
			Client closed = server.Connect();
			closed.Close();
			Assert.Throws<InvalidStateException>(() => closed.Search(People, "(uid=alice)"));
		}

		[Fact]
		public void DisposedClientRefusesConnectAndSearch()
		{
			Client client = server.Connect();
			client.Dispose();
			Assert.Throws<ObjectDisposedException>(() => client.Connect(server.Host));
			Assert.Throws<ObjectDisposedException>(() => client.Search(People, "(uid=alice)"));
		}

		[Fact]
		public void EncodingDecidesTheStringValue()
		{
			using (Client client = server.Connect())
			{
				Value cn = client.Search(People, "(uid=zoe)")[0].Attributes["cn"].Values[0];
				Assert.Equal("Zo\u00eb Zimmer", cn.StringValue);
				client.Encoding = Encoding.GetEncoding(28591);
				Assert.Equal("Zo\u00c3\u00ab Zimmer", cn.StringValue);
			}
		}

		[Fact]
		public void ProtocolVersionIsSentOnBind()
		{
			Client client = new Client();
			client.ProtocolVersion = ProtocolVersion.Version2;
			Assert.Throws<AuthenticationFailedException>(() => server.Connect(client));
		}
	}
}
