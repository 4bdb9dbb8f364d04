/*
 * Runs TextServer and TextClient over the loopback address on a port from Program.FreePort.
 * Program.WaitFor is used wherever a result arrives asynchronously. The server numbers connections
 * from 1 in the order clients connect, and SendComm with an id reaches the client holding that id.
 * The tests also cover the disconnect notices on both sides and a ConnectionsList round trip
 * through a binary stream.
 */
using System.IO;
using NConnection;
using NetworkExample;
using Xunit;

namespace Tests.Network
{
	public class NetworkTests
	{
		static TextServer StartServer(out int port)
		{
			port = Program.FreePort();
			TextServer server = new TextServer();
			server.Start(port);
			// Start is followed by a wait, because Listening is checked only until it turns true.
			Assert.True(Program.WaitFor(() => server.Listening));
			return server;
		}

		static TextClient Connect(int port)
		{
			TextClient client = new TextClient("127.0.0.1", port);
			// Connect returns an empty string on success; the connection object is set up
			// afterwards, so the test waits for it.
			Assert.Equal("", client.Connect());
			Assert.True(Program.WaitFor(() => client.Connection != null));
			return client;
		}

		[Fact]
		public void ClientGetsItsIdAndMessagesGoBothWays()
		{
			int port;
			TextServer server = StartServer(out port);
			TextClient client = new TextClient("127.0.0.1", port);
			// The message is sent before Connect, and the server is still expected to receive it
			// once the client is connected.
			client.SendComm(new TextComm("ping"));
			Assert.Equal("", client.Connect());
			Assert.True(Program.WaitFor(() => client.Connection != null));
			Assert.Equal(1, client.Connection.sID);
			Assert.Equal(1, ((MachineConnection)server.Connections[0]).sID);

			Assert.True(Program.WaitFor(() => server.Received.Count == 1));
			TextComm got = (TextComm)server.Received[0];
			Assert.Equal("ping", got.Text);
			Assert.Equal(1, got.Connection.sID);

			TextComm pong = new TextComm("pong");
			pong.Connection = (MachineConnection)server.Connections[0];
			server.SendComm(pong, 1);
			Assert.True(Program.WaitFor(() => client.Received.Count == 1));
			Assert.Equal("pong", ((TextComm)client.Received[0]).Text);
			server.EndServer();
		}

		static bool Got(System.Collections.ArrayList received, string text, int id)
		{
			// The list is locked while it is enumerated, so a message added from another thread
			// during the scan can't break the foreach.
			return Program.WaitFor(() => { lock (received.SyncRoot) foreach (TextComm c in received) if (c.Text == text && c.Connection.sID == id) return true; return false; });
		}

		[Fact]
		public void TwoClientsKeepTheirOwnIdsWhenTheFirstLeaves()
		{
			int port;
			TextServer server = StartServer(out port);
			TextClient a = Connect(port);
			TextClient b = Connect(port);
			Assert.Equal(1, a.Connection.sID);
			Assert.Equal(2, b.Connection.sID);

			a.SendComm(new TextComm("from a"));
			b.SendComm(new TextComm("from b"));
			Assert.True(Got(server.Received, "from a", 1));
			Assert.True(Got(server.Received, "from b", 2));
			// No client holds id 9, so this message must not reach either client, and a later
			// check expects a single message for client a.
			server.SendComm(new TextComm("to nobody") { Connection = b.Connection }, 9);
			server.SendComm(new TextComm("to b") { Connection = b.Connection }, 2);
			server.SendComm(new TextComm("to a") { Connection = a.Connection }, 1);
			Assert.True(Got(b.Received, "to b", 2));
			Assert.True(Got(a.Received, "to a", 1));
			Assert.Single(a.Received);

			// After client a leaves, client b keeps id 2 and can still send and receive.
			a.DisconnectClient();
			Assert.True(Program.WaitFor(() => server.Connections.Count == 1));
			Assert.Equal(2, ((MachineConnection)server.Connections[0]).sID);
			server.SendComm(new TextComm("still here") { Connection = b.Connection }, 2);
			Assert.True(Got(b.Received, "still here", 2));
			b.SendComm(new TextComm("b again"));
			Assert.True(Got(server.Received, "b again", 2));
			server.EndServer();
		}

		[Fact]
		public void ClientDisconnectRemovesItsConnection()
		{
			int port;
			TextServer server = StartServer(out port);
			TextClient client = Connect(port);
			Assert.True(Program.WaitFor(() => server.Connections.Count == 1));
			client.DisconnectClient();
			// The test waits until both the connection and its socket are gone. The server's first
			// received item is then the server-disconnect notice.
			Assert.True(Program.WaitFor(() => server.Connections.Count == 0 && server.Sockets.Count == 0));
			Assert.Equal(NComm.OP_SERVER_DISCONNECT, ((TextComm)server.Received[0]).OP);
			server.EndServer();
		}

		[Fact]
		public void EndingTheServerDisconnectsTheClient()
		{
			int port;
			TextServer server = StartServer(out port);
			TextClient client = Connect(port);
			// Ending the server sends the client a client-disconnect notice, stops listening and
			// clears its connections.
			server.EndServer();
			Assert.True(Program.WaitFor(() => client.Received.Count == 1));
			Assert.Equal(NComm.OP_CLIENT_DISCONNECT, ((TextComm)client.Received[0]).OP);
			Assert.False(server.Listening);
			Assert.Empty(server.Connections);
		}

		[Fact]
		public void ConnectionsListRoundTrip()
		{
			ConnectionsList list = new ConnectionsList();
			list.Connections.Add(new MachineConnection("a", "127.0.0.1:5000", 1));
			list.Connections.Add(new MachineConnection("b", "127.0.0.1:5001", 2));
			MemoryStream ms = new MemoryStream();
			list.WriteToStream(new BinaryWriter(ms));
			ms.Position = 0;
			ConnectionsList back = new ConnectionsList();
			back.ReadFromStream(new BinaryReader(ms));
			// The name, id and address string of each connection come back in their original
			// order.
			Assert.Equal(2, back.Connections.Count);
			MachineConnection b = (MachineConnection)back.Connections[1];
			Assert.Equal("b", b.Name);
			Assert.Equal(2, b.sID);
			Assert.Equal("127.0.0.1:5001", b.IP);
		}
	}
}
