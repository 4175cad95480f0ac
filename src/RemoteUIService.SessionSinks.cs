/*
 * Links RemoteUIClientProtocol sessions to the display and to this service's own events. Drawing
 * commands are accepted only from activeConnection and are applied twice under lock(framebuffer):
 * once to the live window and once to the framebuffer bitmap. SurfacePaintSink copies the
 * framebuffer back whenever the window repaints. Session failure, disconnect and exit all go
 * through Disconnect with id 0, which skips the id check. Media and custom commands are re-raised
 * as events, and the Send methods forward local input to the active session or drop it when there
 * is none.
 */
using System;
using Intel.UPNP;
using Intel.UPNP.Services;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;

namespace Intel.UPNP.RUI
{
	public partial class RemoteUIService : IUPnPService
	{
		/// <summary>
		/// Restores only the invalidated area by copying the same rectangle from the framebuffer.
		/// This works because Init sizes the framebuffer to the window's client area.
		/// </summary>
		private void SurfacePaintSink(object sender,  PaintEventArgs paintArgs)
		{
			lock(framebuffer)
			{
				Graphics g =  paintArgs.Graphics;
				g.PageUnit = GraphicsUnit.Pixel;
				g.DrawImage(framebuffer, paintArgs.ClipRectangle, paintArgs.ClipRectangle, GraphicsUnit.Pixel);
			}
		}

		private void ProtocolFailedConnectionSink(RemoteUIClientProtocol sender)
		{
			// OriginalString gives back the exact text passed to new Uri in Connect, so it matches
			// the stored URI string. ToString can return a normalised form that would not compare
			// equal.
			string arguments = "0," + sender.ConnectionURI.OriginalString;
			string currentconnections;
			Disconnect(arguments, out currentconnections);
		}

		private void ProtocolConnectedSink(RemoteUIClientProtocol sender)
		{
			// Sends the URI as the request command once the transport is up. Only the active
			// session is asked to repaint; the others wait until Connect or Disconnect makes them
			// active.
			sender.SendRequestCommand(sender.ConnectionURI.ToString());
			if(sender == activeConnection) sender.SendRepaint();
		}

		private void ProtocolDisconnectedSink(RemoteUIClientProtocol sender)
		{
			string arguments = "0," + sender.ConnectionURI.OriginalString;
			string currentconnections;
			Disconnect(arguments, out currentconnections);
		}

		private void ProtocolSendReadySink(RemoteUIClientProtocol sender)
		{
		}

		private void ProtocolRepaintSink(RemoteUIClientProtocol sender)
		{
			// Repaint requests from background sessions are ignored.
			if(sender != activeConnection) return;
			if(OnRepaint != null) OnRepaint(this);
		}

		private void ProtocolExitSink(RemoteUIClientProtocol sender)
		{
			string arguments = "0," + sender.ConnectionURI.OriginalString;
			string currentconnections;
			Disconnect(arguments, out currentconnections);
		}

		private void ProtocolDrawFillBoxSink(RemoteUIClientProtocol sender, int X, int Y, int W, int H, Color C)
		{
			// Commands from background sessions are discarded rather than buffered, so a session
			// that becomes active depends on the repaint sent at the switch.
			if(sender != activeConnection) return;
			lock(framebuffer)
			{
				SolidBrush brush = new SolidBrush(C);
				Graphics g = surface.CreateGraphics();
				g.PageUnit = GraphicsUnit.Pixel;
				g.FillRectangle(brush, X, Y, W, H);
				g.Dispose();
				Graphics g_framebuffer = Graphics.FromImage(framebuffer);
				g_framebuffer.PageUnit = GraphicsUnit.Pixel;
				g_framebuffer.FillRectangle(brush, X, Y, W, H);
				g_framebuffer.Dispose();
				brush.Dispose();
			}
		}

		private void ProtocolDrawImageSink(RemoteUIClientProtocol sender, int X, int Y, Image image)
		{
			if(sender != activeConnection) return;
			lock(framebuffer)
			{
				Graphics g = surface.CreateGraphics();
				g.PageUnit = GraphicsUnit.Pixel;
				g.DrawImageUnscaled(image, X, Y);
				Graphics g_framebuffer = Graphics.FromImage(framebuffer);
				g_framebuffer.PageUnit = GraphicsUnit.Pixel;
				g_framebuffer.DrawImageUnscaled(image, X, Y);
				if(DisplayUpdateDebugMode)
				{
					// Update Debugging Rectangle
					Pen P = new Pen(Color.Red);
					// The red outline and diagonal show which area each image update covered. They
					// are drawn into the framebuffer as well, so they survive repaints. Width
					// minus one is used because DrawRectangle covers width+1 pixels.
					g.DrawRectangle(P, X, Y, image.Width-1, image.Height-1);
					g.DrawLine(P, X, Y, X + image.Width-1, Y + image.Height-1);
					g_framebuffer.DrawRectangle(P, X, Y, image.Width-1, image.Height-1);
					g_framebuffer.DrawLine(P, X, Y, X + image.Width-1, Y + image.Height-1);
					P.Dispose();
				}
				g.Dispose();
				g_framebuffer.Dispose();
			}
		}

