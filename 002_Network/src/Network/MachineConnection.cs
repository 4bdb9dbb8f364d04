/*
 * Describes one peer by name, numeric id and address text, written and read in fixed order:
 * string, Int32, string.
 */
using System.IO;

namespace NConnection
{
	public class MachineConnection
	{
		public string Name;
		public int sID;
		public string IP;

		public MachineConnection()
		{
		}

		public MachineConnection(string Name, string IP, int sID)
		{
			this.Name = Name;
			this.IP = IP;
			this.sID = sID;
		}

		/// <summary>
		/// Name and IP must be non-null, because BinaryWriter.Write(string) throws on null.
		/// </summary>
		public void WriteToStream(BinaryWriter writer)
		{
			writer.Write(Name);
			writer.Write(sID);
			writer.Write(IP);
		}

		public void ReadFromStream(BinaryReader reader)
		{
			Name = reader.ReadString();
			sID = reader.ReadInt32();
			IP = reader.ReadString();
		}
	}
}
