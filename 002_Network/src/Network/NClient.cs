/*
 * Runs the client side of a TCP link. Connect opens the socket and starts a background thread that
 * sends queued messages while it waits and reads incoming NComm messages. Queued sends wait until
 * the server assigns a MachineConnection through OP_TRANSFER_CONNECTION, and that connection is
 * stamped onto every outgoing message. The shared Disconnect flag is set either by
 * DisconnectClient or by receiving OP_CLIENT_DISCONNECT. It makes the thread send
 * OP_SERVER_DISCONNECT and close the socket.
 */
using System;
using System.Net.Sockets;
using System.Net;
using System.Collections;
using System.Threading;
using System.IO;

namespace NConnection
{
	public class NClient
	{
		public TcpClient client;
		private System.Threading.Timer timer;
		public delegate void OnErrorDlg(string Message);
		
		//DECLARE THE EVENT USING THE DELEGATE
		public event OnErrorDlg OnError;
		
		public delegate void CommReceivedDlg(NComm comm);
		
		//DECLARE THE EVENT USING THE DELEGATE
		public event CommReceivedDlg CommReceived;

		public string HostIP = "";
		public int Port = 1000;
		private ArrayList ToBeSent = new ArrayList();
		private Thread ListenThread;
		private bool Disconnect;

		public MachineConnection Connection;

		public NClient(string HostIP, int Port)
		{
			this.HostIP = HostIP;
			this.Port = Port;
		}
		
		public bool Connected
		{
			get
			{
				if(client != null && client.Connected)
					return true;
				else
					return false;
			}
		}

		/// <summary>
		/// Only queues the message; ThreadLoop writes it later on its own thread, so the caller
		/// does no network I/O.
		/// </summary>
		public void SendComm(object comm)
		{
			lock(ToBeSent) ToBeSent.Add(comm);	
		}

		/// <summary>
		/// Casts to NComm, so a message of any other type ends in an exception reported through
		/// OnError instead of reaching the caller.
		/// </summary>
		protected virtual void SendNComm(object comm)
		{
			try
			{
				NetworkStream stream = client.GetStream();
				BinaryWriter writer =new BinaryWriter(stream);

				((NComm)comm).Connection = Connection;
				((NComm)comm).WriteToStream(writer);
			}
			catch (System.Exception ex)
			{
				if(OnError != null) OnError(ex.ToString());
			}
		}
		
		public void ThreadLoop()
		{
			NetworkStream stream = client.GetStream();
		while(true)
		{
			try
			{
				while(!stream.DataAvailable)
				{
					if(Disconnect == true) 
					{
						DisconnectNClient();
						return;
					}

					// Sends at most one queued message per 100 ms idle pass, oldest first, and
					// holds all of them until Connection has been assigned.
					lock(ToBeSent) if(ToBeSent.Count >0 && Connection != null)
					{
						SendNComm(ToBeSent[0]);
						ToBeSent.RemoveAt(0);
					}
					Thread.Sleep(100);
				}

				if(!client.Client.Connected) break;
				BinaryReader reader = new BinaryReader(stream);

				// A true result is acted on in the next idle pass, which sends
				// OP_SERVER_DISCONNECT and closes the socket.
				Disconnect = ReadNComm(reader);

				stream = client.GetStream();
				Thread.Sleep(100);
			}
			catch (System.Exception ex)
			{
				if(OnError != null) OnError(ex.ToString());
				// Errors while still connected are reported and the loop goes on; once the
				// connection is gone the thread ends.
				if(!Connected) break;
			}	
		}
			}

		public virtual void DisconnectNClient()
		{
     		NComm msgComm = new NComm();
			msgComm.OP = NComm.OP_SERVER_DISCONNECT;
			SendNComm(msgComm);
			client.Client.Disconnect(false);
			client.Close();
			return;
		}

		public virtual bool ReadNComm(BinaryReader reader)
		{
				NComm comm = new NComm();
				comm.ReadFromStream(reader);
				// The connection-transfer message is consumed here and not raised to listeners.
				if(CommReceived != null && comm.OP != NComm.OP_TRANSFER_CONNECTION)
					CommReceived(comm);

				if(comm.OP == NComm.OP_TRANSFER_CONNECTION)
				{
					Connection =comm.Connection;
				}

				if(comm.OP == NComm.OP_CLIENT_DISCONNECT)	
				{
					return true;
				}
				return false;
		}

		/// <summary>
		/// Only sets the flag; the listen thread does the shutdown on its next idle pass.
		/// </summary>
		public void DisconnectClient()
		{
			Disconnect = true;
			if(timer != null) timer.Dispose();
		}

		/// <summary>
		/// Returns an empty string on success or the exception text on failure; a failed connect
		/// throws before the 3000 ms timer is created.
		/// </summary>
		public string Connect()
		{
			try
			{
				string hostName = System.Net.Dns.GetHostName();
				Disconnect = false;
				IPAddress[] addr = System.Net.Dns.GetHostAddresses(hostName);

				string myIP = addr[0].ToString();

				IPAddress ipAddr;
				IPAddress.TryParse(HostIP, out ipAddr);
				IPEndPoint endPoint = new IPEndPoint(ipAddr, Port);
				client = new System.Net.Sockets.TcpClient();
				client.Connect(endPoint);
				if(client.Connected)
				{
					ListenThread = new Thread( new ThreadStart(this.ThreadLoop));
					ListenThread.Priority = ThreadPriority.Lowest;
					ListenThread.Start();
				}
				timer = new System.Threading.Timer(new System.Threading.TimerCallback(TimerClick), null, 0, 3000);
				return "";
			}
			catch (System.Exception ex)
			{
				return ex.ToString();
			}
		}

		public void TimerClick(object o)
		{
			bool c = Connected;
		}
		
	}
}
