using System;
using System.Drawing;
using System.Windows.Forms;

namespace Intel.UPNP.RUI
{
	// The start: a window that shows the remote UI and sends its input to the session
	public class Program
	{
		private RemoteUIService service;

		/// <summary>
		/// Windows Forms needs a single-threaded apartment on the thread that runs the message
		/// loop.
		/// </summary>
		[STAThread]
		public static void Main(string[] args)
		{
			Application.Run(CreateWindow(new RemoteUIService()));
		}

		public static Form CreateWindow(RemoteUIService service)
		{
			// Each window gets its own Program, which holds the service that the instance sinks
			// below send to.
			Program p = new Program();
			p.service = service;
			Form form = new Form();
			form.Text = "Remote UI Client";
			form.ClientSize = new Size(640, 480);
			service.Init(form, "Remote UI Client", 0, null);
			form.KeyDown += new KeyEventHandler(p.KeyDownSink);
			form.KeyPress += new KeyPressEventHandler(p.KeyPressSink);
			form.KeyUp += new KeyEventHandler(p.KeyUpSink);
			form.MouseDown += new MouseEventHandler(p.MouseDownSink);
			form.MouseUp += new MouseEventHandler(p.MouseUpSink);
			form.MouseMove += new MouseEventHandler(p.MouseMoveSink);
			form.FormClosed += new FormClosedEventHandler(p.ClosedSink);
			return form;
		}

		private void KeyDownSink(object sender, KeyEventArgs e)
		{
			// The key code goes out as its Keys value; KeyPress below sends the typed character
			// instead.
			service.SendKeyDown((int)e.KeyCode);
		}
		private void KeyPressSink(object sender, KeyPressEventArgs e)
		{
			service.SendKeyPress(e.KeyChar);
		}
		private void KeyUpSink(object sender, KeyEventArgs e)
		{
			service.SendKeyUp((int)e.KeyCode);
		}
		private void MouseDownSink(object sender, MouseEventArgs e)
		{
			service.SendMouseDownInput(e.X, e.Y, (int)e.Button);
		}
		private void MouseUpSink(object sender, MouseEventArgs e)
		{
			service.SendMouseUpInput(e.X, e.Y, (int)e.Button);
		}
		private void MouseMoveSink(object sender, MouseEventArgs e)
		{
			service.SendMouseMove(e.X, e.Y, (int)e.Button);
		}
		private void ClosedSink(object sender, FormClosedEventArgs e)
		{
			// The service's lifetime ends with the window's.
			service.Dispose();
		}
	}
}
