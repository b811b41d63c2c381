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
			T shown = null;
			WhenTrue(delegate
			{
				foreach (Form form in Application.OpenForms)
				{
					if (form is T && form.Visible && !before.Contains(form))
					{
						shown = (T)form;
						return true;
					}
				}
				return false;
			}, delegate { answer(shown); });
		}

		public static void WhenTrue(Func<bool> condition, Action then)
		{
			Timer timer = new Timer();
			timer.Interval = 100;
			timer.Tick += delegate
			{
				if (condition())
				{
					timer.Stop();
					timer.Dispose();
					then();
				}
			};
			timer.Start();
		}

		/// <summary>
		/// Types the path into the next file dialog and presses its Open or Save button.
		/// </summary>
		public static void AnswerFileDialog(string path)
		{
			WhenShown<Form>(delegate(Form dialog)
			{
				foreach (Control control in All(dialog))
				{
					if (control.GetType() == typeof(ComboBox) && ((ComboBox)control).DropDownStyle == ComboBoxStyle.DropDown)
					{
						control.Text = path;
					}
				}
				foreach (Control control in All(dialog))
				{
					if (control is Button && (control.Text == "Save" || control.Text == "Open"))
					{
						((Button)control).PerformClick();
						return;
					}
				}
			});
		}

		static ArrayList All(Control parent)
		{
			ArrayList all = new ArrayList();
			foreach (Control child in parent.Controls)
			{
				all.Add(child);
				all.AddRange(All(child));
			}
			return all;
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

		/// <summary>
		/// Presses a key in the control as the message loop does: the form's dialog keys, such as
		/// its CancelButton, take it first, and the control gets the character only if they don't.
		/// </summary>
		public static void PressKey(Control control, Keys key)
		{
			Message down = Message.Create(control.Handle, 0x100, (IntPtr)key, IntPtr.Zero);
			if (!control.PreProcessMessage(ref down))
			{
				Raise(control, "OnKeyPress", new KeyPressEventArgs((char)key));
			}
		}

		public static void Raise(Control control, string method, EventArgs e)
		{
			typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });
		}
	}
}
