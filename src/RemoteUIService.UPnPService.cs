/*
 * Builds the UPnP service description and wires its actions to this class. The constructor creates
 * a _RemoteUI, which declares the state variables with their action-argument associations and the
 * nine action names. The constructor then attaches a handler to each variable's OnModified and
 * points each Sink_ delegate at the matching action method. _RemoteUI's own methods carry the
 * action names: each converts wire strings to enums where needed, then calls the External_
 * override if one is set, otherwise the Sink_. State changes are passed outward as
 * OnStateVariableModified_ events that carry only the sender.
 */
using System;
using Intel.UPNP;
using Intel.UPNP.Services;
using System.Windows.Forms;

namespace Intel.UPNP.RUI
{
	public partial class RemoteUIService : IUPnPService
	{
		/// <summary>
		/// The service type string. BuildUPnPService passes the same literal rather than reading
		/// this field.
		/// </summary>
		public static string URN = "urn:schemas-upnp-org:service:RemoteUIClient:1";

		private _RemoteUI _S;

		public RemoteUIService()
		{
			// Must come first: the OnModified hooks and the Sink_ assignments below all go through
			// _S and the service it builds.
			_S = new _RemoteUI(this);
			UPnPService service = _S.GetUPnPService();
			// Each handler ignores the new value and raises a per-variable event carrying only
			// this instance; subscribers read the value back through the properties.
			service.GetStateVariableObject("A_ARG_TYPE_CompatibleUIs").OnModified += new UPnPStateVariable.ModifiedHandler(OnModifiedSink_A_ARG_TYPE_CompatibleUIs);
			service.GetStateVariableObject("A_ARG_TYPE_DisplayMessageType").OnModified += new UPnPStateVariable.ModifiedHandler(OnModifiedSink_A_ARG_TYPE_DisplayMessageType);
			service.GetStateVariableObject("A_ARG_TYPE_OperationType").OnModified += new UPnPStateVariable.ModifiedHandler(OnModifiedSink_A_ARG_TYPE_OperationType);
			service.GetStateVariableObject("CurrentConnections").OnModified += new UPnPStateVariable.ModifiedHandler(OnModifiedSink_CurrentConnections);
			service.GetStateVariableObject("A_ARG_TYPE_InputDataType").OnModified += new UPnPStateVariable.ModifiedHandler(OnModifiedSink_A_ARG_TYPE_InputDataType);
			service.GetStateVariableObject("CurrentConnectionsEvent").OnModified += new UPnPStateVariable.ModifiedHandler(OnModifiedSink_CurrentConnectionsEvent);
			service.GetStateVariableObject("A_ARG_TYPE_Int").OnModified += new UPnPStateVariable.ModifiedHandler(OnModifiedSink_A_ARG_TYPE_Int);
			service.GetStateVariableObject("DeviceProfile").OnModified += new UPnPStateVariable.ModifiedHandler(OnModifiedSink_DeviceProfile);
			service.GetStateVariableObject("A_ARG_TYPE_URI").OnModified += new UPnPStateVariable.ModifiedHandler(OnModifiedSink_A_ARG_TYPE_URI);
			service.GetStateVariableObject("CompatibleUIsUpdateIDEvent").OnModified += new UPnPStateVariable.ModifiedHandler(OnModifiedSink_CompatibleUIsUpdateIDEvent);
			service.GetStateVariableObject("A_ARG_TYPE_String").OnModified += new UPnPStateVariable.ModifiedHandler(OnModifiedSink_A_ARG_TYPE_String);

			// _RemoteUI calls these whenever no External_ override is set, so all nine are
			// assigned before the constructor returns.
			_S.Sink_AddUIListing = new Delegate_AddUIListing(AddUIListing);
			_S.Sink_Connect = new Delegate_Connect(Connect);
			_S.Sink_Disconnect = new Delegate_Disconnect(Disconnect);
			_S.Sink_DisplayMessage = new Delegate_DisplayMessage(DisplayMessage);
			_S.Sink_GetCurrentConnections = new Delegate_GetCurrentConnections(GetCurrentConnections);
			_S.Sink_GetDeviceProfile = new Delegate_GetDeviceProfile(GetDeviceProfile);
			_S.Sink_GetUIListing = new Delegate_GetUIListing(GetUIListing);
			_S.Sink_ProcessInput = new Delegate_ProcessInput(ProcessInput);
			_S.Sink_RemoveUIListing = new Delegate_RemoveUIListing(RemoveUIListing);
		}

		/// <summary>
		/// Chains to the parameterless constructor first, so the service exists, then sets
		/// ServiceID on it.
		/// </summary>
		public RemoteUIService(string ID) : this()
		{
			_S.GetUPnPService().ServiceID = ID;
		}

