/*
 * Gives typed access to the UPnP state variables of the service that _S builds. Each property
 * looks its variable up by name on every call, so these names must match the ones created in
 * BuildUPnPService. The two enums are mapped to and from their wire strings: unknown strings read
 * back as the first enum member, and unknown enum values are written as an empty string. The
 * Accumulator and ModerationDuration pairs reach into the moderated variable objects, and the
 * RemoveStateVariable and RemoveAction methods strip parts of the service description by name.
 */
using System;
using System.Net;
using Intel.UPNP;
using Intel.UPNP.Services;
using System.Windows.Forms;

namespace Intel.UPNP.RUI
{
	public partial class RemoteUIService : IUPnPService
	{
		public double VERSION
		{
			// Parses the service's Version text with double.Parse under the current culture;
			// BuildUPnPService creates the service with version 1.0.
			get { return double.Parse(_S.GetUPnPService().Version); } 
		} 

		public enum Enum_A_ARG_TYPE_InputDataType
		{
			ASCII,
			UNICODE,
			ISO10646,
			ISO8859,
		}

		public Enum_A_ARG_TYPE_InputDataType A_ARG_TYPE_InputDataType
		{
			get
			{
				// Any stored string other than the four listed reads back as ASCII.
				Enum_A_ARG_TYPE_InputDataType r = Enum_A_ARG_TYPE_InputDataType.ASCII;
				switch ((string)_S.GetStateVariable("A_ARG_TYPE_InputDataType"))
				{
					case "ASCII":
						r = Enum_A_ARG_TYPE_InputDataType.ASCII;
						break;
					case "UNICODE":
						r = Enum_A_ARG_TYPE_InputDataType.UNICODE;
						break;
					case "ISO10646":
						r = Enum_A_ARG_TYPE_InputDataType.ISO10646;
						break;
					case "ISO8859":
						r = Enum_A_ARG_TYPE_InputDataType.ISO8859;
						break;
				}
				return r;
			}
			set
			{
				// Each member maps to its own spelling. A value outside the enum writes "", which
				// is not in the allowed values that BuildUPnPService sets.
				string r = "";
				switch(value)
				{
					case Enum_A_ARG_TYPE_InputDataType.ASCII:
						r = "ASCII";
						break;
					case Enum_A_ARG_TYPE_InputDataType.UNICODE:
						r = "UNICODE";
						break;
					case Enum_A_ARG_TYPE_InputDataType.ISO10646:
						r = "ISO10646";
						break;
					case Enum_A_ARG_TYPE_InputDataType.ISO8859:
						r = "ISO8859";
						break;
				}
				_S.SetStateVariable("A_ARG_TYPE_InputDataType", r);
			}
		}

		/// <summary>
		/// The only message type. Its wire form is "text/plain", not the member name.
		/// </summary>
		public enum Enum_A_ARG_TYPE_DisplayMessageType
		{
			TEXTPLAIN,
		}

		public Enum_A_ARG_TYPE_DisplayMessageType A_ARG_TYPE_DisplayMessageType
		{
			get
			{
				// Any stored string other than "text/plain" still reads back as TEXTPLAIN, since
				// it is the only member.
				Enum_A_ARG_TYPE_DisplayMessageType r = Enum_A_ARG_TYPE_DisplayMessageType.TEXTPLAIN;
				switch ((string)_S.GetStateVariable("A_ARG_TYPE_DisplayMessageType"))
				{
					case "text/plain":
						r = Enum_A_ARG_TYPE_DisplayMessageType.TEXTPLAIN;
						break;
				}
				return r;
			}
			set
			{
				string r = "";
				switch(value)
				{
					case Enum_A_ARG_TYPE_DisplayMessageType.TEXTPLAIN:
						r = "text/plain";
						break;
				}
				_S.SetStateVariable("A_ARG_TYPE_DisplayMessageType", r);
			}
		}

