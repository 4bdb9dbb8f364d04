/*
 * Pairs a queued message with the socket position it targets.
 */
namespace NConnection
{
	public class NToBeSentConn
	{
		public NToBeSentConn(object conn, int SocketIndex)
		{
			Conn = conn;
			this.SocketID = SocketIndex;
		}
		public object Conn;
		public int SocketID;
	}
}
