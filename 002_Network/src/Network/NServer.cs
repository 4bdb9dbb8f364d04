/*
 * Runs the server side. Start launches a thread that accepts TCP sockets. Each accepted socket
 * gets its own listening thread and an OP_TRANSFER_CONNECTION message assigning it a new id.
 * Sockets and Connections are parallel lists: position i of Connections describes Sockets[i], and
 * every removal takes both out at the same position. Outgoing messages wait in a shared queue
 * tagged with a socket position, and each listening thread sends its own entries while idle.
 */
using System;
using System.Net.Sockets;
using System.Collections;
using System.Threading;
using System.IO;
using System.Runtime.CompilerServices;

namespace NConnection
{
	public class NServer
	{
		public TcpListener listener;
		private int Port;
		public System.Collections.ArrayList Sockets = new ArrayList();
		public delegate void OnErrorDlg(string msg);

		public System.Collections.ArrayList Connections = new ArrayList();
		
		//DECLARE THE EVENT USING THE DELEGATE
		public event OnErrorDlg OnError;
		
		public delegate void CommReceivedDlg(NComm comm);
		
		//DECLARE THE EVENT USING THE DELEGATE
		public event CommReceivedDlg CommReceived;
		private Thread T;
		private bool Disconnect;
		private ArrayList ToBeSent = new ArrayList();

		private Thread ListenThread;

		public bool Listening
		{
			get
			{
				if(listener != null)
					return true;
				else
					return false;
			}
		}

		public bool Connected
		{
			get 
			{
				bool con = false;
				foreach(System.Net.Sockets.Socket s in Sockets)
				{
					if(s.Connected) con = true;
				}
				return con;
			}
		}

		/// <summary>
		/// Turns an id into a position in Connections; an unknown id yields Connections.Count.
		/// SendConnection queues before adding its entry, so the position is the count, which
		/// equals the new socket's place in Sockets.
		/// </summary>
		public void SendComm(object comm, int index)
		{
			int k = 0;
			foreach(MachineConnection conn in Connections)
			{
				if(conn.sID == index) break;
				k++;
			}
			lock(ToBeSent) ToBeSent.Add(new NToBeSentConn(comm,k));
		}

		/// <summary>
		/// Targets position 0, the oldest socket still listed.
		/// </summary>
		public void SendComm(object comm)
		{
			lock(ToBeSent) ToBeSent.Add(new NToBeSentConn(comm, 0));	
		}
		
		public void Start(int Port)
		{
			this.Port = Port;
			T = new Thread(new ThreadStart(this.ServerLoop));
			T.Priority = ThreadPriority.Lowest;
			Disconnect = false;
            T.Start();
		}

		private void ServerLoop()
		{
			try
			{
				// Stopping the listener in EndServer makes the blocked AcceptSocket throw, ending
				// this loop through the catch; the Disconnect check only runs between accepts.
				listener = new TcpListener(Port);
				listener.Start();

				while(true)
				{
					if(Disconnect == true) return;
					System.Net.Sockets.Socket ssocket = listener.AcceptSocket();

					if(ssocket.Connected)
					{
						Sockets.Add(ssocket);
						// The position passed is only the starting one; ListenLoop looks its
						// socket up again because removals shift positions.
						this.StartListening(Sockets.Count-1);
						this.SendConnection(ssocket, GetNewID());
					}
					Thread.Sleep(100);

				}
			}
			catch (System.Exception ex)
			{
				if(OnError != null) OnError(ex.ToString());
			}
		}

		private void StartListening(int SocketID) 
		{
			ListenThread = new Thread(new ParameterizedThreadStart(ListenLoop));
			ListenThread.Priority = ThreadPriority.Lowest;
			ListenThread.Start(SocketID);
		}

		protected virtual void SendNComm(object comm, System.Net.Sockets.Socket ssocket)
		{
			
			NetworkStream stream = new NetworkStream(ssocket);
			BinaryWriter writer =new BinaryWriter(stream);
			((NComm)comm).WriteToStream(writer);
			return;
		}
		/// <summary>
		/// Returns one more than the highest sID in Connections, or 1 when empty; for ids 1 and 3
		/// it gives 4.
		/// </summary>
		public int GetNewID()
		{
			int index = 0;
			foreach(MachineConnection con in Connections)
			{
				if(index < con.sID) index = con.sID;
			}
			return index+1;
		}