		/// <summary>
		/// Same mapping as the property setter, for callers that need the string without touching
		/// the service.
		/// </summary>
		public static string Enum_A_ARG_TYPE_InputDataType_ToString(Enum_A_ARG_TYPE_InputDataType en)
		{
			string r = "";
			switch(en)
			{
				case Enum_A_ARG_TYPE_InputDataType.ASCII:
					r = "ASCII";
					break;
				case Enum_A_ARG_TYPE_InputDataType.UNICODE:
					r = "UNICODE";
					break;
				case Enum_A_ARG_TYPE_InputDataType.ISO10646:
					r = "ISO10646";
					break;
				case Enum_A_ARG_TYPE_InputDataType.ISO8859:
					r = "ISO8859";
					break;
			}
			return r;
		}

		/// <summary>
		/// A new array is returned on every read, so BuildUPnPService can hand it to
		/// AllowedStringValues and callers may change their copy freely.
		/// </summary>
		public static string[] Values_A_ARG_TYPE_InputDataType
		{
			get
			{
				string[] r = {"ASCII", "UNICODE", "ISO10646", "ISO8859"};
				return r;
			}
		}
		public static string Enum_A_ARG_TYPE_DisplayMessageType_ToString(Enum_A_ARG_TYPE_DisplayMessageType en)
		{
			string r = "";
			switch(en)
			{
				case Enum_A_ARG_TYPE_DisplayMessageType.TEXTPLAIN:
					r = "text/plain";
					break;
			}
			return r;
		}

		/// <summary>
		/// The single allowed string, matching the list BuildUPnPService sets on
		/// A_ARG_TYPE_DisplayMessageType.
		/// </summary>
		public static string[] Values_A_ARG_TYPE_DisplayMessageType
		{
			get
			{
				string[] r = {"text/plain"};
				return r;
			}
		}

