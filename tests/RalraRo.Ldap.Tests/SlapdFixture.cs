// The test server: OpenLDAP's slapd from Debian (packages slapd, ldap-utils, openssl),
// started once for the "slapd" test collection on two free loopback ports, one plain LDAP
// and one LDAPS with a self-signed certificate made at start, and loaded from seed.ldif.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Xunit;

namespace RalraRo.Ldap.Tests
{
	public class SlapdFixture : IDisposable
	{
		public const string BaseDn = "dc=example,dc=com";
		public const string RootDn = "cn=admin,dc=example,dc=com";
		public const string RootPassword = "secret";

		public string Host { get { return "localhost"; } }
		public int Port { get; private set; }
		public int SslPort { get; private set; }

		readonly string folder;
		readonly StringBuilder output = new StringBuilder();
		Process slapd;

		public SlapdFixture()
		{
			folder = Path.Combine(Path.GetTempPath(), "ralraro-slapd-" + Guid.NewGuid().ToString("N"));
			try { Start(); }
			catch { Dispose(); throw; }
		}

		void Start()
		{
			string data = Path.Combine(folder, "data");
			Directory.CreateDirectory(data);
			string cert = Path.Combine(folder, "cert.pem");
			string key = Path.Combine(folder, "key.pem");
			string host = Dns.GetHostName();
			Run("openssl", "req -x509 -newkey rsa:2048 -nodes -days 1 -keyout \"" + key + "\" -out \"" + cert
				+ "\" -subj /CN=" + host + " -addext \"subjectAltName=DNS:" + host + ",DNS:localhost,IP:127.0.0.1\"");

			// libldap reads its environment once, at its first use in the process: set this before any LDAP call.
			Environment.SetEnvironmentVariable("LDAPTLS_CACERT", cert);

			string conf = Path.Combine(folder, "slapd.conf");
			File.WriteAllText(conf, string.Join("\n", new[] {
				"include /etc/ldap/schema/core.schema",
				"include /etc/ldap/schema/cosine.schema",
				"include /etc/ldap/schema/inetorgperson.schema",
				"pidfile " + Path.Combine(folder, "slapd.pid"),
				"argsfile " + Path.Combine(folder, "slapd.args"),
				"modulepath /usr/lib/ldap",
				"moduleload back_mdb",
				"TLSCertificateFile " + cert,
				"TLSCertificateKeyFile " + key,
				"access to * by * read",
				"database mdb",
				"maxsize 10485760",
				"suffix \"" + BaseDn + "\"",
				"rootdn \"" + RootDn + "\"",
				"rootpw " + RootPassword,
				"directory " + data,
				"" }));

			string seed = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed.ldif");
			Run("slapadd", "-f \"" + conf + "\" -l \"" + seed + "\"");

			Port = FreePort();
			SslPort = FreePort();
			var info = new ProcessStartInfo("slapd", "-f \"" + conf + "\" -h \"ldap://127.0.0.1:" + Port
				+ "/ ldaps://127.0.0.1:" + SslPort + "/\" -d 0")
			{ UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
			slapd = new Process { StartInfo = info };
			slapd.OutputDataReceived += (s, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
			slapd.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
			slapd.Start();
			slapd.BeginOutputReadLine();
			slapd.BeginErrorReadLine();

			var deadline = DateTime.UtcNow.AddSeconds(20);
			while (!Accepts(Port))
			{
				if (slapd.HasExited || DateTime.UtcNow > deadline)
					lock (output) throw new InvalidOperationException("slapd did not start listening on port " + Port + ":\n" + output);
				Thread.Sleep(100);
			}
		}

		// Connects a client's own connection with the arguments Client.Connect passes, behind the
		// licence check that no test passes.
		public Client Connect(Client client, string user = RootDn, string password = RootPassword, bool ssl = false)
		{
			var flags = BindingFlags.NonPublic | BindingFlags.Instance;
			var connection = (Connection)typeof(Client).GetField("m_connection", flags).GetValue(client);
			var options = (Options)typeof(Client).GetField("m_options", flags).GetValue(client);
			connection.Connect(Host, ssl ? SslPort : Port, user, password, ssl, options);
			return client;
		}

		public Client Connect()
		{
			return Connect(new Client());
		}

		static int FreePort()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		static bool Accepts(int port)
		{
			try { using (var client = new TcpClient()) { client.Connect(IPAddress.Loopback, port); return true; } }
			catch (SocketException) { return false; }
		}

		// Runs a command to its end; throws with its output if it fails.
		static void Run(string file, string arguments)
		{
			var info = new ProcessStartInfo(file, arguments)
			{ UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
			using (var process = Process.Start(info))
			{
				var stderr = process.StandardError.ReadToEndAsync();
				string stdout = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				if (process.ExitCode != 0)
					throw new InvalidOperationException(file + " " + arguments + " exited with " + process.ExitCode
						+ ":\n" + stdout + stderr.Result);
			}
		}

		public void Dispose()
		{
			if (slapd != null)
			{
				try { if (!slapd.HasExited) slapd.Kill(); slapd.WaitForExit(); } catch (InvalidOperationException) { }
				slapd.Dispose();
				slapd = null;
			}
			try { if (Directory.Exists(folder)) Directory.Delete(folder, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
		}
	}

	[CollectionDefinition("slapd")]
	public class SlapdCollection : ICollectionFixture<SlapdFixture> { }
}
