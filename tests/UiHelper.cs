using System;
using System.Collections;
using System.Reflection;
using System.Windows.Forms;

namespace TreeViewer2.Tests
{
	/// <summary>
	/// Answers the dialogs that the code under test opens: a timer on the test's thread runs the
	/// given answer once a visible form of the wanted type, not open before, is shown.
	/// </summary>
	public static class UiHelper
	{
		public static void WhenShown<T>(Action<T> answer) where T : Form
		{
			ArrayList before = new ArrayList(Application.OpenForms);
			Timer timer = new Timer();
			timer.Interval = 100;
			timer.Tick += delegate
			{
				foreach (Form form in Application.OpenForms)
				{
					if (form is T && form.Visible && !before.Contains(form))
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

		public static object Field(object owner, string name)
		{
			return owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
		}

		public static void Raise(Control control, string method, EventArgs e)
		{
			typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });
		}
	}
}
