/*
 * Holds the service's shared state and its lifecycle. Init must run once before any action: it
 * seeds both update ids, sizes the framebuffer to the window and registers the device, either
 * standalone or embedded in a given root. Dispose reverses this, stopping the device, tearing down
 * every open session and unhooking the paint handler.
 */
using System;


using System.Drawing;
using System.Drawing.Imaging;
using System.Collections;
using Intel.UPNP;
using Intel.UPNP.Services;

namespace Intel.UPNP.RUI
{
	public partial class RemoteUIService : IUPnPService
	{
		/// <summary>
		/// The maximum command size given to each protocol session and advertised in
		/// GetDeviceProfile.
		/// </summary>
		private uint XRT_MAX_COMMAND_SIZE = 300000;
		private Random rnd = new Random();
		private ArrayList ChannelList = new ArrayList();
		/// <summary>
		/// Taken whenever the actions read or change ChannelList, CurrentConnectionsArrayList, the
		/// two update ids or activeConnection; framebuffer drawing uses lock(framebuffer) instead.
		/// </summary>
		private object lockObject = new object();
		private int ChannelListUpdateId;
		private int CurrentConnectionsUpdateId;
		/// <summary>
		/// The protocol of the first connection entry, or null when there is none.
		/// </summary>
		private RemoteUIClientProtocol activeConnection = null;
		private ArrayList CurrentConnectionsArrayList = new ArrayList();
		private UPnPDevice RemoteDevice;
		private System.Windows.Forms.Control surface = null;
		private Bitmap framebuffer = null;
		private int DisplayWidth;
		private int DisplayHeight;
		private int imageEncoding;
		public bool DisplayUpdateDebugMode = false;

		public bool Connected
		{
			get {return(activeConnection == null?false:true);}
		}
		/// <summary>
		/// Returns the live bitmap rather than a copy. The drawing code in this class holds
		/// lock(framebuffer) while using it.
		/// </summary>
		public Bitmap FrameBuffer
		{
			get {return framebuffer;}
		}

		public void Init(System.Windows.Forms.Form surface, String friendlyName, int DisplayEncoding, UPnPDevice rootDevice)
		{
			// Random starting ids in 0..int.MaxValue-1 are published at once, so subscribers see
			// an initial value before any change.
			ChannelListUpdateId = rnd.Next(Int32.MaxValue);
			CurrentConnectionsUpdateId = rnd.Next(Int32.MaxValue);
			Evented_CompatibleUIsUpdateIDEvent = ChannelListUpdateId;
			Evented_CurrentConnectionsEvent = "" + CurrentConnectionsUpdateId;

			this.surface = surface;
			imageEncoding = DisplayEncoding;
			// The buffer is premultiplied 32-bit ARGB at the window's client size, with its
			// resolution fixed at 96 dpi.
			framebuffer = new Bitmap(surface.ClientRectangle.Width, surface.ClientRectangle.Height, PixelFormat.Format32bppPArgb);
			framebuffer.SetResolution(96, 96);
			DisplayWidth = surface.ClientRectangle.Width;
			DisplayHeight = surface.ClientRectangle.Height;
			surface.Paint += new System.Windows.Forms.PaintEventHandler(SurfacePaintSink);

			// With no root device, a standalone root device is created and started here. Otherwise
			// an embedded device with a new GUID name is added to rootDevice and is not started
			// here.
			if(rootDevice == null)
				RemoteDevice = UPnPDevice.CreateRootDevice(1800, 1.0/*version*/, null);
			else
				RemoteDevice = UPnPDevice.CreateEmbeddedDevice(1.0/*version*/, System.Guid.NewGuid().ToString());

			RemoteDevice.FriendlyName = friendlyName;
			RemoteDevice.Manufacturer = "Intel Corporation";
			RemoteDevice.ManufacturerURL = "http://www.intel.example";
			RemoteDevice.ModelName = "RUI Client for UPnP Technology";
			RemoteDevice.ModelDescription = "Intel Remote UI client and AV renderer for UPnP Technologies (" + System.Windows.Forms.Application.ProductVersion + ")";
			RemoteDevice.ModelURL = new System.Uri("http://www.intel.example/technology/upnp");
			RemoteDevice.ModelNumber = "RUI-AV-1";
			RemoteDevice.HasPresentation = false;
			RemoteDevice.StandardDeviceType = "RemoteUIClientDevice";
			if(rootDevice == null) RemoteDevice.UniqueDeviceName = System.Guid.NewGuid().ToString();
			RemoteDevice.AddService(this);
			if(rootDevice != null)
				rootDevice.AddDevice(RemoteDevice);
			else
				RemoteDevice.StartDevice();
		}

