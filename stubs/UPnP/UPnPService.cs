// Stand-in for the UPnP device stack that RemoteUIService is written against: not that stack.
// A service holds its state variables and the actions of its method implementer; the device
// that serves it (UPnPDevice.cs) hands it each SOAP request. State variables are not evented.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Security;
using System.Text;
using System.Xml;

namespace Intel.UPNP.Services
{
	public interface IUPnPService
	{
		UPnPService GetUPnPService();
	}
}

namespace Intel.UPNP
{
	public class UPnPCustomException : Exception
	{
		public int ErrorCode;

		public UPnPCustomException(int code, string description) : base(description)
		{
			ErrorCode = code;
		}
	}

	public class UPnPStateVariable
	{
		public delegate void ModifiedHandler(UPnPStateVariable sender, object NewValue);
		public event ModifiedHandler OnModified;
		public string[] AllowedStringValues = null;
		internal string Name;
		internal Type VarType;
		internal bool SendEvent;
		internal object Value = null;
		internal ArrayList Associations = new ArrayList();

		public UPnPStateVariable(string name, Type type, bool sendEvent)
		{
			Name = name;
			VarType = type;
			SendEvent = sendEvent;
		}

		public void AddAssociation(string action, string argument)
		{
			Associations.Add(action + "/" + argument);
		}

		internal void SetValue(object value)
		{
			Value = value;
			if(OnModified != null) OnModified(this, value);
		}
	}

	public class UPnPModeratedStateVariable : UPnPStateVariable
	{
		public interface IAccumulator
		{
		}

		public IAccumulator Accumulator = null;
		/// <summary>
		/// Nothing is evented in this stub, so ModerationPeriod and Accumulator have no effect. In
		/// the real stack they limit how often a change of this variable is sent to subscribers.
		/// </summary>
		public double ModerationPeriod = 0;

		public UPnPModeratedStateVariable(string name, Type type, bool sendEvent) : base(name, type, sendEvent)
		{
		}
	}

	public class UPnPService
	{
		public string Version;
		public string ServiceID;
		public string ServiceURN;
		private object Implementer;
		private ArrayList Variables = new ArrayList();
		private ArrayList Methods = new ArrayList();
		private IPEndPoint Caller = null;
		private IPEndPoint Receiver = null;

		public UPnPService(double version, string serviceID, string serviceType, bool standard, object methodImplementer)
		{
			Version = version.ToString();
			ServiceID = serviceID;
			ServiceURN = serviceType;
			Implementer = methodImplementer;
		}

		public void AddStateVariable(UPnPStateVariable variable)
		{
			Variables.Add(variable);
		}

		public void RemoveStateVariable(UPnPStateVariable variable)
		{
			Variables.Remove(variable);
		}

		public UPnPStateVariable GetStateVariableObject(string name)
		{
			foreach(UPnPStateVariable V in Variables) if(V.Name == name) return V;
			return null;
		}

		public void SetStateVariable(string name, object value)
		{
			GetStateVariableObject(name).SetValue(value);
		}

		public object GetStateVariable(string name)
		{
			return GetStateVariableObject(name).Value;
		}

		public void AddMethod(string name)
		{
			Methods.Add(Implementer.GetType().GetMethod(name));
		}

		public void RemoveMethod(string name)
		{
			Methods.Remove(GetMethod(name));
		}

		private MethodInfo GetMethod(string name)
		{
			foreach(MethodInfo M in Methods) if(M.Name == name) return M;
			return null;
		}

		public IPEndPoint GetCaller()
		{
			return Caller;
		}

		public IPEndPoint GetReceiver()
		{
			return Receiver;
		}