		/// <summary>
		/// Argument type of both the AddUIListing input and the GetUIListing output; the actions do
		/// not write it.
		/// </summary>
		public string A_ARG_TYPE_CompatibleUIs
		{
			get { return (string)_S.GetStateVariable("A_ARG_TYPE_CompatibleUIs"); }
			set { _S.SetStateVariable("A_ARG_TYPE_CompatibleUIs", value); }
		}
		/// <summary>
		/// No action argument is associated with this variable in BuildUPnPService.
		/// </summary>
		public string A_ARG_TYPE_OperationType
		{
			get { return (string)_S.GetStateVariable("A_ARG_TYPE_OperationType"); }
			set { _S.SetStateVariable("A_ARG_TYPE_OperationType", value); }
		}
		/// <summary>
		/// Argument type for Connect, Disconnect and GetCurrentConnections. The actions publish
		/// through Evented_CurrentConnectionsEvent, not through this property.
		/// </summary>
		public string CurrentConnections
		{
			get { return (string)_S.GetStateVariable("CurrentConnections"); }
			set { _S.SetStateVariable("CurrentConnections", value); }
		}
		/// <summary>
		/// Backs the evented connection text written by Connect, Disconnect and Init. The variable
		/// name differs from the property name, so renaming either side must keep
		/// "CurrentConnectionsEvent".
		/// </summary>
		public string Evented_CurrentConnectionsEvent
		{
			get { return (string)_S.GetStateVariable("CurrentConnectionsEvent"); }
			set { _S.SetStateVariable("CurrentConnectionsEvent", value); }
		}
		/// <summary>
		/// The (int) cast unboxes whatever the service stores, so the variable must hold an int; it
		/// types the TimeToLive output of AddUIListing.
		/// </summary>
		public int A_ARG_TYPE_Int
		{
			get { return (int)_S.GetStateVariable("A_ARG_TYPE_Int"); }
			set { _S.SetStateVariable("A_ARG_TYPE_Int", value); }
		}
		public string DeviceProfile
		{
			get { return (string)_S.GetStateVariable("DeviceProfile"); }
			set { _S.SetStateVariable("DeviceProfile", value); }
		}
		public string A_ARG_TYPE_URI
		{
			get { return (string)_S.GetStateVariable("A_ARG_TYPE_URI"); }
			set { _S.SetStateVariable("A_ARG_TYPE_URI", value); }
		}
		/// <summary>
		/// Receives ChannelListUpdateId after each change to the UI list and once in Init.
		/// </summary>
		public int Evented_CompatibleUIsUpdateIDEvent
		{
			get { return (int)_S.GetStateVariable("CompatibleUIsUpdateIDEvent"); }
			set { _S.SetStateVariable("CompatibleUIsUpdateIDEvent", value); }
		}
		/// <summary>
		/// One variable types three string arguments: DisplayMessage Message, ProcessInput
		/// InputDate and RemoveUIListing RemoveUIList.
		/// </summary>
		public string A_ARG_TYPE_String
		{
			get { return (string)_S.GetStateVariable("A_ARG_TYPE_String"); }
			set { _S.SetStateVariable("A_ARG_TYPE_String", value); }
		}
		/// <summary>
		/// Each pair casts the variable object to UPnPModeratedStateVariable. The cast holds
		/// because BuildUPnPService creates every variable with that type. ModerationDuration reads
		/// and writes ModerationPeriod, and Accumulator reads and writes the accumulator object.
		/// </summary>
		public UPnPModeratedStateVariable.IAccumulator Accumulator_A_ARG_TYPE_CompatibleUIs
		{
			get { return ((UPnPModeratedStateVariable)(_S.GetUPnPService().GetStateVariableObject("A_ARG_TYPE_CompatibleUIs"))).Accumulator; }
			set { ((UPnPModeratedStateVariable)(_S.GetUPnPService().GetStateVariableObject("A_ARG_TYPE_CompatibleUIs"))).Accumulator = value; }
		}
		public double ModerationDuration_A_ARG_TYPE_CompatibleUIs
		{
			get { return ((UPnPModeratedStateVariable)(_S.GetUPnPService().GetStateVariableObject("A_ARG_TYPE_CompatibleUIs"))).ModerationPeriod; }
			set { ((UPnPModeratedStateVariable)(_S.GetUPnPService().GetStateVariableObject("A_ARG_TYPE_CompatibleUIs"))).ModerationPeriod = value; }
		}
		public UPnPModeratedStateVariable.IAccumulator Accumulator_A_ARG_TYPE_DisplayMessageType
		{
			get { return ((UPnPModeratedStateVariable)(_S.GetUPnPService().GetStateVariableObject("A_ARG_TYPE_DisplayMessageType"))).Accumulator; }
			set { ((UPnPModeratedStateVariable)(_S.GetUPnPService().GetStateVariableObject("A_ARG_TYPE_DisplayMessageType"))).Accumulator = value; }
		}
		public double ModerationDuration_A_ARG_TYPE_DisplayMessageType
		{
			get { return ((UPnPModeratedStateVariable)(_S.GetUPnPService().GetStateVariableObject("A_ARG_TYPE_DisplayMessageType"))).ModerationPeriod; }
			set { ((UPnPModeratedStateVariable)(_S.GetUPnPService().GetStateVariableObject("A_ARG_TYPE_DisplayMessageType"))).ModerationPeriod = value; }
		}
		public UPnPModeratedStateVariable.IAccumulator Accumulator_A_ARG_TYPE_OperationType
		{
			get { return ((UPnPModeratedStateVariable)(_S.GetUPnPService().GetStateVariableObject("A_ARG_TYPE_OperationType"))).Accumulator; }
			set { ((UPnPModeratedStateVariable)(_S.GetUPnPService().GetStateVariableObject("A_ARG_TYPE_OperationType"))).Accumulator = value; }
		}
		public double ModerationDuration_A_ARG_TYPE_OperationType
		{
			get { return ((UPnPModeratedStateVariable)(_S.GetUPnPService().GetStateVariableObject("A_ARG_TYPE_OperationType"))).ModerationPeriod; }
			set { ((UPnPModeratedStateVariable)(_S.GetUPnPService().GetStateVariableObject("A_ARG_TYPE_OperationType"))).ModerationPeriod = value; }
		}
		public UPnPModeratedStateVariable.IAccumulator Accumulator_CurrentConnections
		{
			get { return ((UPnPModeratedStateVariable)(_S.GetUPnPService().GetStateVariableObject("CurrentConnections"))).Accumulator; }
			set { ((UPnPModeratedStateVariable)(_S.GetUPnPService().GetStateVariableObject("CurrentConnections"))).Accumulator = value; }
		}
		public double ModerationDuration_CurrentConnections
		{
			get { return ((UPnPModeratedStateVariable)(_S.GetUPnPService().GetStateVariableObject("CurrentConnections"))).ModerationPeriod; }
			set { ((UPnPModeratedStateVariable)(_S.GetUPnPService().GetStateVariableObject("CurrentConnections"))).ModerationPeriod = value; }
		}
		public UPnPModeratedStateVariable.IAccumulator Accumulator_A_ARG_TYPE_InputDataType
		{
			get { return ((UPnPModeratedStateVariable)(_S.GetUPnPService().GetStateVariableObject("A_ARG_TYPE_InputDataType"))).Accumulator; }
			set { ((UPnPModeratedStateVariable)(_S.GetUPnPService().GetStateVariableObject("A_ARG_TYPE_InputDataType"))).Accumulator = value; }
		}
		public double ModerationDuration_A_ARG_TYPE_InputDataType
		{
			get { return ((UPnPModeratedStateVariable)(_S.GetUPnPService().GetStateVariableObject("A_ARG_TYPE_InputDataType"))).ModerationPeriod; }
			set { ((UPnPModeratedStateVariable)(_S.GetUPnPService().GetStateVariableObject("A_ARG_TYPE_InputDataType"))).ModerationPeriod = value; }
		}
		public UPnPModeratedStateVariable.IAccumulator Accumulator_CurrentConnectionsEvent
		{
			get { return ((UPnPModeratedStateVariable)(_S.GetUPnPService().GetStateVariableObject("CurrentConnectionsEvent"))).Accumulator; }
			set { ((UPnPModeratedStateVariable)(_S.GetUPnPService().GetStateVariableObject("CurrentConnectionsEvent"))).Accumulator = value; }
		}
		public double ModerationDuration_CurrentConnectionsEvent
		{
			get { return ((UPnPModeratedStateVariable)(_S.GetUPnPService().GetStateVariableObject("CurrentConnectionsEvent"))).ModerationPeriod; }
			set { ((UPnPModeratedStateVariable)(_S.GetUPnPService().GetStateVariableObject("CurrentConnectionsEvent"))).ModerationPeriod = value; }
		}
		public UPnPModeratedStateVariable.IAccumulator Accumulator_A_ARG_TYPE_Int
		{
			get { return ((UPnPModeratedStateVariable)(_S.GetUPnPService().GetStateVariableObject("A_ARG_TYPE_Int"))).Accumulator; }
			set { ((UPnPModeratedStateVariable)(_S.GetUPnPService().GetStateVariableObject("A_ARG_TYPE_Int"))).Accumulator = value; }
		}
		public double ModerationDuration_A_ARG_TYPE_Int
		{
			get { return ((UPnPModeratedStateVariable)(_S.GetUPnPService().GetStateVariableObject("A_ARG_TYPE_Int"))).ModerationPeriod; }
			set { ((UPnPModeratedStateVariable)(_S.GetUPnPService().GetStateVariableObject("A_ARG_TYPE_Int"))).ModerationPeriod = value; }
		}
		public UPnPModeratedStateVariable.IAccumulator Accumulator_DeviceProfile
		{
			get { return ((UPnPModeratedStateVariable)(_S.GetUPnPService().GetStateVariableObject("DeviceProfile"))).Accumulator; }
			set { ((UPnPModeratedStateVariable)(_S.GetUPnPService().GetStateVariableObject("DeviceProfile"))).Accumulator = value; }
		}
		public double ModerationDuration_DeviceProfile
		{
			get { return ((UPnPModeratedStateVariable)(_S.GetUPnPService().GetStateVariableObject("DeviceProfile"))).ModerationPeriod; }
			set { ((UPnPModeratedStateVariable)(_S.GetUPnPService().GetStateVariableObject("DeviceProfile"))).ModerationPeriod = value; }
		}
		public UPnPModeratedStateVariable.IAccumulator Accumulator_A_ARG_TYPE_URI
		{
			get { return ((UPnPModeratedStateVariable)(_S.GetUPnPService().GetStateVariableObject("A_ARG_TYPE_URI"))).Accumulator; }
			set { ((UPnPModeratedStateVariable)(_S.GetUPnPService().GetStateVariableObject("A_ARG_TYPE_URI"))).Accumulator = value; }
		}
		public double ModerationDuration_A_ARG_TYPE_URI
		{
			get { return ((UPnPModeratedStateVariable)(_S.GetUPnPService().GetStateVariableObject("A_ARG_TYPE_URI"))).ModerationPeriod; }
			set { ((UPnPModeratedStateVariable)(_S.GetUPnPService().GetStateVariableObject("A_ARG_TYPE_URI"))).ModerationPeriod = value; }
		}
		public UPnPModeratedStateVariable.IAccumulator Accumulator_CompatibleUIsUpdateIDEvent
		{
			get { return ((UPnPModeratedStateVariable)(_S.GetUPnPService().GetStateVariableObject("CompatibleUIsUpdateIDEvent"))).Accumulator; }
			set { ((UPnPModeratedStateVariable)(_S.GetUPnPService().GetStateVariableObject("CompatibleUIsUpdateIDEvent"))).Accumulator = value; }
		}
		public double ModerationDuration_CompatibleUIsUpdateIDEvent
		{
			get { return ((UPnPModeratedStateVariable)(_S.GetUPnPService().GetStateVariableObject("CompatibleUIsUpdateIDEvent"))).ModerationPeriod; }
			set { ((UPnPModeratedStateVariable)(_S.GetUPnPService().GetStateVariableObject("CompatibleUIsUpdateIDEvent"))).ModerationPeriod = value; }
		}
		public UPnPModeratedStateVariable.IAccumulator Accumulator_A_ARG_TYPE_String
		{
			get { return ((UPnPModeratedStateVariable)(_S.GetUPnPService().GetStateVariableObject("A_ARG_TYPE_String"))).Accumulator; }
			set { ((UPnPModeratedStateVariable)(_S.GetUPnPService().GetStateVariableObject("A_ARG_TYPE_String"))).Accumulator = value; }
		}
		public double ModerationDuration_A_ARG_TYPE_String
		{
			get { return ((UPnPModeratedStateVariable)(_S.GetUPnPService().GetStateVariableObject("A_ARG_TYPE_String"))).ModerationPeriod; }
			set { ((UPnPModeratedStateVariable)(_S.GetUPnPService().GetStateVariableObject("A_ARG_TYPE_String"))).ModerationPeriod = value; }
		}