		public void Dispose()
		{
			// Stops the device first, then, under lockObject, detaches and disposes every session
			// using the same handler list as Disconnect.
			RemoteDevice.StopDevice();
			lock(lockObject)
			{
				foreach(RemoteConnectionInfo InConnectionInfo in CurrentConnectionsArrayList)
				{
					if(InConnectionInfo.protocol != null)
					{
						lock(InConnectionInfo.protocol)
						{
							InConnectionInfo.protocol.OnFailedConnection -= new RemoteUIClientProtocol.FailedConnectionHandler(ProtocolFailedConnectionSink);
							InConnectionInfo.protocol.OnConnected -= new RemoteUIClientProtocol.ConnectedHandler(ProtocolConnectedSink);
							InConnectionInfo.protocol.OnDisconnected -= new RemoteUIClientProtocol.DisconnectedHandler(ProtocolDisconnectedSink);
							InConnectionInfo.protocol.OnSendReady -= new RemoteUIClientProtocol.SendReadyHandler(ProtocolSendReadySink);
							InConnectionInfo.protocol.OnRepaint -= new RemoteUIClientProtocol.RepaintHandler(ProtocolRepaintSink);
							InConnectionInfo.protocol.OnExit -= new RemoteUIClientProtocol.ExitHandler(ProtocolExitSink);
							InConnectionInfo.protocol.OnDrawFillBox -= new RemoteUIClientProtocol.DrawFillBoxHandler(ProtocolDrawFillBoxSink);
							InConnectionInfo.protocol.OnDrawImage -= new RemoteUIClientProtocol.DrawImageHandler(ProtocolDrawImageSink);
							InConnectionInfo.protocol.OnMoveImage -= new RemoteUIClientProtocol.MoveImageHandler(ProtocolMoveImageSink);
							InConnectionInfo.protocol.OnAllocateSurface -= new RemoteUIClientProtocol.AllocateSurfaceHandler(ProtocolAllocateSurfaceSink);
							InConnectionInfo.protocol.OnCustomCommand -= new RemoteUIClientProtocol.CustomCommandHandler(CustomCommandSink);
							InConnectionInfo.protocol.OnMediaPlay -= new RemoteUIClientProtocol.MediaPlayHandler(MediaPlaySink);
							InConnectionInfo.protocol.OnMediaPlayRate -= new RemoteUIClientProtocol.MediaPlayRateHandler(MediaPlayRateSink);
							InConnectionInfo.protocol.OnMediaVolume -= new RemoteUIClientProtocol.MediaVolumeHandler(MediaVolumeSink);
							InConnectionInfo.protocol.OnMediaSeek -= new RemoteUIClientProtocol.MediaSeekHandler(MediaSeekSink);
							InConnectionInfo.protocol.OnMediaPosition -= new RemoteUIClientProtocol.MediaPositionHandler(MediaPositionSink);
							InConnectionInfo.protocol.OnMediaAddToQueue -= new RemoteUIClientProtocol.MediaAddToQueueHandler(MediaAddToQueueSink);

							InConnectionInfo.protocol.Disconnect();
							InConnectionInfo.protocol.Dispose();
						}
					}
				}
				CurrentConnectionsArrayList.Clear();
			}
			surface.Paint -= new System.Windows.Forms.PaintEventHandler(SurfacePaintSink);
			if(RemoteDevice.Root) RemoteDevice.StopDevice();
			RemoteDevice.Dispose();
			RemoteDevice = null;
			surface = null;
		}
	}
}
