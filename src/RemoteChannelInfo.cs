using System;

namespace Intel.UPNP.RUI
{
	// A remote UI that a control point listed with AddUIListing
	public class RemoteChannelInfo
	{
		public string Name;
		public string Identifier;
		public string Description;
		public string Protocol;
		public string URI;
		public string ProtocolInfo;
		public DateTime Expiration;
	}
}
