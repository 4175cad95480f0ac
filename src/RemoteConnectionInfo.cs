namespace Intel.UPNP.RUI
{
	// A remote UI session: the URI as the control point gave it, and its protocol client
	public struct RemoteConnectionInfo
	{
		public string URI;
		public RemoteUIClientProtocol protocol;
	}
}