		private void ProtocolMoveImageSink(RemoteUIClientProtocol sender, int X1, int Y1, int X2, int Y2, int W, int H)
		{
			if(sender != activeConnection) return;
			lock(framebuffer)
			{
				// Zero or negative sizes do nothing. Sizes larger than the framebuffer are
				// clamped, e.g. W=5000 on a 1280-wide buffer becomes 1280.
				if(W <= 0 || H <= 0) return;
				W = Math.Min(W, framebuffer.Width);
				H = Math.Min(H, framebuffer.Height);
				Rectangle source = new Rectangle(0, 0, W, H);
				Rectangle server = new Rectangle(X1, Y1, W, H);
				Rectangle dest = new Rectangle(X2, Y2, W, H);

				// The source area is copied to a separate bitmap first, so the move reads the
				// original pixels even when source and destination overlap, e.g. when scrolling
				// rows 0-49 down to rows 10-59. The constructor only gives the buffer its size;
				// its scaled content is overwritten by the DrawImage below.
				Bitmap intermediate = new Bitmap(framebuffer, W, H);
				Graphics g_intermediate = Graphics.FromImage(intermediate);
				g_intermediate.PageUnit = GraphicsUnit.Pixel;
				g_intermediate.DrawImage(framebuffer, source, server, GraphicsUnit.Pixel);

				Graphics g_framebuffer = Graphics.FromImage(framebuffer);
				g_framebuffer.PageUnit = GraphicsUnit.Pixel;
				g_framebuffer.DrawImage(intermediate, dest, source, GraphicsUnit.Pixel);

				Graphics g = surface.CreateGraphics();
				g.PageUnit = GraphicsUnit.Pixel;
				g.DrawImage(intermediate, dest, source, GraphicsUnit.Pixel);
				g.Dispose();
				g_framebuffer.Dispose();
				g_intermediate.Dispose();
				intermediate.Dispose();
			}
		}

		private void ProtocolAllocateSurfaceSink(RemoteUIClientProtocol sender, int instanceid, int X, int Y, int W, int H)
		{
			if(sender != activeConnection) return;
			// The surface geometry is forwarded unchanged to subscribers, and only when the
			// request comes from the active session.
			if(OnSurfaceAllocate != null) OnSurfaceAllocate(this, instanceid, X, Y, W, H);
		}

		// Object commands won't be implemented
		private void ProtocolSetObjectSink(RemoteUIClientProtocol sender, int id, byte[] imagedata)
		{
		}

		private void ProtocolCopyObjectSink(RemoteUIClientProtocol sender, int id, int X, int Y)
		{
		}

		private void ProtocolClearObjectSink(RemoteUIClientProtocol sender, int id)
		{
		}

		// Vector commands won't be implemented
		private void ProtocolSetVectorSink(RemoteUIClientProtocol sender, RemoteUIClientProtocol.XRT3VECTOR vector)
		{
		}

		private void ProtocolClearVectorSink(RemoteUIClientProtocol sender, int id)
		{
		}

		private void CustomCommandSink(RemoteUIClientProtocol sender, UInt16 command, byte[] data, int length)
		{
			// Unlike the drawing sinks, this does not check activeConnection, so custom and media
			// commands from background sessions also reach subscribers.
			if(OnCustomCommand != null) OnCustomCommand(this, command, data, length);
		}

		public void MediaPlaySink(RemoteUIClientProtocol sender, int mediatype, int mediastate, string mediauri)
		{
			if(OnMediaPlay != null) OnMediaPlay(this, mediatype, mediastate, mediauri);
		}

		public void MediaPlayRateSink(RemoteUIClientProtocol sender, int rate)
		{
			if(OnMediaPlayRate != null) OnMediaPlayRate(this, rate);
		}

