using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Intel.UPNP.RUI
{
	// The client end of a remote UI session. A command is a UInt16 code and a UInt32 payload
	// length, both big-endian, then the payload; the server's commands are raised as events
	// on the session's own thread.
	public class RemoteUIClientProtocol
	{
		// Vector commands won't be implemented
		public struct XRT3VECTOR
		{
		}

		public delegate void FailedConnectionHandler(RemoteUIClientProtocol sender);
		public delegate void ConnectedHandler(RemoteUIClientProtocol sender);
		public delegate void DisconnectedHandler(RemoteUIClientProtocol sender);
		public delegate void SendReadyHandler(RemoteUIClientProtocol sender);
		public delegate void RepaintHandler(RemoteUIClientProtocol sender);
		public delegate void ExitHandler(RemoteUIClientProtocol sender);
		public delegate void DrawFillBoxHandler(RemoteUIClientProtocol sender, int X, int Y, int W, int H, Color C);
		public delegate void DrawImageHandler(RemoteUIClientProtocol sender, int X, int Y, Image image);
		public delegate void MoveImageHandler(RemoteUIClientProtocol sender, int X1, int Y1, int X2, int Y2, int W, int H);
		public delegate void AllocateSurfaceHandler(RemoteUIClientProtocol sender, int instanceid, int X, int Y, int W, int H);
		public delegate void CustomCommandHandler(RemoteUIClientProtocol sender, UInt16 command, byte[] data, int length);
		public delegate void MediaPlayHandler(RemoteUIClientProtocol sender, int mediatype, int mediastate, string mediauri);
		public delegate void MediaPlayRateHandler(RemoteUIClientProtocol sender, int rate);
		public delegate void MediaVolumeHandler(RemoteUIClientProtocol sender, sbyte mute, int volume);
		public delegate void MediaSeekHandler(RemoteUIClientProtocol sender, int seek);
		public delegate void MediaPositionHandler(RemoteUIClientProtocol sender, int position);
		public delegate void MediaAddToQueueHandler(RemoteUIClientProtocol sender, string mediauri);
		public event FailedConnectionHandler OnFailedConnection;
		public event ConnectedHandler OnConnected;
		public event DisconnectedHandler OnDisconnected;
		public event SendReadyHandler OnSendReady;
		public event RepaintHandler OnRepaint;
		public event ExitHandler OnExit;
		public event DrawFillBoxHandler OnDrawFillBox;
		public event DrawImageHandler OnDrawImage;
		public event MoveImageHandler OnMoveImage;
		public event AllocateSurfaceHandler OnAllocateSurface;
		public event CustomCommandHandler OnCustomCommand;
		public event MediaPlayHandler OnMediaPlay;
		public event MediaPlayRateHandler OnMediaPlayRate;
		public event MediaVolumeHandler OnMediaVolume;
		public event MediaSeekHandler OnMediaSeek;
		public event MediaPositionHandler OnMediaPosition;
		public event MediaAddToQueueHandler OnMediaAddToQueue;

		/// <summary>
		/// The service sets this before Connect, and its sinks read it back to name the connection.
		/// </summary>
		public Uri ConnectionURI = null;
		private IPEndPoint localEndPoint;
		private uint maxCommandSize;
		private Socket socket = null;
		private NetworkStream stream = null;
		private volatile bool closed = false;
		private object sendLock = new object();

		public RemoteUIClientProtocol(IPEndPoint local, uint maxCommandSize)
		{
			localEndPoint = local;
			this.maxCommandSize = maxCommandSize;
		}

		// Returns at once: the session's thread connects, then raises OnConnected or OnFailedConnection
		public void Connect(IPEndPoint server)
		{
			Thread t = new Thread(new ParameterizedThreadStart(Run));
			// A background thread does not keep the process alive after the window closes.
			t.IsBackground = true;
			t.Start(server);
		}

		// Closes the session without waiting for its thread, which raises no further events
		public void Disconnect()
		{
			lock(sendLock)
			{
				closed = true;
				if(socket != null) socket.Close();
			}
		}

		public void Dispose()
		{
			Disconnect();
		}

		private void Run(object server)
		{
			Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			try
			{
				// Binding to IPAddress.Any and port 0, as the service does, lets the system pick
				// the local address and port.
				s.Bind(localEndPoint);
				s.Connect((IPEndPoint)server);
			}
			catch(SocketException)
			{
				s.Close();
				Raise(OnFailedConnection);
				return;
			}
			// A Disconnect that ran while the connect was pending found no socket. Setting closed
			// and checking it under the same lock closes the socket here instead, and the loop
			// below then never runs.
			lock(sendLock)
			{
				socket = s;
				// The stream owns the socket, so closing either one ends the session.
				stream = new NetworkStream(s, true);
				if(closed) s.Close();
			}
			Raise(OnConnected);
			byte[] header = new byte[6];
			try
			{
				// A payload length over maxCommandSize ends the session. The uint cast makes
				// lengths with the top bit set fail the check: bytes 80 00 00 00 give
				// int.MinValue, which casts to 2147483648.
				while(!closed && Fill(header) && (uint)GetInt(header, 2) <= maxCommandSize)
				{
					byte[] data = new byte[(uint)GetInt(header, 2)];
					if(!Fill(data) || closed) break;
					// The code is the first two header bytes, big-endian: 00 0B gives 11, a fill
					// box.
					try {Dispatch((UInt16)(header[0] << 8 | header[1]), data);}
					catch(Exception) {} // a command that can't be read or drawn is passed over
				}
			}
			catch(Exception) {}
			// After Disconnect, Raise drops OnDisconnected, so only a session that ends on its own
			// reports it.
			s.Close();
			Raise(OnDisconnected);
		}

		private void Raise(Delegate handler)
		{
			// Once closed, no event passed through here fires.
			if(handler == null || closed) return;
			// A throwing handler is passed over, so a bad handler cannot end the session.
			try {handler.DynamicInvoke(this);}
			catch(Exception) {}
		}

		/// <summary>
		/// Returns false if the stream ends before the buffer is full. A zero-length buffer returns
		/// true at once, so commands with an empty payload still dispatch.
		/// </summary>
		private bool Fill(byte[] buffer)
		{
			int done = 0;
			while(done < buffer.Length)
			{
				int n = stream.Read(buffer, done, buffer.Length - done);
				if(n <= 0) return false;
				done += n;
			}
			return true;
		}

		/// <summary>
		/// A payload shorter than its command needs throws an index error here, and Run passes that
		/// command over.
		/// </summary>
		private void Dispatch(UInt16 code, byte[] data)
		{
			switch(code)
			{
				case 2:
					if(OnRepaint != null) OnRepaint(this);
					break;
				case 10:
					if(OnExit != null) OnExit(this);
					break;
				case 11:
					// 20 bytes: X, Y, W and H as Int32, then the colour as alpha, red, green,
					// blue.
					if(OnDrawFillBox != null) OnDrawFillBox(this, GetInt(data, 0), GetInt(data, 4), GetInt(data, 8), GetInt(data, 12), Color.FromArgb(data[16], data[17], data[18], data[19]));
					break;
				case 12:
					// The first 8 bytes are X and Y, and the rest is the encoded image. The image
					// is disposed once the handlers return, so a handler must copy it to keep it.
					Image image = Image.FromStream(new MemoryStream(data, 8, data.Length - 8));
					if(OnDrawImage != null) OnDrawImage(this, GetInt(data, 0), GetInt(data, 4), image);
					image.Dispose();
					break;
				case 13:
					if(OnMoveImage != null) OnMoveImage(this, GetInt(data, 0), GetInt(data, 4), GetInt(data, 8), GetInt(data, 12), GetInt(data, 16), GetInt(data, 20));
					break;
				case 14:
					if(OnAllocateSurface != null) OnAllocateSurface(this, GetInt(data, 0), GetInt(data, 4), GetInt(data, 8), GetInt(data, 12), GetInt(data, 16));
					break;
				case 20:
					if(OnMediaPlay != null) OnMediaPlay(this, GetInt(data, 0), GetInt(data, 4), Encoding.UTF8.GetString(data, 8, data.Length - 8));
					break;
				case 21:
					if(OnMediaPlayRate != null) OnMediaPlayRate(this, GetInt(data, 0));
					break;
				case 22:
					// 5 bytes: a mute byte, then the volume as an Int32 at offset 1.
					if(OnMediaVolume != null) OnMediaVolume(this, (sbyte)data[0], GetInt(data, 1));
					break;
				case 23:
					if(OnMediaSeek != null) OnMediaSeek(this, GetInt(data, 0));
					break;
				case 24:
					if(OnMediaPosition != null) OnMediaPosition(this, GetInt(data, 0));
					break;
				case 25:
					if(OnMediaAddToQueue != null) OnMediaAddToQueue(this, Encoding.UTF8.GetString(data));
					break;
				default:
					// Any other code, including those the client itself sends, goes out as a
					// custom command with its raw payload.
					if(OnCustomCommand != null) OnCustomCommand(this, code, data, data.Length);
					break;
			}
		}

		// Sends one command; one sent before the session stands, or after it ends, is dropped
		private void Send(UInt16 code, byte[] payload)
		{
			// For example, SendKeyDown(65) writes 00 04, then 00 00 00 04, then 00 00 00 41: 10
			// bytes in all.
			byte[] data = new byte[6 + payload.Length];
			data[0] = (byte)(code >> 8);
			data[1] = (byte)code;
			PutInt(data, 2, payload.Length);
			payload.CopyTo(data, 6);
			// The lock keeps frames from different threads from interleaving and stops Disconnect
			// from closing the stream in the middle of a write.
			lock(sendLock)
			{
				if(stream == null || closed) return;
				try {stream.Write(data, 0, data.Length);}
				catch(Exception) {return;}
			}
			Raise(OnSendReady);
		}

		private static int GetInt(byte[] data, int offset)
		{
			// Signed and big-endian: FF FF FF FE gives -2.
			return data[offset] << 24 | data[offset + 1] << 16 | data[offset + 2] << 8 | data[offset + 3];
		}

		private static void PutInt(byte[] data, int offset, int value)
		{
			data[offset] = (byte)(value >> 24);
			data[offset + 1] = (byte)(value >> 16);
			data[offset + 2] = (byte)(value >> 8);
			data[offset + 3] = (byte)value;
		}

		// The payload of Int32 values, then a UTF-8 string when one is given
		private static byte[] Payload(string text, params int[] values)
		{
			// A null text adds no bytes, so Payload(null) with no values is an empty payload.
			byte[] s = Encoding.UTF8.GetBytes(text == null ? "" : text);
			byte[] data = new byte[values.Length * 4 + s.Length];
			for(int i=0;i<values.Length;++i) PutInt(data, i * 4, values[i]);
			s.CopyTo(data, values.Length * 4);
			return data;
		}

		public void SendRequestCommand(string uri) {Send(1, Payload(uri));}
		public void SendRepaint() {Send(2, Payload(null));}
		public void SendHold() {Send(3, Payload(null));}
		public void SendKeyDown(int key) {Send(4, Payload(null, key));}
		public void SendKeyPress(int key) {Send(5, Payload(null, key));}
		public void SendKeyUp(int key) {Send(6, Payload(null, key));}
		public void SendMouseDown(int X, int Y, int button) {Send(7, Payload(null, X, Y, button));}
		public void SendMouseUp(int X, int Y, int button) {Send(8, Payload(null, X, Y, button));}
		public void SendMouseMove(int X, int Y, int button) {Send(9, Payload(null, X, Y, button));}
		public void SendMediaPlay(int mediatype, int mediastate, string uri) {Send(20, Payload(uri, mediatype, mediastate));}
		public void SendMediaPlayRate(int rate) {Send(21, Payload(null, rate));}
		public void SendMediaSeek(int seek) {Send(23, Payload(null, seek));}
		public void SendMediaPosition(int position) {Send(24, Payload(null, position));}
		public void SendMediaAddToQueue(string uri) {Send(25, Payload(uri));}
		public void SendMediaMetadata(string didl) {Send(26, Payload(didl));}

		public void SendMediaVolume(bool mute, int volume)
		{
			byte[] data = new byte[5];
			data[0] = (byte)(mute ? 1 : 0);
			PutInt(data, 1, volume);
			Send(22, data);
		}
	}
}
