using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Intel.UPNP.RUI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RemoteUIClient.Tests
{
	// The program's window and service as Main joins them, and a control point that calls it over SOAP
	public class Client : IDisposable
	{
		public RemoteUIService Service = new RemoteUIService();
		public Form Window;
		private string url;

		public Client()
		{
			// The device reads RUI_DEVICE_PORT when it starts, so the port is set before the
			// window and service exist. url must name the same port.
			int port = FreePort();
			Environment.SetEnvironmentVariable("RUI_DEVICE_PORT", port.ToString());
			url = "http://127.0.0.1:" + port + "/";
			Window = Program.CreateWindow(Service);
		}

		public static int FreePort()
		{
			// Port 0 lets the system pick a free loopback port. It is released at once so that the
			// caller can bind it.
			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			int port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			return port;
		}

		public string Get(string path)
		{
			return new WebClient().DownloadString(url + path);
		}

		// Calls an action with its in-arguments as name, value pairs; answers the response or the fault
		public string Call(string action, params string[] args)
		{
			string body = "";
			// args alternate name, value. Only the values are escaped, so names must already be
			// valid element names.
			for(int i=0;i<args.Length;i += 2) body += "<" + args[i] + ">" + SecurityElement.Escape(args[i + 1]) + "</" + args[i] + ">";
			WebClient web = new WebClient();
			web.Headers.Add("Content-Type", "text/xml; charset=\"utf-8\"");
			// The SOAPACTION value is the quoted service URN and action, joined by '#'.
			web.Headers.Add("SOAPACTION", "\"" + RemoteUIService.URN + "#" + action + "\"");
			try
			{
				return web.UploadString(url + "service0/control", "<?xml version=\"1.0\"?><s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body><u:" + action + " xmlns:u=\"" + RemoteUIService.URN + "\">" + body + "</u:" + action + "></s:Body></s:Envelope>");
			}
			catch(WebException e)
			{
				// A UPnP fault comes back with status 500, which WebClient raises as a
				// WebException. The fault body is returned so that callers can read errorCode from
				// it.
				return new StreamReader(e.Response.GetResponseStream()).ReadToEnd();
			}
		}

		public static string Value(string response, string name)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(response);
			XmlNodeList found = doc.GetElementsByTagName(name);
			// Takes the first element of that name anywhere in the response. Null means it is
			// absent, e.g. errorCode when there was no fault.
			return found.Count == 0 ? null : found[0].InnerText;
		}

		public string Connections()
		{
			return Value(Call("GetCurrentConnections"), "CurrentConnectionList");
		}

		public string Connect(Server server)
		{
			// The leading 0 stands in the update-id position ahead of the URI.
			string list = Value(Call("Connect", "RequestedConnections", "0," + server.URI), "CurrentConnectionsList");
			// Connect returns only once the server prints Repaint, so the session is drawing
			// before the test goes on.
			Assert.True(server.WaitFor("Repaint"));
			return list;
		}

		public void Dispose()
		{
			Service.Dispose();
			Window.Dispose();
		}
	}

	// The stand-in remote UI server, run as its README starts it
	public class Server : IDisposable
	{
		public string URI;
		private Process process = new Process();
		private ArrayList lines = new ArrayList();

		public Server()
		{
			int port = Client.FreePort();
			URI = "XRT2://127.0.0.1:" + port + "/ui";
			// Runs RemoteUIServer.exe from the test output directory under mono, with the port as
			// its only argument.
			process.StartInfo = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RemoteUIServer.exe") + "\" " + port);
			process.StartInfo.UseShellExecute = false;
			process.StartInfo.RedirectStandardInput = true;
			process.StartInfo.RedirectStandardOutput = true;
			process.OutputDataReceived += new DataReceivedEventHandler(OutputSink);
			process.Start();
			// OutputDataReceived fires only after BeginOutputReadLine, which must follow Start.
			process.BeginOutputReadLine();
			// Blocks until the server listens, so a Connect cannot arrive before it does.
			Assert.True(WaitFor("Listening on 127.0.0.1:" + port));
		}

		private void OutputSink(object sender, DataReceivedEventArgs e)
		{
			// Lines arrive on another thread, hence the lock. Null Data marks the end of output.
			lock(lines) if(e.Data != null) lines.Add(e.Data);
		}

		public void Send(string line)
		{
			process.StandardInput.WriteLine(line);
		}

		// Waits for the server to print that line, and takes it, so that a later wait needs it again
		public bool WaitFor(string line)
		{
			// Matches whole lines and removes only the first match, so a line printed twice needs
			// two waits.
			return Until(delegate() {lock(lines) {int i = lines.IndexOf(line); if(i >= 0) lines.RemoveAt(i); return i >= 0;}});
		}

		public static bool Until(Func<bool> condition)
		{
			// Up to 100 tries, 100 ms apart: about 10 seconds. A condition that is already true
			// returns without sleeping.
			for(int i=0;i<100;++i)
			{
				if(condition()) return true;
				Thread.Sleep(100);
			}
			return false;
		}

		public void Dispose()
		{
			process.Kill();
		}
	}
}
