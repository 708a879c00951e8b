using System;

namespace RalraRo.Ldap
{
	public abstract class Value : IDisposable
	{
		public abstract void Delete();
		public abstract Byte[] BinaryValue { get; set; }
		public abstract String StringValue { get; set; }
		public abstract void ReadFromFile(String filename);
		public abstract void WriteToFile(String filename);
		public abstract int	RawByteSize { get; }
		public abstract void Dispose();
	}
}
