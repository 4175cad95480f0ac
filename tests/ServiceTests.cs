/*
 * Exercises the client's UPnP side through plain gets and action calls. It covers the device and
 * service descriptions it serves, adding, listing and removing UIs, the refusal of a UI without a
 * URI, the device profile and the connection list before any session. It also covers swapping a
 * built-in action handler for an External_ delegate and back, and the refusal of an unknown
 * action.
 */
using System;
using Xunit;

namespace RemoteUIClient.Tests
{
	public class ServiceTests
	{
		/// <summary>
		/// Two UIs with different ids, names and ports. Only the first has an escaped ampersand, a
		/// description and protocolInfo, so the tests can see that escaping and optional elements
		/// survive into the listing.
		/// </summary>
		private const string UIList = "<uilist><ui><uiID>1</uiID><name>First &amp; best</name><description>One</description><protocol shortName=\"XRT2\"><uri>XRT2://127.0.0.1:7001/ui</uri><protocolInfo>version=2.1</protocolInfo></protocol></ui>"
			+ "<ui><uiID>2</uiID><name>Second</name><protocol shortName=\"XRT2\"><uri>XRT2://127.0.0.1:7002/ui</uri></protocol></ui></uilist>";

		[Fact]
		public void StartServesTheDeviceDescription()
		{
			using(Client client = new Client())
			{
				string description = client.Get("description.xml");
				Assert.Contains("<deviceType>urn:schemas-upnp-org:device:RemoteUIClientDevice:1</deviceType>", description);
				Assert.Contains("<friendlyName>Remote UI Client</friendlyName>", description);
				Assert.Contains("<controlURL>/service0/control</controlURL>", description);
				// The scpd document must tie the CurrentConnectionsList out argument to its state
				// variable and give ASCII, UNICODE, ISO10646 and ISO8859 as allowed values.
				Assert.Contains("<name>CurrentConnectionsList</name><direction>out</direction><relatedStateVariable>CurrentConnections</relatedStateVariable>", client.Get("service0/scpd.xml"));
				Assert.Contains("<allowedValueList><allowedValue>ASCII</allowedValue><allowedValue>UNICODE</allowedValue><allowedValue>ISO10646</allowedValue><allowedValue>ISO8859</allowedValue></allowedValueList>", client.Get("service0/scpd.xml"));
			}
		}

		[Fact]
		public void AddUIListingListsEveryUI()
		{
			using(Client client = new Client())
			{
				// A successful add replies with a TimeToLive of 1600.
				Assert.Equal("1600", Client.Value(client.Call("AddUIListing", "InputUIList", UIList), "TimeToLive"));
				string listing = Client.Value(client.Call("GetUIListing"), "CompatibleUIList");
				Assert.Contains("<ui><uiID>1</uiID><name>First &amp; best</name><description>One</description><protocol shortName=\"XRT2\"><uri>XRT2://127.0.0.1:7001/ui</uri><protocolInfo>version=2.1</protocolInfo></protocol></ui>", listing);
				Assert.Contains("<uri>XRT2://127.0.0.1:7002/ui</uri>", listing);
				// Adding the listing just read must also succeed, so GetUIListing output is itself
				// valid AddUIListing input.
				Assert.Equal("1600", Client.Value(client.Call("AddUIListing", "InputUIList", listing), "TimeToLive"));
			}
		}

		[Fact]
		public void AddUIListingRefusesAUIWithoutURI()
		{
			using(Client client = new Client())
			{
				// The protocol element has no uri, so the add is refused with errorCode 900 and
				// nothing from that list is stored.
				string fault = client.Call("AddUIListing", "InputUIList", "<uilist><ui><uiID>1</uiID><name>First</name><protocol shortName=\"XRT2\"></protocol></ui></uilist>");
				Assert.Equal("900", Client.Value(fault, "errorCode"));
				Assert.DoesNotContain("<ui>", Client.Value(client.Call("GetUIListing"), "CompatibleUIList"));
			}
		}

		[Fact]
		public void RemoveUIListingLeavesTheOthers()
		{
			using(Client client = new Client())
			{
				client.Call("AddUIListing", "InputUIList", UIList);
				// Removal is by URI and takes out only the UI with that URI.
				client.Call("RemoveUIListing", "RemoveUIList", "XRT2://127.0.0.1:7001/ui");
				string listing = Client.Value(client.Call("GetUIListing"), "CompatibleUIList");
				Assert.DoesNotContain("7001", listing);
				Assert.Contains("<uri>XRT2://127.0.0.1:7002/ui</uri>", listing);
			}
		}

		[Fact]
		public void GetDeviceProfileReportsTheWindowSize()
		{
			using(Client client = new Client())
			{
				Assert.Contains("displayWidth=640,displayHeight=480,", Client.Value(client.Call("GetDeviceProfile"), "StaticDeviceInfo"));
			}
		}

		[Fact]
		public void GetCurrentConnectionsBeforeConnectIsTheUpdateIdAlone()
		{
			using(Client client = new Client())
			{
				// With no session, the connection list is the update id alone, with no separator
				// after it.
				Assert.Equal(client.Service.GetConnectionUpdateId().ToString(), client.Connections());
			}
		}

		[Fact]
		public void ExternalHandlerRunsInsteadOfTheBuiltInOne()
		{
			using(Client client = new Client())
			{
				// Setting the External_ delegate sends GetDeviceProfile to ExternalProfile;
				// setting it back to null restores the built-in reply, which contains a
				// deviceprofile element.
				client.Service.External_GetDeviceProfile = new Intel.UPNP.RUI.RemoteUIService.Delegate_GetDeviceProfile(ExternalProfile);
				Assert.Equal("external", Client.Value(client.Call("GetDeviceProfile"), "StaticDeviceInfo"));
				client.Service.External_GetDeviceProfile = null;
				Assert.Contains("<deviceprofile", Client.Value(client.Call("GetDeviceProfile"), "StaticDeviceInfo"));
			}
		}

		private void ExternalProfile(out string StaticDeviceInfo)
		{
			StaticDeviceInfo = "external";
		}

		[Fact]
		public void UnknownActionIsRefused()
		{
			using(Client client = new Client())
			{
				// An action the service does not define gets errorCode 401.
				Assert.Equal("401", Client.Value(client.Call("Reboot"), "errorCode"));
			}
		}
	}
}