		public void ListenLoop(object socketIndex)
		{
			System.Net.Sockets.Socket ssocket = (System.Net.Sockets.Socket)Sockets[(int)socketIndex];
			try
			{
				NetworkStream stream = new NetworkStream(ssocket);
				bool clientDisconnecting = false;
				while(true )
				{
					while(!stream.DataAvailable)
					{
						if(ssocket == null) return;
						if(!ssocket.Connected) return ;

						ArrayList removeComms = new ArrayList();
						lock(ToBeSent)
						{
							// sends for this socket, and drops sends for a position no socket holds, so that none blocks the queue
							int currentIndex = Sockets.IndexOf(ssocket);
							foreach(NToBeSentConn toBeSent in ToBeSent)
								if(toBeSent.SocketID == currentIndex || toBeSent.SocketID >= Sockets.Count) removeComms.Add(toBeSent);
							foreach(NToBeSentConn toBeSent in removeComms)
							{
								if(toBeSent.SocketID == currentIndex) SendNComm(toBeSent.Conn,ssocket);
								ToBeSent.Remove(toBeSent);
							}
						}
						if(Disconnect || clientDisconnecting)
						{
							SendDisconnect(ssocket);
							ssocket.Disconnect(false);
						
							return;
						}
						stream = new NetworkStream(ssocket);
				
						Thread.Sleep(100);
					}

					BinaryReader reader = new BinaryReader(stream);

					// True means the client sent OP_SERVER_DISCONNECT; the socket is then dropped
					// from both lists without a reply.
					clientDisconnecting = ReadNComm(reader);
					if(Disconnect || clientDisconnecting)
					{
						ssocket.Disconnect(false);
						RemoveSocket(ssocket);
						return;
					}
					stream = new NetworkStream(ssocket);
						
					Thread.Sleep(100);
				}
			}
			catch (System.Exception ex)
			{
				if(OnError != null) OnError(ex.ToString());
			}
			finally
			{
				// Closes the socket only when this call was the one that removed it from the
				// lists.
				if(RemoveSocket(ssocket)) ssocket.Close();
			}
		}

		/// <summary>
		/// Shares the instance lock with SendDisconnect, so the two never change the lists at once;
		/// returns false when the socket is already gone.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		private bool RemoveSocket(System.Net.Sockets.Socket ssocket)
		{
			int index = Sockets.IndexOf(ssocket);
			if(index < 0) return false;
			Connections.RemoveAt(index);
			Sockets.RemoveAt(index);
			return true;
		}

		public virtual void SendConnection(System.Net.Sockets.Socket ssocket, int Index)
		{
			
			NComm conncomm = new NComm();
			conncomm.OP = NComm.OP_TRANSFER_CONNECTION;
			conncomm.Connection = new MachineConnection("", ssocket.RemoteEndPoint.ToString(), Index);
			SendComm(conncomm, Index);
			Connections.Add(conncomm.Connection);
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public virtual void SendDisconnect(System.Net.Sockets.Socket ssocket)
		{
			// Returns early for a socket already removed, so EndServer and a listening thread can
			// both call this for one socket.
			if(!Sockets.Contains(ssocket)) return;
			NComm msgComm = new NComm();
			msgComm.OP = NComm.OP_CLIENT_DISCONNECT;
			// The message needs some MachineConnection because WriteToStream always serializes
			// one.
			msgComm.Connection = new MachineConnection("", "", 12);
			SendNComm(msgComm,ssocket);
			ssocket.Disconnect(false);
			int index = Sockets.IndexOf(ssocket);
			Sockets.Remove(ssocket);
			Connections.RemoveAt(index);
		}

		public virtual bool ReadNComm(BinaryReader reader)
		{
			NComm comm = new NComm();
			comm.ReadFromStream(reader);
			// Every message, the disconnect one included, is raised to listeners before its code
			// is checked.
			if(CommReceived != null)
				CommReceived(comm);

			if(comm.OP == NComm.OP_SERVER_DISCONNECT)	
			{
				return true;
			}
			return false;
		}

		public void EndServer()
		{
			listener.Stop();
			listener = null;
			Disconnect = true;

			// Iterates over a copy because SendDisconnect removes entries from Sockets during the
			// loop.
			foreach(System.Net.Sockets.Socket sock in Sockets.ToArray())
			{
				if(sock.Connected == true)
				{
					SendDisconnect(sock);
					sock.Disconnect(false);
				}
			}
			Connections.Clear();
			Sockets.Clear();
					
		}
	}
}
