/*
 * Drives the settings dialog and its AppSettingsCtrl against two XML files rewritten before every
 * test. One file holds a setup parameter and two command parameters for the entry tool; the other
 * is a defaults file with only -maxiters. Each test queues a handler for the dialog, opens
 * FormAppSettings modally, acts on the list rows and buttons inside the handler, then reloads the
 * file. The reload shows what OK, Cancel, Delete, New, Load default or Browse left on disk. Setup
 * and command parameters share one list, so the dialog starts with three rows.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using NUnit.Framework;
using TALLENEX.AppLauncher;
using TALLENEX.Controls.AppSettingsCtrl;

namespace TreeViewer2.Tests
{
	[TestFixture]
	public class AppSettingsCtrlTest
	{
		string _file;
		string _defaultFile;

		[SetUp]
		public void Init()
		{
			string dir = TestContext.CurrentContext.TestDirectory;
			_file = Path.Combine(dir, "settings_ctrl.xml");
			_defaultFile = Path.Combine(dir, "settings_ctrl_default.xml");
			File.WriteAllText(_file, "<doc><AppSettings name='tool'><AppPath>/bin/tool</AppPath>"
				+ "<SetUpParameters><param><cmd>setup</cmd><type>text</type><value>s1</value></param></SetUpParameters>"
				+ "<CmdParameters><param><cmd>-maxiters</cmd><type>int</type><value>16</value></param>"
				+ "<param><cmd>-in</cmd><type>file</type><value>a.fasta</value></param></CmdParameters></AppSettings></doc>");
			File.WriteAllText(_defaultFile, "<doc><AppSettings name='tool'><AppPath>/bin/tool</AppPath>"
				+ "<CmdParameters><param><cmd>-maxiters</cmd><type>int</type><value>2</value></param></CmdParameters></AppSettings></doc>");
		}

		/// <summary>
		/// Reads the file afresh on every call, so asserts see what was written to disk and not
		/// what the open dialog still holds.
		/// </summary>
		AppSettings Saved()
		{
			return new AppSettings(_file, "tool");
		}

		string ValueOf(string cmd)
		{
			Parameter param = (Parameter)Saved().CmdParameters[cmd];
			// Null stands for a row that is no longer in the saved command parameters.
			return param == null ? null : param.Value;
		}

		static ListView List(FormAppSettings form)
		{
			return UiHelper.Find<ListView>(form, "listView1");
		}

		/// <summary>
		/// Setting Selected from the text comparison clears every other row, so at most the
		/// matching row stays selected.
		/// </summary>
		static void Select(FormAppSettings form, string cmd)
		{
			foreach (ListViewItem item in List(form).Items)
			{
				item.Selected = item.Text == cmd;
			}
		}

		/// <summary>
		/// The value editor is a private field of the control, so it is reached by name through
		/// UiHelper.Field rather than through the form's Controls.
		/// </summary>
		static TextBox Editor(FormAppSettings form)
		{
			return (TextBox)UiHelper.Field(UiHelper.Find<AppSettingsCtrl>(form, "appSettingsCtrl1"), "_textBoxValue_Overlapped");
		}

		// Types the value into the row's editor and presses Enter, as a user edits a value.
		internal static void EditValue(FormAppSettings form, string cmd, string value)
		{
			Select(form, cmd);
			TextBox editor = Editor(form);
			editor.Text = value;
			UiHelper.Raise(editor, "OnKeyPress", new KeyPressEventArgs((char)13));
		}

		DialogResult Show(Action<FormAppSettings> answer)
		{
			// The answer must be queued before ShowDialog, which does not return until the dialog
			// closes; the answer is what closes it.
			UiHelper.WhenShown<FormAppSettings>(answer);
			return new FormAppSettings(_file, _defaultFile, "tool").ShowDialog();
		}

		[Test]
		public void EditedValueIsSavedOnOk()
		{
			string rows = "";
			DialogResult result = Show(delegate(FormAppSettings form)
			{
				foreach (ListViewItem item in List(form).Items)
				{
					// SubItems[1] is the value column; the setup row is listed among the command
					// rows.
					rows += item.Text + "=" + item.SubItems[1].Text + ";";
				}
				EditValue(form, "-maxiters", "32");
				UiHelper.Click(form, "button_OK");
			});

			Assert.AreEqual(DialogResult.OK, result);
			StringAssert.Contains("setup=s1;", rows);
			StringAssert.Contains("-in=a.fasta;", rows);
			Assert.AreEqual("32", ValueOf("-maxiters"));
			Assert.AreEqual("s1", ((Parameter)Saved().SetUpParameters["setup"]).Value);
		}

		[Test]
		public void TypedValueAndPathWithoutEnterAreSavedOnOk()
		{
			Show(delegate(FormAppSettings form)
			{
				Select(form, "-maxiters");
				// The value stays in the editor without Enter, and the path box is set directly.
				// OK must still commit both.
				Editor(form).Text = "8";
				UiHelper.Find<TextBox>(form, "textBox_AppPath").Text = "/bin/other";
				UiHelper.Click(form, "button_OK");
			});

			Assert.AreEqual("8", ValueOf("-maxiters"));
			Assert.AreEqual("/bin/other", Saved().AppPath);
		}

		[Test]
		public void EscapeInEditorUndoesCellAndKeepsDialogOpen()
		{
			bool open = false;
			string cell = null;
			DialogResult result = Show(delegate(FormAppSettings form)
			{
				Select(form, "-maxiters");
				Editor(form).Text = "99";
				// Escape must restore the cell to the stored 16. The WhenTrue with an always-true
				// condition defers the checks until after the key has been handled, to show that
				// the dialog stayed open.
				UiHelper.PressKey(Editor(form), Keys.Escape);
				UiHelper.WhenTrue(delegate { return true; }, delegate
				{
					open = form.Visible;
					cell = List(form).SelectedItems[0].SubItems[1].Text;
					UiHelper.Click(form, "button_OK");
				});
			});

			Assert.IsTrue(open);
			Assert.AreEqual("16", cell);
			Assert.AreEqual(DialogResult.OK, result);
			Assert.AreEqual("16", ValueOf("-maxiters"));
		}

		[Test]
		public void CancelLeavesFileUnchanged()
		{
			string before = File.ReadAllText(_file);
			DialogResult result = Show(delegate(FormAppSettings form)
			{
				Select(form, "-in");
				UiHelper.Click(form, "button_Delete");
				UiHelper.Click(form, "button_Cancel");
			});

			Assert.AreEqual(DialogResult.Cancel, result);
			// Cancel discards the pending Delete: the file text must match what it was before the
			// dialog opened.
			Assert.AreEqual(before, File.ReadAllText(_file));
		}

		[Test]
		public void LoadDefaultThenOkWritesDefaults()
		{
			Show(delegate(FormAppSettings form)
			{
				// Load default replaces the rows with those of the defaults file. OK therefore
				// writes -maxiters 2 and drops -in, which the defaults lack.
				UiHelper.Click(form, "button_LoadDefault");
				UiHelper.Click(form, "button_OK");
			});

			Assert.AreEqual("2", ValueOf("-maxiters"));
			Assert.IsNull(ValueOf("-in"));
		}

		[Test]
		public void NewAddsParameterAndRefusesExistingCommand()
		{
			string message = null;
			Show(delegate(FormAppSettings form)
			{
				// The first New dialog adds -out. Its handler is queued before button_New is
				// clicked because that dialog is modal too.
				UiHelper.WhenShown<FormNewParameter>(delegate(FormNewParameter dialog)
				{
					UiHelper.Find<TextBox>(dialog, "textBox_CmdLine").Text = "-out";
					UiHelper.Find<ComboBox>(dialog, "comboBox_Type").Text = "file";
					UiHelper.Find<TextBox>(dialog, "textBox_Value").Text = "b.afa";
					UiHelper.Find<TextBox>(dialog, "textBox_Description").Text = "output";
					UiHelper.Click(dialog, "button_OK");
				});
				UiHelper.Click(form, "button_New");

				UiHelper.WhenShown<FormNewParameter>(delegate(FormNewParameter dialog)
				{
					// The second New dialog tries -in, which already exists. An error box must
					// appear and is closed here, and the list keeps four rows: the three at start
					// plus -out.
					UiHelper.WhenShown<Form>(delegate(Form box)
					{
						message = box.Text;
						box.Close();
					});
					UiHelper.Find<TextBox>(dialog, "textBox_CmdLine").Text = "-in";
					UiHelper.Find<TextBox>(dialog, "textBox_Value").Text = "other.fasta";
					UiHelper.Click(dialog, "button_OK");
				});
				UiHelper.Click(form, "button_New");
				Assert.AreEqual(4, List(form).Items.Count);
				UiHelper.Click(form, "button_OK");
			});

			Assert.AreEqual("Error", message);
			Parameter added = (Parameter)Saved().CmdParameters["-out"];
			Assert.AreEqual("b.afa", added.Value);
			Assert.AreEqual("file", added.Type);
			Assert.AreEqual("output", added.Description);
			// The refused entry does not overwrite the existing -in value.
			Assert.AreEqual("a.fasta", ValueOf("-in"));
		}

		// Presses the row's browse button and answers the folder dialog with the folder and OK,
		// or with Cancel when the folder is null.
		static void BrowseFolder(FormAppSettings form, string cmd, string folder)
		{
			Select(form, cmd);
			UiHelper.WhenShown<Form>(delegate(Form dialog)
			{
				if (folder != null)
				{
					// The FolderBrowserDialog is read from the shown window's non-public owner
					// field so the chosen folder can be set on it before OK.
					FolderBrowserDialog browser = (FolderBrowserDialog)dialog.GetType().GetField("owner", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog);
					browser.SelectedPath = folder;
				}
				foreach (Control control in dialog.Controls)
				{
					// The window's own OK or Cancel button is found by its caption and clicked,
					// which ends its modal loop.
					if (control is Button && control.Text == (folder != null ? "OK" : "Cancel"))
					{
						((Button)control).PerformClick();
					}
				}
			});
			((Button)UiHelper.Field(UiHelper.Find<AppSettingsCtrl>(form, "appSettingsCtrl1"), "_button_Browse")).PerformClick();
		}

		[Test]
		public void BrowseButtonOfDirRowSetsChosenFolderAndCancelKeepsIt()
		{
			// A dir-typed row is appended only for this test, so the browse button applies to it.
			File.WriteAllText(_file, File.ReadAllText(_file).Replace("</CmdParameters>",
				"<param><cmd>-workdir</cmd><type>dir</type><value>/none</value></param></CmdParameters>"));
			string folder = TestContext.CurrentContext.TestDirectory;
			string afterCancel = null;
			Show(delegate(FormAppSettings form)
			{
				BrowseFolder(form, "-workdir", null);
				afterCancel = Editor(form).Text;
				BrowseFolder(form, "-workdir", folder);
				UiHelper.Click(form, "button_OK");
			});

			// Cancel leaves the editor showing the old value; the later OK stores the chosen
			// folder.
			Assert.AreEqual("/none", afterCancel);
			Assert.AreEqual(folder, ValueOf("-workdir"));
		}

		[Test]
		public void DeleteRemovesRowFromFile()
		{
			Show(delegate(FormAppSettings form)
			{
				Select(form, "-in");
				UiHelper.Click(form, "button_Delete");
				Select(form, "setup");
				UiHelper.Click(form, "button_Delete");
				// Deleting the setup row removes it from SetUpParameters as well, which leaves
				// only -maxiters.
				Assert.AreEqual(1, List(form).Items.Count);
				UiHelper.Click(form, "button_OK");
			});

			Assert.IsNull(ValueOf("-in"));
			Assert.IsNull(Saved().SetUpParameters["setup"]);
			Assert.AreEqual("16", ValueOf("-maxiters"));
		}

		[Test]
		public void ReloadDuringEditLeavesValuesUnchanged()
		{
			Show(delegate(FormAppSettings form)
			{
				Select(form, "-maxiters");
				Editor(form).Text = "99";
				// The reload happens while the editor holds 99. Moving the selection to -in
				// afterwards must not write that stale text into the freshly loaded row.
				UiHelper.Find<AppSettingsCtrl>(form, "appSettingsCtrl1").LoadSettingsFromFile(_file, "tool");
				Select(form, "-in");
				UiHelper.Click(form, "button_OK");
			});

			Assert.AreEqual("16", ValueOf("-maxiters"));
			Assert.AreEqual("a.fasta", ValueOf("-in"));
		}

		[Test]
		public void ControlShowsGivenSettingsUnchanged()
		{
			// The control is built straight from an AppSettings without a dialog. Showing loaded
			// settings must not count as a change.
			AppSettingsCtrl ctrl = new AppSettingsCtrl(Saved());

			Assert.AreEqual(3, UiHelper.Find<ListView>(ctrl, "listView1").Items.Count);
			Assert.AreEqual("/bin/tool", UiHelper.Find<TextBox>(ctrl, "textBox_AppPath").Text);
			Assert.IsFalse(ctrl.AreSettingsChanged);
		}
	}
}
