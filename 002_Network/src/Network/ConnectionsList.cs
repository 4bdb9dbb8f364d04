/*
 * Writes a list of MachineConnection entries to a binary stream as an Int32 count followed by each
 * entry, and reads that format back.
 */
using System;
using System.Collections;
using System.IO;

namespace NConnection
{
	public class ConnectionsList
	{
		public void WriteToStream(BinaryWriter writer)
		{
			writer.Write(Connections.Count);
			foreach(MachineConnection conn in Connections)
			{
				conn.WriteToStream(writer);
			}
		}

		/// <summary>
		/// Appends the read entries to the existing list instead of replacing it.
		/// </summary>
		public void ReadFromStream(BinaryReader reader)
		{
			int Count = reader.ReadInt32();
			for(int i = 0; i < Count; i++)
			{
				MachineConnection newConn  = new MachineConnection();
				newConn.ReadFromStream(reader);
				Connections.Add(newConn);
			}
		}
		public System.Collections.ArrayList Connections = new ArrayList();
	}
}
