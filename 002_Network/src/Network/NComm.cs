/*
 * Defines the base message: an Int32 operation code, then the sender's MachineConnection, then any
 * subclass data from WriteData and ReadData, flushed after writing.
 */
using System.Net.Sockets;
using System.IO;

namespace NConnection
{
	public class NComm
	{

		public const int OP_SERVER_SEND_INT = 0;
		public const int OP_SERVER_RECEIVE_INT = 1;
		public const int OP_SERVER_DISCONNECT = 2;
		public const int OP_CLIENT_DISCONNECT = 35;
		public const int OP_TRANSFER_CONNECTION = 25;


		public NComm()
		{
		}

		public int OP; 
		public MachineConnection Connection;

		public virtual void ReadFromStream(BinaryReader reader)
		{
			OP = reader.ReadInt32();
			Connection = new MachineConnection();
			Connection.ReadFromStream(reader);
			ReadData(reader);
			return;
		}

		protected virtual void WriteData(BinaryWriter writer) {}
		protected virtual void ReadData(BinaryReader reader){}

		/// <summary>
		/// Connection must be set before writing, because it is serialized unconditionally.
		/// </summary>
		public virtual void WriteToStream(BinaryWriter writer)
		{
			writer.Write(OP);
			Connection.WriteToStream(writer);
			WriteData(writer);
			writer.Flush();
		}
	}
}