		/// <summary>
		/// Each removal fetches the variable object by name and passes it to RemoveStateVariable.
		/// The properties above keep using the same names afterwards.
		/// </summary>
		public void RemoveStateVariable_A_ARG_TYPE_CompatibleUIs()
		{
			_S.GetUPnPService().RemoveStateVariable(_S.GetUPnPService().GetStateVariableObject("A_ARG_TYPE_CompatibleUIs"));
		}
		public void RemoveStateVariable_A_ARG_TYPE_DisplayMessageType()
		{
			_S.GetUPnPService().RemoveStateVariable(_S.GetUPnPService().GetStateVariableObject("A_ARG_TYPE_DisplayMessageType"));
		}
		public void RemoveStateVariable_A_ARG_TYPE_OperationType()
		{
			_S.GetUPnPService().RemoveStateVariable(_S.GetUPnPService().GetStateVariableObject("A_ARG_TYPE_OperationType"));
		}
		public void RemoveStateVariable_CurrentConnections()
		{
			_S.GetUPnPService().RemoveStateVariable(_S.GetUPnPService().GetStateVariableObject("CurrentConnections"));
		}
		public void RemoveStateVariable_A_ARG_TYPE_InputDataType()
		{
			_S.GetUPnPService().RemoveStateVariable(_S.GetUPnPService().GetStateVariableObject("A_ARG_TYPE_InputDataType"));
		}
		public void RemoveStateVariable_CurrentConnectionsEvent()
		{
			_S.GetUPnPService().RemoveStateVariable(_S.GetUPnPService().GetStateVariableObject("CurrentConnectionsEvent"));
		}
		public void RemoveStateVariable_A_ARG_TYPE_Int()
		{
			_S.GetUPnPService().RemoveStateVariable(_S.GetUPnPService().GetStateVariableObject("A_ARG_TYPE_Int"));
		}
		public void RemoveStateVariable_DeviceProfile()
		{
			_S.GetUPnPService().RemoveStateVariable(_S.GetUPnPService().GetStateVariableObject("DeviceProfile"));
		}
		public void RemoveStateVariable_A_ARG_TYPE_URI()
		{
			_S.GetUPnPService().RemoveStateVariable(_S.GetUPnPService().GetStateVariableObject("A_ARG_TYPE_URI"));
		}
		public void RemoveStateVariable_CompatibleUIsUpdateIDEvent()
		{
			_S.GetUPnPService().RemoveStateVariable(_S.GetUPnPService().GetStateVariableObject("CompatibleUIsUpdateIDEvent"));
		}
		public void RemoveStateVariable_A_ARG_TYPE_String()
		{
			_S.GetUPnPService().RemoveStateVariable(_S.GetUPnPService().GetStateVariableObject("A_ARG_TYPE_String"));
		}

