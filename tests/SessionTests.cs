/*
 * Runs the client against test servers to check whole sessions: connecting shows the server's
 * screen, window input reaches the server, a second connection takes over from the first, and
 * disconnects, server exits and oversized commands remove sessions. Server drawing commands must
 * change the frame buffer, server media, custom, surface and repaint commands must raise the
 * service events, and the service's send methods must reach the active server. Pixel reads lock
 * the frame buffer, and checks poll through Server.Until until the expected state appears.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Windows.Forms;
using Intel.UPNP.RUI;
using Xunit;

namespace RemoteUIClient.Tests
{
	public class SessionTests
	{
		/// <summary>
		/// ARGB value of the test server's background, compared with Color.ToArgb results;
		/// unchecked is needed because 0xFF203060 is larger than int.MaxValue.
		/// </summary>
		private const int Background = unchecked((int)0xFF203060);

		private static int Pixel(Client client, int X, int Y)
		{
			// Locks the frame buffer so the read cannot overlap other code that locks the same
			// bitmap while drawing into it.
			lock(client.Service.FrameBuffer) return client.Service.FrameBuffer.GetPixel(X, Y).ToArgb();
		}

		private static bool Shows(Client client, int X, int Y, int color)
		{
			return Server.Until(delegate() {return Pixel(client, X, Y) == color;});
		}

		// Pixels of the server's text image that differ from its background
		private static int TextPixels(Client client)
		{
			int n = 0;
			// Samples every second pixel of x 20 to 618 and y 20 to 78, so the count rises as more
			// text appears on the server's screen.
			for(int x=20;x<620;x += 2) for(int y=20;y<80;y += 2) if(Pixel(client, x, y) != Background) ++n;
			return n;
		}

		private static void Input(Form window, string name, EventArgs e)
		{
			// Invokes the protected Control handler of that name, such as OnKeyDown or
			// OnMouseMove, by reflection, as if the window had received the event, with no real
			// input.
			typeof(Control).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(window, new object[]{e});
		}

		[Fact]
		public void ConnectRequestsTheUIAndShowsTheServersScreen()
		{
			using(Server server = new Server())
			using(Client client = new Client())
			{
				string list = client.Connect(server);
				// Connect returns the connection list: the update id, then each session URI, each
				// entry ending in a comma and CRLF except the last.
				Assert.Equal(client.Service.GetConnectionUpdateId() + ",\r\n" + server.URI, list);
				Assert.True(server.WaitFor("Request " + server.URI.ToLower()));
				Assert.True(Shows(client, 300, 300, Background));
			}
		}

		[Fact]
		public void WindowInputReachesTheServer()
		{
			using(Server server = new Server())
			using(Client client = new Client())
			{
				client.Connect(server);
				Assert.True(Shows(client, 300, 300, Background));
				// Baseline count; after the key press the screen must show more text pixels than
				// this.
				int text = TextPixels(client);
				Input(client.Window, "OnKeyDown", new KeyEventArgs(Keys.W));
				Input(client.Window, "OnKeyPress", new KeyPressEventArgs('W'));
				Input(client.Window, "OnKeyUp", new KeyEventArgs(Keys.W));
				Input(client.Window, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 100, 200, 0));
				Input(client.Window, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 100, 200, 0));
				Input(client.Window, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 110, 210, 0));
				Assert.True(server.WaitFor("KeyDown 87"));
				Assert.True(server.WaitFor("KeyPress 87"));
				Assert.True(server.WaitFor("KeyUp 87"));
				Assert.True(server.WaitFor("MouseDown 100 200 1048576"));
				Assert.True(server.WaitFor("MouseUp 100 200 1048576"));
				Assert.True(server.WaitFor("MouseMove 110 210 0"));
				Assert.True(Server.Until(delegate() {return TextPixels(client) > text;}));
				Assert.True(Shows(client, 100, 200, unchecked((int)0xFFFFFF00)));
			}
		}

		[Fact]
		public void SecondConnectMakesItActiveAndListsItFirst()
		{
			using(Server first = new Server())
			using(Server second = new Server())
			using(Client client = new Client())
			{
				client.Connect(first);
				int id = client.Service.GetConnectionUpdateId();
				// The request is the current update id followed by a URI; connecting second while
				// first is active must put first on hold and ask second to repaint.
				client.Call("Connect", "RequestedConnections", id + "," + second.URI);
				Assert.True(first.WaitFor("Hold"));
				Assert.True(second.WaitFor("Repaint"));
				// The update id has risen by one, and the newest session is listed first.
				Assert.Equal((id + 1) + ",\r\n" + second.URI + ",\r\n" + first.URI, client.Connections());
				// Both requests are refused with errorCode 900: the first repeats the old update
				// id, the second names two URIs at once.
				Assert.Equal("900", Client.Value(client.Call("Connect", "RequestedConnections", id + ",xrt2://127.0.0.1:1/ui"), "errorCode"));
				Assert.Equal("900", Client.Value(client.Call("Connect", "RequestedConnections", "0,xrt2://127.0.0.1:1/ui,xrt2://127.0.0.1:2/ui"), "errorCode"));
			}
		}

		[Fact]
		public void DisconnectClosesTheSessionAndClearsTheWindowWhenNoneIsLeft()
		{
			using(Server first = new Server())
			using(Server second = new Server())
			using(Client client = new Client())
			{
				client.Connect(first);
				client.Connect(second);
				// Disconnecting the active second session closes it and asks first to repaint; the
				// id given here is 0.
				client.Call("Disconnect", "RequestedDisconnects", "0," + second.URI);
				Assert.True(second.WaitFor("Closed"));
				Assert.True(first.WaitFor("Repaint"));
				Assert.Equal("900", Client.Value(client.Call("Disconnect", "RequestedDisconnects", "0," + second.URI), "errorCode"));
				client.Call("Disconnect", "RequestedDisconnects", "0," + first.URI);
				Assert.True(first.WaitFor("Closed"));
				// With no session left, the list is the update id alone and the window is cleared
				// to opaque black.
				Assert.Equal(client.Service.GetConnectionUpdateId().ToString(), client.Connections());
				Assert.Equal(unchecked((int)0xFF000000), Pixel(client, 300, 300));
			}
		}

		[Fact]
		public void SessionIsRemovedWhenTheServerExitsClosesOrCannotBeReached()
		{
			using(Server server = new Server())
			using(Client client = new Client())
			{
				// Both an exit and a close from the server end the session; the same server is
				// connected again for each round.
				foreach(string command in new string[]{"exit", "close"})
				{
					client.Connect(server);
					server.Send(command);
					Assert.True(server.WaitFor("Closed"));
					Assert.True(Server.Until(delegate() {return !client.Connections().Contains(server.URI);}));
				}
				// The URI uses a port from Client.FreePort, where nothing serves, and the session
				// must drop out of the list.
				string unreachable = "xrt2://127.0.0.1:" + Client.FreePort() + "/ui";
				client.Call("Connect", "RequestedConnections", "0," + unreachable);
				Assert.True(Server.Until(delegate() {return !client.Connections().Contains(unreachable);}));
			}
		}

		[Fact]
		public void CommandsUpToTheMaximumSizeAreTakenLargerOnesEndTheSession()
		{
			using(Server server = new Server())
			using(Client client = new Client())
			{
				ArrayList lengths = new ArrayList();
				// Records the command number and payload length of each custom command the service
				// raises.
				client.Service.OnCustomCommand += new RemoteUIService.CustomCommandHandler(delegate(RemoteUIService sender, UInt16 command, byte[] data, int length) {lengths.Add(command + " " + length);});
				client.Connect(server);
				// 300000 bytes is the largest payload taken; the next send is one byte more, which
				// closes the session without raising the event, so exactly one entry is recorded.
				server.Send("custom 99 300000");
				Assert.True(Server.Until(delegate() {return lengths.Contains("99 300000");}));
				server.Send("custom 99 300001");
				Assert.True(server.WaitFor("Closed"));
				Assert.True(Server.Until(delegate() {return !client.Connections().Contains(server.URI);}));
				Assert.Single(lengths);
			}
		}

		[Fact]
		public void ServerDrawingChangesTheFrameBuffer()
		{
			using(Server server = new Server())
			using(Client client = new Client())
			{
				client.Connect(server);
				Assert.True(Shows(client, 300, 300, Background));
				// fill takes x, y, width, height and color: 10 by 20 at (300, 300) covers x 300 to
				// 309 and y 300 to 319, so (309, 319) changes and (310, 320) keeps the background.
				server.Send("fill 300 300 10 20 0xFF112233");
				Assert.True(Shows(client, 309, 319, unchecked((int)0xFF112233)));
				Assert.Equal(Background, Pixel(client, 310, 320));
				server.Send("image png 400 100 8 8 0xFFFF0000");
				Assert.True(Shows(client, 404, 104, unchecked((int)0xFFFF0000)));
				server.Send("image jpeg 400 200 8 8 0xFF0000FF");
				// JPEG is lossy, so the square is checked by channel ranges rather than by exact
				// value.
				Assert.True(Server.Until(delegate() {return client.Service.FrameBuffer.GetPixel(404, 204).B > 200 && client.Service.FrameBuffer.GetPixel(404, 204).R < 50;}));
				// move brings the 8 by 8 block at (400, 100) to (500, 300), so the PNG's color at
				// (404, 104) shows at (504, 304).
				server.Send("move 400 100 500 300 8 8");
				Assert.True(Shows(client, 504, 304, unchecked((int)0xFFFF0000)));
			}
		}

		[Fact]
		public void ServerMediaCustomSurfaceAndRepaintRaiseTheServiceEvents()
		{
			using(Server server = new Server())
			using(Client client = new Client())
			{
				ArrayList events = new ArrayList();
				RemoteUIService s = client.Service;
				// Each handler records its event in the same text as the server command that
				// triggers it, so the recorded list must equal the commands, in the order they
				// were sent.
				s.OnMediaPlay += new RemoteUIService.MediaPlayHandler(delegate(RemoteUIService sender, int type, int state, string uri) {events.Add("play " + type + " " + state + " " + uri);});
				s.OnMediaPlayRate += new RemoteUIService.MediaPlayRateHandler(delegate(RemoteUIService sender, int rate) {events.Add("rate " + rate);});
				s.OnMediaVolume += new RemoteUIService.MediaVolumeHandler(delegate(RemoteUIService sender, sbyte mute, int volume) {events.Add("volume " + mute + " " + volume);});
				s.OnMediaSeek += new RemoteUIService.MediaSeekHandler(delegate(RemoteUIService sender, int seek) {events.Add("seek " + seek);});
				s.OnMediaPosition += new RemoteUIService.MediaPositionHandler(delegate(RemoteUIService sender, int position) {events.Add("position " + position);});
				s.OnMediaAddToQueue += new RemoteUIService.MediaAddToQueueHandler(delegate(RemoteUIService sender, string uri) {events.Add("queue " + uri);});
				s.OnCustomCommand += new RemoteUIService.CustomCommandHandler(delegate(RemoteUIService sender, UInt16 command, byte[] data, int length) {events.Add("custom " + command + " " + length);});
				s.OnSurfaceAllocate += new RemoteUIService.SurfaceAllocationHandler(delegate(RemoteUIService sender, int id, int X, int Y, int W, int H) {events.Add("surface " + id + " " + X + " " + Y + " " + W + " " + H);});
				s.OnRepaint += new RemoteUIService.RepaintHandler(delegate(RemoteUIService sender) {events.Add("repaint");});
				client.Connect(server);
				string[] commands = {"play 1 2 http://media/a.mp4", "rate 300", "volume -1 70", "seek 1000", "position 70000", "queue http://media/b.mp4", "custom 99 5", "surface 3 10 20 30 40", "repaint"};
				foreach(string command in commands) server.Send(command);
				Assert.True(Server.Until(delegate() {return events.Count == commands.Length;}));
				Assert.Equal(commands, (string[])events.ToArray(typeof(string)));
			}
		}

		[Fact]
		public void ServiceSendsReachTheActiveServer()
		{
			using(Server server = new Server())
			using(Client client = new Client())
			{
				client.Connect(server);
				client.Service.SendMediaPlay(1, 2, "http://media/a.mp4");
				client.Service.SendMediaPlayRate(300);
				client.Service.SendMediaVolume(true, 70);
				client.Service.SendMediaSeek(1000);
				client.Service.SendMediaPosition(70000);
				client.Service.SendMediaAddToQueue("http://media/b.mp4");
				client.Service.SendMediaMetadata("<DIDL-Lite/>");
				client.Service.SendRepaint();
				// Each send reaches the server as a line naming the method without its Send
				// prefix, with the true mute flag written as 1.
				foreach(string line in new string[]{"MediaPlay 1 2 http://media/a.mp4", "MediaPlayRate 300", "MediaVolume 1 70", "MediaSeek 1000", "MediaPosition 70000", "MediaAddToQueue http://media/b.mp4", "MediaMetadata <DIDL-Lite/>", "Repaint"})
					Assert.True(server.WaitFor(line), line);
			}
		}
	}
}
