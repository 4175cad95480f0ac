/*
 * Implements the RemoteUIClient actions on two lists guarded by lockObject. ChannelList holds the
 * advertised UIs and CurrentConnectionsArrayList holds the open sessions. AddUIListing and
 * RemoveUIListing edit ChannelList, bump ChannelListUpdateId, publish it and raise
 * OnChannelsChanged, and GetUIListing writes a copy of that list back out as XML. Connect and
 * Disconnect rebuild the connection list, start or tear down RemoteUIClientProtocol sessions and
 * make the first entry the active one. They then bump CurrentConnectionsUpdateId and publish a
 * comma list led by that id. DisplayMessage and ProcessInput act directly on the display and on
 * the active session.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Security;
using Intel.UPNP;
using Intel.UPNP.Services;
using System.Windows.Forms;
using System.Drawing;
using System.Text;
using System.Xml;

namespace Intel.UPNP.RUI
{
	public partial class RemoteUIService : IUPnPService
	{
		/// <summary>
		/// These are the signatures of the action overrides. When a matching External_ field is
		/// non-null, _RemoteUI calls it instead of the built-in method below.
		/// </summary>
		public delegate void Delegate_AddUIListing(String InputUIList, out int TimeToLive);
		public delegate void Delegate_Connect(String RequestedConnections, out String CurrentConnectionsList);
		public delegate void Delegate_Disconnect(String RequestedDisconnects, out String CurrentConnectionsList);
		public delegate void Delegate_DisplayMessage(Enum_A_ARG_TYPE_DisplayMessageType MessageType, String Message);
		public delegate void Delegate_GetCurrentConnections(out String CurrentConnectionList);
		public delegate void Delegate_GetDeviceProfile(out String StaticDeviceInfo);
		public delegate void Delegate_GetUIListing(out String CompatibleUIList);
		public delegate void Delegate_ProcessInput(Enum_A_ARG_TYPE_InputDataType InputDataType, String InputDate);
		public delegate void Delegate_RemoveUIListing(String RemoveUIList);
		public Delegate_AddUIListing External_AddUIListing = null;
		public Delegate_Connect External_Connect = null;
		public Delegate_Disconnect External_Disconnect = null;
		public Delegate_DisplayMessage External_DisplayMessage = null;
		public Delegate_GetCurrentConnections External_GetCurrentConnections = null;
		public Delegate_GetDeviceProfile External_GetDeviceProfile = null;
		public Delegate_GetUIListing External_GetUIListing = null;
		public Delegate_ProcessInput External_ProcessInput = null;
		public Delegate_RemoveUIListing External_RemoveUIListing = null;
		/// <summary>
		/// Parses a uilist XML document and stores each ui entry as a RemoteChannelInfo. It returns
		/// a fixed lifetime of 1600 seconds, which is also stamped on each entry as now plus 1600 s
		/// in Expiration. Each entry needs name, uiID, a protocol element with a shortName
		/// attribute, and a uri inside that protocol element; description and protocolInfo are
		/// optional. When the document has no uilist element, nothing is added and no event is
		/// raised.
		/// </summary>
		public void AddUIListing(String InputUIList, out int TimeToLive)
		{
			TimeToLive = 1600;
			XmlTextReader r = new XmlTextReader(new StringReader(InputUIList));
			// With no resolver, the reader does not fetch DTDs or external entities named in the
			// caller's XML.
			r.XmlResolver = null;
			bool UIAdded = false;
			r.Read();
			r.MoveToContent();
			// Skips forward to the uilist start tag. The same LocalName test in the next loop
			// stops at the closing uilist tag.
			while(r.LocalName != "uilist" && !r.EOF) {r.Read(); r.MoveToContent();}
			if(r.LocalName == "uilist")
			{
				r.Read();
				r.MoveToContent();
				while(r.LocalName != "uilist" && !r.EOF)
				{
					if(r.LocalName=="ui")
					{
						RemoteChannelInfo InfoObject = new RemoteChannelInfo();
						InfoObject.Expiration = DateTime.Now.AddSeconds(TimeToLive);
						r.Read();
						r.MoveToContent();
						// Walks the children of this ui element up to its closing tag. Elements
						// not handled by the switch are stepped over one node at a time.
						while(r.LocalName != "ui" && !r.EOF)
						{
							switch(r.LocalName)
							{
								case "name":
									// ReadString consumes the text and leaves the reader on the
									// end tag, which the Read at the bottom of the loop then
									// passes.
									InfoObject.Name = r.ReadString();
									break;
								case "uiID":
									InfoObject.Identifier = r.ReadString();
									break;
								case "description":
									InfoObject.Description = r.ReadString();
									break;
								case "protocol":
									// A protocol element without attributes is not entered here.
									// Its uri is then never read, so the completeness check below
									// rejects the entry.
									if(r.AttributeCount > 0)
									{
										// If the attribute is absent, MoveToAttribute leaves the
										// reader on the element, so the LocalName test succeeds
										// only when shortName exists.
										r.MoveToAttribute("shortName");
										if(r.LocalName == "shortName") InfoObject.Protocol = r.GetAttribute("shortName");
										r.Read();
										r.MoveToContent();
										while(r.LocalName != "protocol" && !r.EOF)
										{
											switch(r.LocalName)
											{
												case "uri":
													InfoObject.URI = r.ReadString().Trim();
													break;
												case "protocolInfo":
													InfoObject.ProtocolInfo = r.ReadString().Trim();
													break;
											}
											r.Read();
											r.MoveToContent();
										}
									}
									break;
							}
							r.Read();
							r.MoveToContent();
						}

						// Description and ProtocolInfo may stay null; GetUIListing leaves those
						// elements out in that case.
						if(InfoObject.Name == null || InfoObject.Identifier == null || InfoObject.URI == null || InfoObject.Protocol == null)
							throw(new UPnPCustomException(900, "Incomplete or invalid UI description"));

						lock(lockObject)
						{
							// The URI acts as the key: any listed entry with the same URI is
							// replaced, so re-adding a UI refreshes its data and expiry instead of
							// duplicating it. Matches are collected first because removing from an
							// ArrayList inside its own foreach would throw.
							ArrayList removeCollection = new ArrayList();
							foreach(RemoteChannelInfo listed in ChannelList)
							{
								if(listed.URI == InfoObject.URI)
								{
									removeCollection.Add(listed);
								}
							}
							foreach(RemoteChannelInfo listed in removeCollection)
								ChannelList.Remove(listed);

							ChannelList.Add(InfoObject);
						}
						UIAdded = true;
					}
				r.Read();
				r.MoveToContent();
				}
			}
			if(UIAdded)
			{
				lock(lockObject)
				{
					// In the default unchecked context, incrementing int.MaxValue (2147483647)
					// wraps to a negative number, which is reset to 1. The new id goes to the
					// evented variable so subscribers see that the list changed.
					ChannelListUpdateId++;
					if(ChannelListUpdateId < 0) ChannelListUpdateId = 1;
					Evented_CompatibleUIsUpdateIDEvent = ChannelListUpdateId;
				}
				// Raised once per call however many entries were added, after lockObject has been
				// released.
				if(OnChannelsChanged != null) OnChannelsChanged(this, null);
			}
		}

		/// <summary>
		/// Returns a shallow copy taken under the lock, so callers can enumerate it while Connect
		/// or Disconnect replace or clear the live list.
		/// </summary>
		public ArrayList GetConnectionsList()
		{
			lock(lockObject)
			{
				return (ArrayList)CurrentConnectionsArrayList.Clone();
			}
		}

		public ArrayList GetChannelList()
		{
			lock(lockObject)
			{
				return (ArrayList)ChannelList.Clone();
			}
		}

		/// <summary>
		/// Read under lockObject so the value agrees with the list state that was last published
		/// alongside it.
		/// </summary>
		public int GetConnectionUpdateId()
		{
			lock(lockObject)
			{
				return CurrentConnectionsUpdateId;
			}
		}

		public int GetChannelUpdateId()
		{
			lock(lockObject)
			{
				return ChannelListUpdateId;
			}
		}

		/// <summary>
		/// Handles a request of the form "id,uri,uri..." where id must equal
		/// CurrentConnectionsUpdateId, or be 0 to skip the check; the internal sinks pass 0. Listed
		/// URIs that are already connected are kept and moved to the front in request order. At
		/// most one listed URI may be new, and it gets a fresh protocol session. Existing
		/// connections that are not mentioned follow, and the first entry becomes active. Example:
		/// current [a,b] and request "7,b,c" with id 7 give [b,c,a], with c newly opened and b
		/// active.
		/// </summary>
		public void Connect(string RequestedConnections, out string CurrentConnectionsList)
		{
			bool Changed = false;
			string[] A = RequestedConnections.Split(',');
			// Trims each entry in place: the left index is evaluated before i++ runs, so A[i]
			// receives the trimmed copy of itself.
			for(int i=0;i<A.Length;A[i]=A[i++].Trim()){}
			
			lock(lockObject)
			{
				// Check Connection ID
				int ID;
				// A missing or non-numeric id becomes -1. That never matches, because the update
				// id starts non-negative and wraps back to 1.
				try {ID = int.Parse(A[0]);}
				catch {ID=-1;}
				if(ID != 0 && ID != CurrentConnectionsUpdateId) {throw(new UPnPCustomException(900, "CurrentConnectionsUpdateId does not match"));}
				// Set as soon as the id passes. A later throw still leaves the method before
				// OnStateChanged is raised.
				Changed = true;
				// At most one URI can be a URI to connect to
				RemoteConnectionInfo T; 
				// RemoteConnectionInfo is a value type here, since its fields are assigned without
				// construction, so L.Add(T) stores a copy. T.URI being non-null marks that a new
				// URI has already been taken.
				T.URI = null;
				T.protocol = null;
				ArrayList L = new ArrayList();
				// The search only looks at CurrentConnectionsArrayList, not at L. A new URI
				// repeated in the request therefore counts as new twice: "0,x,x" throws the "More
				// than one" error.
				for(int i=1;i< A.Length;++i)
				{
					bool found = false;
					foreach(RemoteConnectionInfo connection in CurrentConnectionsArrayList)
					{
						if(connection.URI == A[i])
						{
							L.Add(connection);
							found=true;
						}
					}
					if(!found)
					{
						if(T.URI == null)
						{
							T.URI = A[i];
							L.Add(T);
						}
						else
						{
							throw(new UPnPCustomException(900, "More than one new URI to connect"));
						}
					}
				}

				// Existing connections not named in the request are appended in their current
				// order, so they stay open but lose priority.
				foreach(RemoteConnectionInfo connection in CurrentConnectionsArrayList)
				{
					bool found = false;
					foreach(RemoteConnectionInfo listed in L)
					{
						if(listed.URI == connection.URI)
						{
							found = true;
							break;
						}
					}
					if(!found) L.Add(connection);
				}
				
				// We should try to connect to T.URI

				if(T.URI != null)
				{
					// Setup
					Uri c = new Uri(T.URI);
					// IPAddress.Parse needs the host to be an IP literal; a host name makes it
					// throw FormatException before any session is created.
					IPEndPoint e = new IPEndPoint(IPAddress.Parse(c.Host), c.Port);
					// The session binds to any local address on an OS-chosen port.
					// XRT_MAX_COMMAND_SIZE is the same limit that GetDeviceProfile advertises.
					T.protocol = new RemoteUIClientProtocol(new IPEndPoint(IPAddress.Any, 0), XRT_MAX_COMMAND_SIZE);
					T.protocol.ConnectionURI = c;
					// Event Subscriptions
					T.protocol.OnFailedConnection += new RemoteUIClientProtocol.FailedConnectionHandler(ProtocolFailedConnectionSink);
					T.protocol.OnConnected += new RemoteUIClientProtocol.ConnectedHandler(ProtocolConnectedSink);
					T.protocol.OnDisconnected += new RemoteUIClientProtocol.DisconnectedHandler(ProtocolDisconnectedSink);
					T.protocol.OnSendReady += new RemoteUIClientProtocol.SendReadyHandler(ProtocolSendReadySink);
					T.protocol.OnRepaint += new RemoteUIClientProtocol.RepaintHandler(ProtocolRepaintSink);
					T.protocol.OnExit += new RemoteUIClientProtocol.ExitHandler(ProtocolExitSink);
					T.protocol.OnDrawFillBox += new RemoteUIClientProtocol.DrawFillBoxHandler(ProtocolDrawFillBoxSink);
					T.protocol.OnDrawImage += new RemoteUIClientProtocol.DrawImageHandler(ProtocolDrawImageSink);
					T.protocol.OnMoveImage += new RemoteUIClientProtocol.MoveImageHandler(ProtocolMoveImageSink);
					T.protocol.OnAllocateSurface += new RemoteUIClientProtocol.AllocateSurfaceHandler(ProtocolAllocateSurfaceSink);
					T.protocol.OnCustomCommand += new RemoteUIClientProtocol.CustomCommandHandler(CustomCommandSink);
					T.protocol.OnMediaPlay += new RemoteUIClientProtocol.MediaPlayHandler(MediaPlaySink);
					T.protocol.OnMediaPlayRate += new RemoteUIClientProtocol.MediaPlayRateHandler(MediaPlayRateSink);
					T.protocol.OnMediaVolume += new RemoteUIClientProtocol.MediaVolumeHandler(MediaVolumeSink);
					T.protocol.OnMediaSeek += new RemoteUIClientProtocol.MediaSeekHandler(MediaSeekSink);
					T.protocol.OnMediaPosition += new RemoteUIClientProtocol.MediaPositionHandler(MediaPositionSink);
					T.protocol.OnMediaAddToQueue += new RemoteUIClientProtocol.MediaAddToQueueHandler(MediaAddToQueueSink);
					// Connect
					T.protocol.Connect(e);

					// Update entry in connections array for T.URI, replacing T 
					for(int i=0; i<L.Count;++i)
					{
						if(((RemoteConnectionInfo)L[i]).URI == T.URI)
						{
							L[i] = T;
							break;
						}
					}
				}

				// Reached when the request names no URI and nothing is connected, e.g. "0" with an
				// empty list; the current state is left as it was.
				if(L.Count == 0) {throw(new UPnPCustomException(900, "No URI to connect"));}
				// Switching sessions puts the previous active one on hold and asks the new one for
				// a full repaint. If the first entry's session is unchanged, neither message is
				// sent.
				if(activeConnection != ((RemoteConnectionInfo)L[0]).protocol)
				{
					if(activeConnection != null)
						activeConnection.SendHold();
					activeConnection = ((RemoteConnectionInfo)L[0]).protocol;
					activeConnection.SendRepaint();
				}
				// The returned and evented strings share the form "id,\r\nuri,\r\nuri". After the
				// example above with id 7, the result is "8,\r\nb,\r\nc,\r\na".
				CurrentConnectionsArrayList = L;
				CurrentConnectionsUpdateId++;
				if(CurrentConnectionsUpdateId < 0) CurrentConnectionsUpdateId = 1;
				StringBuilder sb = new StringBuilder();
				sb.Append(CurrentConnectionsUpdateId);
				foreach(RemoteConnectionInfo I in CurrentConnectionsArrayList)
				{
					sb.AppendFormat(",\r\n{0}",I.URI);
				}
				CurrentConnectionsList = sb.ToString();
				Evented_CurrentConnectionsEvent = sb.ToString();
			}

			if(Changed)
			{
				// Raised after lockObject is released. It fires even when the request only
				// repeated the current list.
				if(OnStateChanged != null) OnStateChanged(this, null);
			}
		}

		/// <summary>
		/// Removes each listed URI from the connection list, using the same "id,uri..." format and
		/// id rule as Connect. With no connections at all, nothing is checked and the current
		/// string is returned unchanged. Survivors keep their order and the first of them becomes
		/// active. Each removed session has its handlers detached before it is disconnected and
		/// disposed. Example: [b,c,a] with "0,b" leaves [c,a], sends hold to b and a repaint
		/// request to c.
		/// </summary>
		public void Disconnect(string RequestedDisconnects, out string CurrentConnectionsList)
		{
			bool Changed = false;
			string[] A = RequestedDisconnects.Split(',');
			for(int i=0;i<A.Length;A[i]=A[i++].Trim()){}
			
			lock(lockObject)
			{
				if(CurrentConnectionsArrayList.Count > 0)
				{
					// Check Connection ID
					int ID;
					try {ID = int.Parse(A[0]);}
					catch {ID=-1;}
					if(ID != 0 && ID != CurrentConnectionsUpdateId) {throw(new UPnPCustomException(900, "CurrentConnectionsUpdateId does not match"));}
					ArrayList Delete = new ArrayList();
					ArrayList Keep = new ArrayList();
					foreach(RemoteConnectionInfo connection in CurrentConnectionsArrayList)
					{
						bool found = false;
						// URIs are compared exactly, after trimming. Index 0, the id slot, is
						// never compared.
						for(int i=1; i<A.Length ; ++i) if(connection.URI == A[i]) found=true;
						if(!found)
							Keep.Add(connection);
						else
							Delete.Add(connection);
					}

					// A request naming only unknown URIs throws and leaves the list and the id
					// unchanged.
					if(Delete.Count == 0) {throw(new UPnPCustomException(900, "No connections to disconnect"));}
					else Changed = true;
					if(Keep.Count > 0)
					{
						if(activeConnection != ((RemoteConnectionInfo)Keep[0]).protocol)
						{
							activeConnection.SendHold();
							activeConnection = ((RemoteConnectionInfo)Keep[0]).protocol;
							activeConnection.SendRepaint();
						}
					}
					else
					{
						// With nothing left to show, both the window and the framebuffer are
						// cleared to black, so a later Paint does not bring back the old picture.
						activeConnection = null;
						Graphics g = surface.CreateGraphics();
						g.Clear(Color.Black);
						g.Dispose();
						Graphics g2 = Graphics.FromImage(framebuffer);
						g2.Clear(Color.Black);
						g2.Dispose();
					}

					foreach(RemoteConnectionInfo connection in Delete)
					{
						if(connection.protocol != null)
						{
							// Handlers are removed before Disconnect and Dispose, so no sink here
							// runs for a session being torn down. That includes
							// ProtocolDisconnectedSink, which would call back into this method.
							lock(connection.protocol)
							{
								connection.protocol.OnFailedConnection -= new RemoteUIClientProtocol.FailedConnectionHandler(ProtocolFailedConnectionSink);
								connection.protocol.OnConnected -= new RemoteUIClientProtocol.ConnectedHandler(ProtocolConnectedSink);
								connection.protocol.OnDisconnected -= new RemoteUIClientProtocol.DisconnectedHandler(ProtocolDisconnectedSink);
								connection.protocol.OnSendReady -= new RemoteUIClientProtocol.SendReadyHandler(ProtocolSendReadySink);
								connection.protocol.OnRepaint -= new RemoteUIClientProtocol.RepaintHandler(ProtocolRepaintSink);
								connection.protocol.OnExit -= new RemoteUIClientProtocol.ExitHandler(ProtocolExitSink);
								connection.protocol.OnDrawFillBox -= new RemoteUIClientProtocol.DrawFillBoxHandler(ProtocolDrawFillBoxSink);
								connection.protocol.OnDrawImage -= new RemoteUIClientProtocol.DrawImageHandler(ProtocolDrawImageSink);
								connection.protocol.OnMoveImage -= new RemoteUIClientProtocol.MoveImageHandler(ProtocolMoveImageSink);
								connection.protocol.OnAllocateSurface -= new RemoteUIClientProtocol.AllocateSurfaceHandler(ProtocolAllocateSurfaceSink);
								connection.protocol.OnCustomCommand -= new RemoteUIClientProtocol.CustomCommandHandler(CustomCommandSink);
								connection.protocol.OnMediaPlay -= new RemoteUIClientProtocol.MediaPlayHandler(MediaPlaySink);
								connection.protocol.OnMediaPlayRate -= new RemoteUIClientProtocol.MediaPlayRateHandler(MediaPlayRateSink);
								connection.protocol.OnMediaVolume -= new RemoteUIClientProtocol.MediaVolumeHandler(MediaVolumeSink);
								connection.protocol.OnMediaSeek -= new RemoteUIClientProtocol.MediaSeekHandler(MediaSeekSink);
								connection.protocol.OnMediaPosition -= new RemoteUIClientProtocol.MediaPositionHandler(MediaPositionSink);
								connection.protocol.OnMediaAddToQueue -= new RemoteUIClientProtocol.MediaAddToQueueHandler(MediaAddToQueueSink);

								connection.protocol.Disconnect();
								connection.protocol.Dispose();
							}
						}
					}
					// Clears the old list object before it is replaced. Copies handed out by
					// GetConnectionsList are separate lists and are unaffected.
					CurrentConnectionsArrayList.Clear();
					CurrentConnectionsArrayList = Keep;
					CurrentConnectionsUpdateId++;
					if(CurrentConnectionsUpdateId < 0) CurrentConnectionsUpdateId = 1;
				}
				// Built even when nothing changed, so the caller always receives the current id
				// and list.
				StringBuilder sb2 = new StringBuilder();
				sb2.Append(CurrentConnectionsUpdateId);
				foreach(RemoteConnectionInfo I in CurrentConnectionsArrayList)
				{
					sb2.AppendFormat(",\r\n{0}",I.URI);
				}
				CurrentConnectionsList = sb2.ToString();
				Evented_CurrentConnectionsEvent = sb2.ToString();
			}
			
			if(Changed)
			{
				if(OnStateChanged != null) OnStateChanged(this, null);
			}
		}

		/// <summary>
		/// Draws Message as white 12-point sans-serif text on a black 24-pixel band across the top
		/// of the display. The text goes to both the window and the framebuffer, so a later Paint
		/// keeps it. MessageType is not consulted.
		/// </summary>
		public void DisplayMessage(Enum_A_ARG_TYPE_DisplayMessageType MessageType, string Message)
		{
			lock(framebuffer)
			{
				Font font = new Font(FontFamily.GenericSansSerif, 12);
				// Each Graphics is disposed inside the loop. lock(framebuffer) is the same lock
				// the drawing sinks take.
				foreach(Graphics g in new Graphics[]{surface.CreateGraphics(), Graphics.FromImage(framebuffer)})
				{
					g.FillRectangle(Brushes.Black, 0, 0, DisplayWidth, 24);
					g.DrawString(Message, font, Brushes.White, 4, 4);
					g.Dispose();
				}
				font.Dispose();
			}
		}

		/// <summary>
		/// Uses the same "id,\r\nuri" format as Connect. It is built under the lock so the id and
		/// the list agree.
		/// </summary>
		public void GetCurrentConnections(out string CurrentConnectionsList)
		{
			StringBuilder sb = new StringBuilder();
			lock(lockObject)
			{
				sb.AppendFormat("{0}", CurrentConnectionsUpdateId);
				foreach(RemoteConnectionInfo I in CurrentConnectionsArrayList)
				{
					sb.AppendFormat(",\r\n{0}",I.URI);
				}
			}
			CurrentConnectionsList = sb.ToString();
		}

		/// <summary>
		/// Builds a fixed XML profile on each call, filling in the display size captured in Init
		/// and the maximum command size given to every session.
		/// </summary>
		public void GetDeviceProfile(out string StaticDeviceInfo)
		{
			StaticDeviceInfo =
				"<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
				"<deviceprofile xmlns=\"urn:schemas-upnp-org:remoteui:devprofile-1-0\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:schemaLocation=\"urn:schemas-upnp-org:remoteui:devprofile-1-0 DeviceProfile.xsd\">" +
				"<maxHoldUI>10</maxHoldUI>" +
				"<protocol shortName=\"XRT2\">" +
				"<protocolInfo>version=2.1,displayWidth=" + DisplayWidth + ",displayHeight=" + DisplayHeight + ",imageEncoding=JPEG+PNG,maxCommandSize=" + XRT_MAX_COMMAND_SIZE +"</protocolInfo>" +
				"</protocol>" +
				"</deviceprofile>";
		}

		/// <summary>
		/// Serialises a copy of ChannelList, so no lock is held while the string is built.
		/// SecurityElement.Escape is applied to each value, so characters such as &lt; and &amp; in
		/// names or URIs are written as entities. Expiration is not written.
		/// </summary>
		public void GetUIListing(out string CompatibleUIList)
		{
			StringBuilder sb = new StringBuilder();

			sb.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
			sb.Append("<uilist xmlns=\"urn:schemas-upnp-org:remoteui:uilist-1-0\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:schemaLocation=\"urn:schemas-upnp-org:remoteui:uilist-1-0 A_ARG_TYPE_CompatibleUIs.xsd\">");
			foreach(RemoteChannelInfo I in GetChannelList())
			{
				sb.AppendFormat("<ui><uiID>{0}</uiID><name>{1}</name>", SecurityElement.Escape(I.Identifier), SecurityElement.Escape(I.Name));
				if(I.Description != null) sb.AppendFormat("<description>{0}</description>",SecurityElement.Escape(I.Description));
				sb.AppendFormat("<protocol shortName=\"{0}\"><uri>{1}</uri>", SecurityElement.Escape(I.Protocol), SecurityElement.Escape(I.URI));
				if(I.ProtocolInfo != null) sb.AppendFormat("<protocolInfo>{0}</protocolInfo>", SecurityElement.Escape(I.ProtocolInfo));
				sb.Append("</protocol></ui>");
			}
			sb.Append("</uilist>");
			CompatibleUIList = sb.ToString();
		}

		/// <summary>
		/// Sends every character of InputDate as a key-press code to the active session.
		/// InputDataType is not used, and each press is dropped while no session is active.
		/// </summary>
		public void ProcessInput(Enum_A_ARG_TYPE_InputDataType InputDataType, string InputDate)
		{
			foreach(char c in InputDate) SendKeyPress(c);
		}

		/// <summary>
		/// Removes every listed UI whose URI equals one of the comma-separated values exactly. The
		/// values are not trimmed, so "a, b" looks for " b". Unknown URIs are ignored, and only an
		/// actual removal bumps the update id and raises OnChannelsChanged.
		/// </summary>
		public void RemoveUIListing(string RemoveUIList)
		{
			string[] URINames = RemoveUIList.Split(',');
			ArrayList toDelete = new ArrayList();
			bool UIRemoved = false;
			lock(lockObject)
			{
				foreach(string URINameString in URINames)
				{
					foreach(RemoteChannelInfo URINameObj in ChannelList)
						if(URINameObj.URI.Equals(URINameString))
							toDelete.Add(URINameObj);

					// toDelete keeps growing across the outer loop, so entries already removed are
					// removed again; ArrayList.Remove of a missing item does nothing.
					foreach(RemoteChannelInfo infoMatched in toDelete)
					{
						ChannelList.Remove(infoMatched);
						UIRemoved = true;
					}
				}
			}
			if(UIRemoved)
			{
				lock(lockObject)
				{
					ChannelListUpdateId++;
					if(ChannelListUpdateId < 0) ChannelListUpdateId = 1;
					Evented_CompatibleUIsUpdateIDEvent = ChannelListUpdateId;
				}
				if(OnChannelsChanged != null) OnChannelsChanged(this, null);
			}
		}
	}
}
