/*
 * Runs an NServer and an NClient in one process on the loopback address and has them exchange one
 * text message each way, then disconnects and stops the server. TextComm carries the text, and
 * both TextClient and TextServer decode each incoming message as a TextComm and store it in a
 * synchronized list. Main works through the steps in order and polls with WaitFor between them,
 * because the messages arrive on other threads. The client is treated as connected only once the
 * server's transfer message has set its Connection.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using NConnection;

// Network example: an NServer and an NClient on 127.0.0.1 exchange text messages.
// Usage: NetworkExample.exe [port]
namespace NetworkExample
{
	/// <summary>An NComm that carries a text.</summary>
	public class TextComm : NComm
	{
		public const int OP_TEXT = 100;
		public string Text = "";

		public TextComm() {}
		public TextComm(string text) { OP = OP_TEXT; Text = text; }

		protected override void WriteData(BinaryWriter writer)
		{
			// Only OP_TEXT messages carry a payload, and ReadData reads it back under the same
			// test, so the two methods must stay mirrored or the stream would desynchronize.
			if (OP == OP_TEXT) writer.Write(Text);
		}

		protected override void ReadData(BinaryReader reader)
		{
			if (OP == OP_TEXT) Text = reader.ReadString();
		}
	}

	/// <summary>A client that reads TextComm messages and keeps those it received.</summary>
	public class TextClient : NClient
	{
		public ArrayList Received = ArrayList.Synchronized(new ArrayList());

		public TextClient(string host, int port) : base(host, port) {}

		public override bool ReadNComm(BinaryReader reader)
		{
			TextComm comm = new TextComm();
			comm.ReadFromStream(reader);
			// The connection-transfer message is not stored as received text; it gives the client
			// its Connection, including the sID that the server later uses to address it.
			if (comm.OP == NComm.OP_TRANSFER_CONNECTION) Connection = comm.Connection;
			else Received.Add(comm);
			return comm.OP == NComm.OP_CLIENT_DISCONNECT;
		}
	}

	/// <summary>A server that reads TextComm messages and keeps those it received.</summary>
	public class TextServer : NServer
	{
		public ArrayList Received = ArrayList.Synchronized(new ArrayList());

		public override bool ReadNComm(BinaryReader reader)
		{
			TextComm comm = new TextComm();
			comm.ReadFromStream(reader);
			Received.Add(comm);
			return comm.OP == NComm.OP_SERVER_DISCONNECT;
		}
	}

	public class Program
	{
		/// <summary>Polls a condition for at most a few seconds.</summary>
		public static bool WaitFor(Func<bool> condition)
		{
			// Polls at most 100 times with a 50 ms pause, about five seconds in all, and stops
			// early once the condition holds.
			for (int i = 0; i < 100 && !condition(); i++) Thread.Sleep(50);
			// Checks once more, so a condition that only becomes true on the last pause still
			// counts as success.
			return condition();
		}

		public static int FreePort()
		{
			// Port 0 makes the OS choose an unused port, and the listener is stopped at once so
			// the server can bind that port.
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		static int Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : FreePort();
			TextServer server = new TextServer();
			server.OnError += m => { };
			server.Start(port);
			WaitFor(() => server.Listening);

			TextClient client = new TextClient("127.0.0.1", port);
			string error = client.Connect();
			// Connect returning an empty string is not enough on its own; the client must also
			// wait until the transfer message has set Connection.
			if (error != "" || !WaitFor(() => client.Connection != null))
			{
				Console.WriteLine("could not connect: " + error);
				return 1;
			}
			Console.WriteLine("client connected with id " + client.Connection.sID + " on port " + port);

			client.SendComm(new TextComm("hello from the client"));
			WaitFor(() => server.Received.Count > 0);
			Console.WriteLine("server received: " + ((TextComm)server.Received[0]).Text);

			TextComm answer = new TextComm("hello from the server");
			// With a single client, the server's first connection is that client's.
			answer.Connection = (MachineConnection)server.Connections[0];
			server.SendComm(answer, client.Connection.sID);
			WaitFor(() => client.Received.Count > 0);
			Console.WriteLine("client received: " + ((TextComm)client.Received[0]).Text);

			client.DisconnectClient();
			// The server drops the connection only after it processes the client's disconnect, so
			// the count is polled.
			WaitFor(() => server.Connections.Count == 0);
			Console.WriteLine("client disconnected; server has " + server.Connections.Count + " connections");
			server.EndServer();
			Console.WriteLine("server ended");
			return 0;
		}
	}
}
