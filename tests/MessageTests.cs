/*
 * Drives two service actions on a live client: DisplayMessage must paint text into the frame
 * buffer, and ProcessInput must forward typed characters to the connected server.
 */
using Xunit;

namespace RemoteUIClient.Tests
{
	public class MessageTests
	{
		[Fact]
		public void DisplayMessageShowsTheText()
		{
			using(Client client = new Client())
			{
				Assert.Null(Client.Value(client.Call("DisplayMessage", "MessageType", "text/plain", "Message", "Hello from the network"), "errorCode"));
				int white = 0;
				// Text counts as drawn when more than 20 pixels of the top-left 200 by 24 strip
				// have red above 200.
				for(int x=0;x<200;++x) for(int y=0;y<24;++y) if(client.Service.FrameBuffer.GetPixel(x, y).R > 200) ++white;
				Assert.True(white > 20);
			}
		}

		[Fact]
		public void ProcessInputTypesIntoTheActiveSession()
		{
			using(Server server = new Server())
			using(Client client = new Client())
			{
				// Before any session the call must still return no errorCode; after connecting,
				// each ASCII character arrives as its code, 'a' as 97.
				Assert.Null(Client.Value(client.Call("ProcessInput", "InputDataType", "ASCII", "InputDate", "ab"), "errorCode"));
				client.Connect(server);
				client.Call("ProcessInput", "InputDataType", "ASCII", "InputDate", "ab");
				Assert.True(server.WaitFor("KeyPress 97"));
				Assert.True(server.WaitFor("KeyPress 98"));
			}
		}
	}
}
