// Stand-in for the UPnP device stack that RemoteUIService is written against: not that stack.
// It serves a device's description, its services' descriptions (SCPD) and their SOAP control
// over HTTP on 127.0.0.1, at the port that the environment variable RUI_DEVICE_PORT gives
// (unset: a free port). There is no SSDP multicast and no event subscription.
using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading;
using Intel.UPNP.Services;

namespace Intel.UPNP
{
	public class UPnPDevice
	{
		public string FriendlyName;
		public string Manufacturer;
		public string ManufacturerURL;
		public string ModelName;
		public string ModelDescription;
		public Uri ModelURL;
		public string ModelNumber;
		public bool HasPresentation;
		public string StandardDeviceType;
		public string UniqueDeviceName;
		public bool Root;
		private double Version;
		private ArrayList Services = new ArrayList();
		private ArrayList Devices = new ArrayList();
		private HttpListener Listener = null;

		private UPnPDevice(bool root, double version, string udn)
		{
			Root = root;
			Version = version;
			UniqueDeviceName = udn;
		}

		public static UPnPDevice CreateRootDevice(int cacheTime, double version, string webRoot)
		{
			// cacheTime and webRoot are ignored in this stub, where the real stack uses cacheTime
			// as the lifetime of its SSDP advertisements. The UDN is a new GUID on every call.
			return new UPnPDevice(true, version, Guid.NewGuid().ToString());
		}

		public static UPnPDevice CreateEmbeddedDevice(double version, string udn)
		{
			return new UPnPDevice(false, version, udn);
		}

		public void AddService(IUPnPService service)
		{
			Services.Add(service.GetUPnPService());
		}

		public void AddDevice(UPnPDevice device)
		{
			Devices.Add(device);
		}

		public void StartDevice()
		{
			if(Listener != null) return;
			string setting = Environment.GetEnvironmentVariable("RUI_DEVICE_PORT");
			int port;
			if(setting == null || setting == "")
			{
				TcpListener free = new TcpListener(IPAddress.Loopback, 0);
				free.Start();
				port = ((IPEndPoint)free.LocalEndpoint).Port;
				free.Stop();
			}
			else port = int.Parse(setting);
			Listener = new HttpListener();
			Listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			Listener.Start();
			Thread t = new Thread(new ParameterizedThreadStart(Serve));
			t.IsBackground = true;
			t.Start(Listener);
			Console.WriteLine("http://127.0.0.1:" + port + "/description.xml");
		}

		public void StopDevice()
		{
			if(Listener == null) return;
			Listener.Close();
			Listener = null;
		}

		public void Dispose()
		{
			StopDevice();
		}

		private void Serve(object state)
		{
			HttpListener listener = (HttpListener)state;
			while(listener.IsListening)
			{
				HttpListenerContext context;
				try {context = listener.GetContext();}
				catch(Exception) {return;}
				ArrayList all = new ArrayList();
				CollectServices(all);
				string path = context.Request.Url.AbsolutePath;
				string body = null;
				int status = 200;
				if(path == "/description.xml")
				{
					StringBuilder sb = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?><root xmlns=\"urn:schemas-upnp-org:device-1-0\"><specVersion><major>1</major><minor>0</minor></specVersion>");
					Describe(sb, all);
					body = sb.Append("</root>").ToString();
				}
				for(int i=0;i<all.Count;++i)
				{
					if(path == "/service" + i + "/scpd.xml") body = ((UPnPService)all[i]).Describe();
					if(path == "/service" + i + "/control" && context.Request.HttpMethod == "POST")
						body = ((UPnPService)all[i]).Invoke(context.Request.InputStream, context.Request.RemoteEndPoint, context.Request.LocalEndPoint, out status);
				}
				if(body == null) status = 404;
				byte[] data = Encoding.UTF8.GetBytes(body == null ? "" : body);
				context.Response.StatusCode = status;
				context.Response.ContentType = "text/xml; charset=\"utf-8\"";
				context.Response.ContentLength64 = data.Length;
				try
				{
					context.Response.OutputStream.Write(data, 0, data.Length);
					context.Response.Close();
				}
				catch(Exception) {} // the control point has gone
			}
		}

		private void CollectServices(ArrayList all)
		{
			all.AddRange(Services);
			foreach(UPnPDevice D in Devices) D.CollectServices(all);
		}

		private void Describe(StringBuilder sb, ArrayList all)
		{
			sb.Append("<device>");
			Element(sb, "deviceType", "urn:schemas-upnp-org:device:" + StandardDeviceType + ":" + (int)Version);
			Element(sb, "friendlyName", FriendlyName);
			Element(sb, "manufacturer", Manufacturer);
			Element(sb, "manufacturerURL", ManufacturerURL);
			Element(sb, "modelDescription", ModelDescription);
			Element(sb, "modelName", ModelName);
			Element(sb, "modelNumber", ModelNumber);
			Element(sb, "modelURL", ModelURL == null ? null : ModelURL.ToString());
			Element(sb, "UDN", "uuid:" + UniqueDeviceName);
			sb.Append("<serviceList>");
			foreach(UPnPService S in Services)
			{
				sb.Append("<service>");
				Element(sb, "serviceType", S.ServiceURN);
				Element(sb, "serviceId", "urn:upnp-org:serviceId:" + S.ServiceID);
				Element(sb, "SCPDURL", "/service" + all.IndexOf(S) + "/scpd.xml");
				Element(sb, "controlURL", "/service" + all.IndexOf(S) + "/control");
				sb.Append("</service>");
			}
			sb.Append("</serviceList>");
			if(Devices.Count > 0)
			{
				sb.Append("<deviceList>");
				foreach(UPnPDevice D in Devices) D.Describe(sb, all);
				sb.Append("</deviceList>");
			}
			sb.Append("</device>");
		}

		internal static void Element(StringBuilder sb, string name, string value)
		{
			sb.AppendFormat("<{0}>{1}</{0}>", name, SecurityElement.Escape(value == null ? "" : value));
		}
	}
}