		public void MediaVolumeSink(RemoteUIClientProtocol sender, sbyte mute, int volume)
		{
			if(OnMediaVolume != null) OnMediaVolume(this, mute, volume);
		}
		public void MediaPositionSink(RemoteUIClientProtocol sender, int position)
		{
			if(OnMediaPosition != null) OnMediaPosition(this, position);
		}

		public void MediaSeekSink(RemoteUIClientProtocol sender, int seek)
		{
			if(OnMediaSeek != null) OnMediaSeek(this, seek);
		}

		public void MediaAddToQueueSink(RemoteUIClientProtocol sender, string mediauri)
		{
			if(OnMediaAddToQueue != null) OnMediaAddToQueue(this, mediauri);
		}

		/// <summary>
		/// Each input method forwards to the active session only. Nothing is queued while no
		/// session is active.
		/// </summary>
		public void SendKeyDown(int key)
		{
			if(activeConnection != null) activeConnection.SendKeyDown(key);
		}
		public void SendKeyPress(int key)
		{
			if(activeConnection != null) activeConnection.SendKeyPress(key);
		}
		public void SendKeyUp(int key)
		{
			if(activeConnection != null) activeConnection.SendKeyUp(key);
		}
		public void SendMouseUpInput(int X, int Y, int button)
		{
			if(activeConnection != null) activeConnection.SendMouseUp(X, Y, button);
		}
		public void SendMouseDownInput(int X, int Y, int button)
		{
			if(activeConnection != null) activeConnection.SendMouseDown(X, Y, button);
		}
		public void SendMouseMove(int X, int Y, int button)
		{
			if(activeConnection != null) activeConnection.SendMouseMove(X, Y, button);
		}
		public void SendRepaint()
		{
			if(activeConnection != null) activeConnection.SendRepaint();
		}
		public void SendMediaPlay(int mediatype, int mediastate, string uri)
		{
			if(activeConnection != null) activeConnection.SendMediaPlay(mediatype, mediastate, uri);
		}
		public void SendMediaPlayRate(int rate)
		{
			if(activeConnection != null) activeConnection.SendMediaPlayRate(rate);
		}
		public void SendMediaVolume(bool mute, int volume)
		{
			if(activeConnection != null) activeConnection.SendMediaVolume(mute, volume);
		}
		public void SendMediaSeek(int seek)
		{
			if(activeConnection != null) activeConnection.SendMediaSeek(seek);
		}
		public void SendMediaPosition(int position)
		{
			if(activeConnection != null) activeConnection.SendMediaPosition(position);
		}
		public void SendMediaAddToQueue(string uri)
		{
			if(activeConnection != null) activeConnection.SendMediaAddToQueue(uri);
		}
		public void SendMediaMetadata(string didl)
		{
			if(activeConnection != null) activeConnection.SendMediaMetadata(didl);
		}
	}

	public partial class RemoteUIService : IUPnPService
	{
		/// <summary>
		/// Handlers receive this service instance. OnStateChanged follows Connect and Disconnect,
		/// and OnChannelsChanged follows AddUIListing and RemoveUIListing; both pass null event
		/// args.
		/// </summary>
		public delegate void SurfaceAllocationHandler(RemoteUIService sender, int surfaceId, int X, int Y, int W, int H);
		public delegate void CustomCommandHandler(RemoteUIService sender, UInt16 command, byte[] data, int length);

		public event SurfaceAllocationHandler OnSurfaceAllocate;
		public event CustomCommandHandler OnCustomCommand;
		public event EventHandler OnStateChanged;
		public event EventHandler OnChannelsChanged;
		public delegate void RepaintHandler(RemoteUIService sender);
		public event RepaintHandler OnRepaint;
		public delegate void MediaPlayHandler(RemoteUIService sender, int mediatype, int mediastate, string mediauri);
		public delegate void MediaPlayRateHandler(RemoteUIService sender, int rate);
		public delegate void MediaVolumeHandler(RemoteUIService sender, sbyte mute, int volume);
		public delegate void MediaPositionHandler(RemoteUIService sender, int position);
		public delegate void MediaSeekHandler(RemoteUIService sender, int seek);
		public delegate void MediaAddToQueueHandler(RemoteUIService sender, string mediauri);
		public event MediaPlayHandler OnMediaPlay;
		public event MediaPlayRateHandler OnMediaPlayRate;
		public event MediaVolumeHandler OnMediaVolume;
		public event MediaPositionHandler OnMediaPosition;
		public event MediaSeekHandler OnMediaSeek;
		public event MediaAddToQueueHandler OnMediaAddToQueue;
	}
}