		public UPnPService GetUPnPService()
		{
			return _S.GetUPnPService();
		}

		private void OnModifiedSink_A_ARG_TYPE_CompatibleUIs(UPnPStateVariable sender, object NewValue)
		{
			if(OnStateVariableModified_A_ARG_TYPE_CompatibleUIs != null) OnStateVariableModified_A_ARG_TYPE_CompatibleUIs(this);
		}
		private void OnModifiedSink_A_ARG_TYPE_DisplayMessageType(UPnPStateVariable sender, object NewValue)
		{
			if(OnStateVariableModified_A_ARG_TYPE_DisplayMessageType != null) OnStateVariableModified_A_ARG_TYPE_DisplayMessageType(this);
		}
		private void OnModifiedSink_A_ARG_TYPE_OperationType(UPnPStateVariable sender, object NewValue)
		{
			if(OnStateVariableModified_A_ARG_TYPE_OperationType != null) OnStateVariableModified_A_ARG_TYPE_OperationType(this);
		}
		private void OnModifiedSink_CurrentConnections(UPnPStateVariable sender, object NewValue)
		{
			if(OnStateVariableModified_CurrentConnections != null) OnStateVariableModified_CurrentConnections(this);
		}
		private void OnModifiedSink_A_ARG_TYPE_InputDataType(UPnPStateVariable sender, object NewValue)
		{
			if(OnStateVariableModified_A_ARG_TYPE_InputDataType != null) OnStateVariableModified_A_ARG_TYPE_InputDataType(this);
		}
		private void OnModifiedSink_CurrentConnectionsEvent(UPnPStateVariable sender, object NewValue)
		{
			if(OnStateVariableModified_CurrentConnectionsEvent != null) OnStateVariableModified_CurrentConnectionsEvent(this);
		}
		private void OnModifiedSink_A_ARG_TYPE_Int(UPnPStateVariable sender, object NewValue)
		{
			if(OnStateVariableModified_A_ARG_TYPE_Int != null) OnStateVariableModified_A_ARG_TYPE_Int(this);
		}
		private void OnModifiedSink_DeviceProfile(UPnPStateVariable sender, object NewValue)
		{
			if(OnStateVariableModified_DeviceProfile != null) OnStateVariableModified_DeviceProfile(this);
		}
		private void OnModifiedSink_A_ARG_TYPE_URI(UPnPStateVariable sender, object NewValue)
		{
			if(OnStateVariableModified_A_ARG_TYPE_URI != null) OnStateVariableModified_A_ARG_TYPE_URI(this);
		}
		private void OnModifiedSink_CompatibleUIsUpdateIDEvent(UPnPStateVariable sender, object NewValue)
		{
			if(OnStateVariableModified_CompatibleUIsUpdateIDEvent != null) OnStateVariableModified_CompatibleUIsUpdateIDEvent(this);
		}
		private void OnModifiedSink_A_ARG_TYPE_String(UPnPStateVariable sender, object NewValue)
		{
			if(OnStateVariableModified_A_ARG_TYPE_String != null) OnStateVariableModified_A_ARG_TYPE_String(this);
		}
	}

	public partial class RemoteUIService : IUPnPService
	{
		public delegate void OnStateVariableModifiedHandler(RemoteUIService sender);
		/// <summary>
		/// Owns the UPnPService and supplies the methods named by the actions. Outer gives each
		/// action access to the External_ fields at call time, so overrides can be set or cleared
		/// after construction.
		/// </summary>
		private class _RemoteUI
		{
			UPnPService S;
			public Delegate_AddUIListing Sink_AddUIListing;
			public Delegate_Connect Sink_Connect;
			public Delegate_Disconnect Sink_Disconnect;
			public Delegate_DisplayMessage Sink_DisplayMessage;
			public Delegate_GetCurrentConnections Sink_GetCurrentConnections;
			public Delegate_GetDeviceProfile Sink_GetDeviceProfile;
			public Delegate_GetUIListing Sink_GetUIListing;
			public Delegate_ProcessInput Sink_ProcessInput;
			public Delegate_RemoveUIListing Sink_RemoveUIListing;

			RemoteUIService Outer = null;
			internal _RemoteUI(RemoteUIService OuterClass)
			{
				Outer = OuterClass;
				S = BuildUPnPService();
			}

			public UPnPService GetUPnPService()
			{
				return S;
			}
			public void SetStateVariable(string VarName, object VarValue)
			{
				S.SetStateVariable(VarName, VarValue);
			}
			public object GetStateVariable(string VarName)
			{
				return S.GetStateVariable(VarName);
			}