		// The service description: each action's arguments and the state variables
		internal string Describe()
		{
			StringBuilder sb = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?><scpd xmlns=\"urn:schemas-upnp-org:service-1-0\"><specVersion><major>1</major><minor>0</minor></specVersion><actionList>");
			foreach(MethodInfo M in Methods)
			{
				sb.Append("<action><name>" + M.Name + "</name><argumentList>");
				foreach(ParameterInfo P in M.GetParameters())
				{
					sb.Append("<argument><name>" + P.Name + "</name><direction>" + (P.IsOut ? "out" : "in") + "</direction><relatedStateVariable>");
					foreach(UPnPStateVariable V in Variables) if(V.Associations.Contains(M.Name + "/" + P.Name)) sb.Append(V.Name);
					sb.Append("</relatedStateVariable></argument>");
				}
				sb.Append("</argumentList></action>");
			}
			sb.Append("</actionList><serviceStateTable>");
			foreach(UPnPStateVariable V in Variables)
			{
				sb.Append("<stateVariable sendEvents=\"" + (V.SendEvent ? "yes" : "no") + "\"><name>" + V.Name + "</name><dataType>" + (V.VarType == typeof(int) ? "i4" : "string") + "</dataType>");
				if(V.AllowedStringValues != null)
				{
					sb.Append("<allowedValueList>");
					foreach(string A in V.AllowedStringValues) UPnPDevice.Element(sb, "allowedValue", A);
					sb.Append("</allowedValueList>");
				}
				sb.Append("</stateVariable>");
			}
			return sb.Append("</serviceStateTable></scpd>").ToString();
		}

		// Calls the action that a SOAP request names, with its in-arguments by name; answers its out-arguments or a UPnP fault
		internal string Invoke(Stream request, IPEndPoint caller, IPEndPoint receiver, out int status)
		{
			Caller = caller;
			Receiver = receiver;
			StringBuilder sb = new StringBuilder();
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				doc.Load(request);
				XmlNode call = doc.GetElementsByTagName("Body", "http://schemas.xmlsoap.org/soap/envelope/")[0].FirstChild;
				while(call.NodeType != XmlNodeType.Element) call = call.NextSibling;
				MethodInfo M = GetMethod(call.LocalName);
				if(M == null) throw(new UPnPCustomException(401, "Invalid Action"));
				ParameterInfo[] P = M.GetParameters();
				object[] args = new object[P.Length];
				for(int i=0;i<P.Length;++i)
				{
					if(P[i].IsOut) continue;
					XmlElement arg = call[P[i].Name];
					if(arg == null) throw(new UPnPCustomException(402, "Invalid Args"));
					args[i] = Convert.ChangeType(arg.InnerText, P[i].ParameterType, CultureInfo.InvariantCulture);
				}
				try {M.Invoke(Implementer, args);}
				catch(TargetInvocationException e) {throw(e.InnerException);}
				sb.AppendFormat("<u:{0}Response xmlns:u=\"{1}\">", M.Name, ServiceURN);
				for(int i=0;i<P.Length;++i) if(P[i].IsOut) UPnPDevice.Element(sb, P[i].Name, Convert.ToString(args[i], CultureInfo.InvariantCulture));
				sb.AppendFormat("</u:{0}Response>", M.Name);
				status = 200;
			}
			catch(Exception e)
			{
				UPnPCustomException error = e as UPnPCustomException;
				if(error == null) error = new UPnPCustomException(501, "Action Failed: " + e.Message);
				sb.Length = 0;
				sb.AppendFormat("<s:Fault><faultcode>s:Client</faultcode><faultstring>UPnPError</faultstring><detail><UPnPError xmlns=\"urn:schemas-upnp-org:control-1-0\"><errorCode>{0}</errorCode><errorDescription>{1}</errorDescription></UPnPError></detail></s:Fault>", error.ErrorCode, SecurityElement.Escape(error.Message));
				status = 500;
			}
			return "<?xml version=\"1.0\" encoding=\"utf-8\"?><s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\" s:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\"><s:Body>" + sb + "</s:Body></s:Envelope>";
		}
	}
}