		/// <summary>
		/// RemoveMethod takes the action name as registered by AddMethod in BuildUPnPService.
		/// </summary>
		public void RemoveAction_AddUIListing()
		{
			_S.GetUPnPService().RemoveMethod("AddUIListing");
		}
		public void RemoveAction_Connect()
		{
			_S.GetUPnPService().RemoveMethod("Connect");
		}
		public void RemoveAction_Disconnect()
		{
			_S.GetUPnPService().RemoveMethod("Disconnect");
		}
		public void RemoveAction_DisplayMessage()
		{
			_S.GetUPnPService().RemoveMethod("DisplayMessage");
		}
		public void RemoveAction_GetCurrentConnections()
		{
			_S.GetUPnPService().RemoveMethod("GetCurrentConnections");
		}
		public void RemoveAction_GetDeviceProfile()
		{
			_S.GetUPnPService().RemoveMethod("GetDeviceProfile");
		}
		public void RemoveAction_GetUIListing()
		{
			_S.GetUPnPService().RemoveMethod("GetUIListing");
		}
		public void RemoveAction_ProcessInput()
		{
			_S.GetUPnPService().RemoveMethod("ProcessInput");
		}
		public void RemoveAction_RemoveUIListing()
		{
			_S.GetUPnPService().RemoveMethod("RemoveUIListing");
		}

		/// <summary>
		/// Both calls pass straight through to the UPnPService and return whatever endpoint it
		/// reports.
		/// </summary>
		public System.Net.IPEndPoint GetCaller()
		{
			return _S.GetUPnPService().GetCaller();
		}
		public System.Net.IPEndPoint GetReceiver()
		{
			return _S.GetUPnPService().GetReceiver();
		}
	}
}
