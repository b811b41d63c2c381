using System;
using System.Windows.Forms;

namespace TreeViewer2.Tests
{
	/// <summary>
	/// Answers the dialogs that the code under test opens: a timer on the test's thread runs the
	/// given answer once a visible form of the wanted type is open.
	/// </summary>
	public static class UiHelper
	{
		public static void WhenShown<T>(Action<T> answer) where T : Form
		{
			Timer timer = new Timer();
			timer.Interval = 100;
			timer.Tick += delegate
			{
				foreach (Form form in Application.OpenForms)
				{
					if (form is T && form.Visible)
					{
						timer.Stop();
						timer.Dispose();
						answer((T)form);
						return;
					}
				}
			};
			timer.Start();
		}

		public static T Find<T>(Control parent, string name) where T : Control
		{
			return (T)parent.Controls.Find(name, true)[0];
		}

		public static void Click(Control parent, string name)
		{
			Find<Button>(parent, name).PerformClick();
		}
	}
}