			protected UPnPService BuildUPnPService()
			{
				// A_ARG_TYPE_ variables only describe argument types. AddAssociation ties a
				// variable to a named argument of a named action, and one variable may serve
				// several actions.
				UPnPStateVariable A_ARG_TYPE_CompatibleUIs = new UPnPModeratedStateVariable("A_ARG_TYPE_CompatibleUIs", typeof(string), false);
				A_ARG_TYPE_CompatibleUIs.AddAssociation("AddUIListing", "InputUIList");
				A_ARG_TYPE_CompatibleUIs.AddAssociation("GetUIListing", "CompatibleUIList");
				UPnPStateVariable A_ARG_TYPE_DisplayMessageType = new UPnPModeratedStateVariable("A_ARG_TYPE_DisplayMessageType", typeof(string), false);
				// Limits DisplayMessage's MessageType to the one string the enum mapping knows.
				A_ARG_TYPE_DisplayMessageType.AllowedStringValues = new String[]{"text/plain"};
				A_ARG_TYPE_DisplayMessageType.AddAssociation("DisplayMessage", "MessageType");
				UPnPStateVariable A_ARG_TYPE_OperationType = new UPnPModeratedStateVariable("A_ARG_TYPE_OperationType", typeof(string), false);
				UPnPStateVariable CurrentConnections = new UPnPModeratedStateVariable("CurrentConnections", typeof(string), false);
				CurrentConnections.AddAssociation("Connect", "RequestedConnections");
				CurrentConnections.AddAssociation("Connect", "CurrentConnectionsList");
				CurrentConnections.AddAssociation("Disconnect", "RequestedDisconnects");
				CurrentConnections.AddAssociation("Disconnect", "CurrentConnectionsList");
				CurrentConnections.AddAssociation("GetCurrentConnections", "CurrentConnectionList");
				UPnPStateVariable A_ARG_TYPE_InputDataType = new UPnPModeratedStateVariable("A_ARG_TYPE_InputDataType", typeof(string), false);
				// Uses the shared static list, so the allowed strings stay identical to those the
				// enum mapping produces.
				A_ARG_TYPE_InputDataType.AllowedStringValues = Values_A_ARG_TYPE_InputDataType;
				A_ARG_TYPE_InputDataType.AddAssociation("ProcessInput", "InputDataType");
				// CurrentConnectionsEvent and CompatibleUIsUpdateIDEvent are the only variables
				// built with true as the third argument, and neither has an argument association.
				// The actions write them through the Evented_ properties.
				UPnPStateVariable CurrentConnectionsEvent = new UPnPModeratedStateVariable("CurrentConnectionsEvent", typeof(string), true);
				UPnPStateVariable A_ARG_TYPE_Int = new UPnPModeratedStateVariable("A_ARG_TYPE_Int", typeof(int), false);
				A_ARG_TYPE_Int.AddAssociation("AddUIListing", "TimeToLive");
				UPnPStateVariable DeviceProfile = new UPnPModeratedStateVariable("DeviceProfile", typeof(string), false);
				DeviceProfile.AddAssociation("GetDeviceProfile", "StaticDeviceInfo");
				UPnPStateVariable A_ARG_TYPE_URI = new UPnPModeratedStateVariable("A_ARG_TYPE_URI", typeof(string), false);
				UPnPStateVariable CompatibleUIsUpdateIDEvent = new UPnPModeratedStateVariable("CompatibleUIsUpdateIDEvent", typeof(int), true);
				UPnPStateVariable A_ARG_TYPE_String = new UPnPModeratedStateVariable("A_ARG_TYPE_String", typeof(string), false);
				A_ARG_TYPE_String.AddAssociation("DisplayMessage", "Message");
				A_ARG_TYPE_String.AddAssociation("ProcessInput", "InputDate");
				A_ARG_TYPE_String.AddAssociation("RemoveUIListing", "RemoveUIList");

				// This _RemoteUI instance is passed in, and the names given to AddMethod below
				// match its public methods. The version 1.0 given here is what the VERSION
				// property parses.
				UPnPService S = new UPnPService(1.0, "RemoteUIClient1", "urn:schemas-upnp-org:service:RemoteUIClient:1", true, this);

				S.AddStateVariable(A_ARG_TYPE_CompatibleUIs);
				S.AddStateVariable(A_ARG_TYPE_DisplayMessageType);
				S.AddStateVariable(A_ARG_TYPE_OperationType);
				S.AddStateVariable(CurrentConnections);
				S.AddStateVariable(A_ARG_TYPE_InputDataType);
				S.AddStateVariable(CurrentConnectionsEvent);
				S.AddStateVariable(A_ARG_TYPE_Int);
				S.AddStateVariable(DeviceProfile);
				S.AddStateVariable(A_ARG_TYPE_URI);
				S.AddStateVariable(CompatibleUIsUpdateIDEvent);
				S.AddStateVariable(A_ARG_TYPE_String);

				S.AddMethod("AddUIListing");
				S.AddMethod("Connect");
				S.AddMethod("Disconnect");
				S.AddMethod("DisplayMessage");
				S.AddMethod("GetCurrentConnections");
				S.AddMethod("GetDeviceProfile");
				S.AddMethod("GetUIListing");
				S.AddMethod("ProcessInput");
				S.AddMethod("RemoveUIListing");

				return S;
			}
			public void AddUIListing(string InputUIList, out int TimeToLive)
			{
				// The override is checked on every call, so setting External_AddUIListing later
				// takes effect at once.
				if(Outer.External_AddUIListing != null)
				{
					Outer.External_AddUIListing(InputUIList, out TimeToLive);
				}
				else
				{
					Sink_AddUIListing(InputUIList, out TimeToLive);
				}
			}
			public void Connect(string RequestedConnections, out string CurrentConnectionsList)
			{
				if(Outer.External_Connect != null)
				{
					Outer.External_Connect(RequestedConnections, out CurrentConnectionsList);
				}
				else
				{
					Sink_Connect(RequestedConnections, out CurrentConnectionsList);
				}
			}
			public void Disconnect(string RequestedDisconnects, out string CurrentConnectionsList)
			{
				if(Outer.External_Disconnect != null)
				{
					Outer.External_Disconnect(RequestedDisconnects, out CurrentConnectionsList);
				}
				else
				{
					Sink_Disconnect(RequestedDisconnects, out CurrentConnectionsList);
				}
			}
			/// <summary>
			/// Every MessageType string, known or not, becomes TEXTPLAIN, so an unknown type is
			/// handled as plain text rather than rejected here.
			/// </summary>
			public void DisplayMessage(string MessageType, string Message)
			{
				Enum_A_ARG_TYPE_DisplayMessageType MessageTypeConvert;
				switch(MessageType)
				{
					case "text/plain":
						MessageTypeConvert = Enum_A_ARG_TYPE_DisplayMessageType.TEXTPLAIN;
						break;
					default:
						MessageTypeConvert = Enum_A_ARG_TYPE_DisplayMessageType.TEXTPLAIN;
						break;
				}
				if(Outer.External_DisplayMessage != null)
				{
					Outer.External_DisplayMessage(MessageTypeConvert, Message);
				}
				else
				{
					Sink_DisplayMessage(MessageTypeConvert, Message);
				}
			}
			public void GetCurrentConnections(out string CurrentConnectionList)
			{
				if(Outer.External_GetCurrentConnections != null)
				{
					Outer.External_GetCurrentConnections(out CurrentConnectionList);
				}
				else
				{
					Sink_GetCurrentConnections(out CurrentConnectionList);
				}
			}
			public void GetDeviceProfile(out string StaticDeviceInfo)
			{
				if(Outer.External_GetDeviceProfile != null)
				{
					Outer.External_GetDeviceProfile(out StaticDeviceInfo);
				}
				else
				{
					Sink_GetDeviceProfile(out StaticDeviceInfo);
				}
			}
			public void GetUIListing(out string CompatibleUIList)
			{
				if(Outer.External_GetUIListing != null)
				{
					Outer.External_GetUIListing(out CompatibleUIList);
				}
				else
				{
					Sink_GetUIListing(out CompatibleUIList);
				}
			}
			/// <summary>
			/// Unrecognised data type strings fall back to ASCII before dispatch.
			/// </summary>
			public void ProcessInput(string InputDataType, string InputDate)
			{
				Enum_A_ARG_TYPE_InputDataType InputDataTypeConvert;
				switch(InputDataType)
				{
					case "ASCII":
						InputDataTypeConvert = Enum_A_ARG_TYPE_InputDataType.ASCII;
						break;
					case "ISO10646":
						InputDataTypeConvert = Enum_A_ARG_TYPE_InputDataType.ISO10646;
						break;
					case "ISO8859":
						InputDataTypeConvert = Enum_A_ARG_TYPE_InputDataType.ISO8859;
						break;
					case "UNICODE":
						InputDataTypeConvert = Enum_A_ARG_TYPE_InputDataType.UNICODE;
						break;
					default:
						InputDataTypeConvert = Enum_A_ARG_TYPE_InputDataType.ASCII;
						break;
				}
				if(Outer.External_ProcessInput != null)
				{
					Outer.External_ProcessInput(InputDataTypeConvert, InputDate);
				}
				else
				{
					Sink_ProcessInput(InputDataTypeConvert, InputDate);
				}
			}
			public void RemoveUIListing(string RemoveUIList)
			{
				if(Outer.External_RemoveUIListing != null)
				{
					Outer.External_RemoveUIListing(RemoveUIList);
				}
				else
				{
					Sink_RemoveUIListing(RemoveUIList);
				}
			}
		}	
	}
}
