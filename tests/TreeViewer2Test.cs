/*
 * Opens the main window, Form1, against real config files and covers start-up, opening and
 * converting trees, Save and Save As, and picture export. It also covers display settings, new
 * sequence sets and the muscle settings entry. Every modal dialog is answered through a UiHelper
 * handler queued before the menu click that opens it. Each test works in a fresh folder named
 * after it. Tests may rewrite or even break config.xml, since TearDown writes back the copy taken
 * in SetUp.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using NUnit.Framework;
using TALLENEX.AppLauncher;
using TALLENEX.Controls.AppSettingsCtrl;
using TALLENEX.Controls.DndControl;

namespace TreeViewer2.Tests
{
	/// <summary>
	/// Drives the main window as the program joins it. The program reads its config files beside
	/// Application.StartupPath, which under the test host is the host's own folder: the files are
	/// copied there for the fixture, and config.xml is put back after each test.
	/// </summary>
	[TestFixture]
	public class TreeViewer2Test
	{
		static readonly string[] ConfigFiles = { "config.xml", "default_config.xml" };
		bool _copied;

		[OneTimeSetUp]
		public void CopyConfig()
		{
			// _copied records whether this fixture put the files in place, so RemoveConfig deletes
			// only files it copied and leaves existing ones alone.
			_copied = !File.Exists(Path.Combine(Application.StartupPath, "config.xml"));
			foreach (string name in ConfigFiles)
			{
				if (_copied)
				{
					File.Copy(Path.Combine(TestContext.CurrentContext.TestDirectory, name), Path.Combine(Application.StartupPath, name));
				}
			}
		}

		[OneTimeTearDown]
		public void RemoveConfig()
		{
			foreach (string name in ConfigFiles)
			{
				if (_copied)
				{
					File.Delete(Path.Combine(Application.StartupPath, name));
				}
			}
		}

		/// <summary>
		/// Three similar protein sequences whose headers serve as annotation sources beside a tree
		/// file, and as typed input for a new sequence set.
		/// </summary>
		const string Fasta = ">seqA protein alpha\nMKTAYIAKQRQISFVKSHFSRQLEERLGLIEVQAPILSRVGDGTQDNLSGAEKAVQVKVKALPDAQ\n"
			+ ">seqB protein beta\nMKTAYIAKQRQISFVKSHFSRQLEERLGLIEVQAPILSRVGDGTQDNLSGAEKAVQVKVKALPDAQFE\n"
			+ ">seqC gamma\nMKTAHIAKQRQISFVKSHFSRQLDERLGLIEVQAPILSRVGDGTQDNLSGAEKAVKVKVKALPDAQ\n";

		string _dir;
		string _config;
		string _configCopy;
		Form1 _form;

		[SetUp]
		public void Init()
		{
			// A folder left over from an earlier run is deleted first, so its files cannot affect
			// this test's asserts.
			_dir = Path.Combine(TestContext.CurrentContext.TestDirectory, "tv_" + TestContext.CurrentContext.Test.Name);
			if (Directory.Exists(_dir))
			{
				Directory.Delete(_dir, true);
			}
			Directory.CreateDirectory(_dir);
			_config = Path.Combine(Application.StartupPath, "config.xml");
			// The whole text is kept so TearDown can restore it, even after a test has written
			// invalid XML into the file.
			_configCopy = File.ReadAllText(_config);
		}

		[TearDown]
		public void TearDown()
		{
			if (_form != null)
			{
				_form.Close();
				_form.Dispose();
			}
			File.WriteAllText(_config, _configCopy);
		}

		Form1 Open(string fileName)
		{
			_form = new Form1(fileName);
			_form.Show();
			return _form;
		}

		string WriteTree()
		{
			File.WriteAllText(Path.Combine(_dir, "tree.fasta"), Fasta);
			string dnd = Path.Combine(_dir, "tree.dnd");
			// Uses the converter-test shape, with seqC's negative length and line breaks between
			// tokens; the tree.fasta written beside it supplies the annotations.
			File.WriteAllText(dnd, "(\n(\nseqA:0.1,\nseqC:-0.04)\n:0.2,\nseqB:0.3);\n");
			return dnd;
		}

		MenuItem Menu(string name)
		{
			// Menu items are private fields of Form1, read by name.
			return (MenuItem)UiHelper.Field(_form, name);
		}

		DndControl Tree
		{
			get { return (DndControl)UiHelper.Field(_form, "dndControl1"); }
		}

		[Test]
		public void StartReadsDisplayPropertiesFromConfig()
		{
			// Only the line width is changed, so a width of 3 proves that start-up read the
			// config. The background colour is read from the config unchanged, and Save stays
			// disabled while no tree is loaded.
			File.WriteAllText(_config, _configCopy.Replace("<line_width width=\"1\" />", "<line_width width=\"3\" />"));
			_form = new Form1();
			_form.Show();

			Assert.AreEqual(3, Tree.Properties.LineWidth);
			Assert.AreEqual(Color.FromArgb(255, 251, 236), Tree.Properties.BgColor);
			Assert.IsFalse(Menu("menuItem_Save").Enabled);
		}

		[Test]
		public void StartWithBareDndNameConvertsAndShowsTree()
		{
			string dnd = WriteTree();
			string workingFolder = Environment.CurrentDirectory;
			// The working folder is switched so the bare file name resolves into the test folder.
			// It is restored in finally so later tests are unaffected. The caption must then show
			// the full path of the converted .dndxml.
			Environment.CurrentDirectory = _dir;
			try
			{
				Open(Path.GetFileName(dnd));
			}
			finally
			{
				Environment.CurrentDirectory = workingFolder;
			}

			string xml = Path.Combine(_dir, "tree.dndxml");
			Assert.AreEqual("ArboDraw " + _dir + "\\tree.dndxml", _form.Text);
			XmlDocument doc = new XmlDocument();
			doc.Load(xml);
			Assert.AreEqual(">seqA\r\nprotein alpha", doc.SelectSingleNode("//node[@id='seqA']/annotation").InnerText);
			Assert.IsTrue(Menu("menuItem_Save").Enabled);
			Assert.Greater(Tree.Properties.NormalWidth, 1);
		}

		[Test]
		public void SaveAndSaveAsWriteTheTree()
		{
			Open(WriteTree());
			string xml = Path.Combine(_dir, "tree.dndxml");
			// Conversion writes no properties element; Save then adds the display properties to
			// the same file.
			Assert.IsNull(new XmlDocumentLoader(xml).Doc.SelectSingleNode("/dnd/properties"));

			Menu("menuItem_Save").PerformClick();
			Assert.IsNotNull(new XmlDocumentLoader(xml).Doc.SelectSingleNode("/dnd/properties/font"));

			string other = Path.Combine(_dir, "other.dndxml");
			// Save As writes the tree with all three annotations to the chosen file, while the
			// caption keeps the original file name.
			UiHelper.AnswerFileDialog(other);
			Menu("menuItem_SaveAs").PerformClick();
			Assert.AreEqual(3, new XmlDocumentLoader(other).Doc.SelectNodes("//annotation").Count);
			Assert.AreEqual("ArboDraw " + _dir + "\\tree.dndxml", _form.Text);
		}

		[Test]
		public void SaveAsPictureAfterDisplaySettingsWritesZoomedTree()
		{
			Open(WriteTree());
			UiHelper.WhenShown<FormViewerConfig>(delegate(FormViewerConfig dialog) { UiHelper.Click(dialog, "button_OK"); });
			Menu("menuItem_DisplaySettings").PerformClick();
			string png = Path.Combine(_dir, "tree.png");
			string size = null;
			UiHelper.WhenShown<SaveAsPic>(delegate(SaveAsPic dialog)
			{
				UiHelper.Find<TextBox>(dialog, "textBox_FileName").Text = png;
				// At zoom 2 the size label must read twice NormalWidth by twice NormalHeight, and
				// the PNG must have that size.
				UiHelper.Find<NumericUpDown>(dialog, "numericUpDown_Zoom").Value = 2;
				size = UiHelper.Find<Label>(dialog, "label_Size").Text;
				UiHelper.Click(dialog, "button_OK");
			});

			Menu("menuItem_SaveAsPicture").PerformClick();

			int width = Tree.Properties.NormalWidth * 2, height = Tree.Properties.NormalHeight * 2;
			Assert.AreEqual("Size: " + width + " x " + height + " pixels", size);
			using (Bitmap bmp = new Bitmap(png))
			{
				Assert.AreEqual(width, bmp.Width);
				Assert.AreEqual(height, bmp.Height);
				// The lines and labels drawn at zoom 2 reach into the right and lower halves.
				int right = 0, bottom = 0;
				for (int x = 0; x < width; x++)
				{
					for (int y = 0; y < height; y++)
					{
						Color pixel = bmp.GetPixel(x, y);
						// A pixel counts as drawn when it is opaque and differs from the
						// background colour. The largest x and y found must pass the middle, so
						// the drawing was scaled up and not just placed on a larger canvas.
						if (pixel.A == 255 && pixel.ToArgb() != Tree.Properties.BgColor.ToArgb())
						{
							right = Math.Max(right, x);
							bottom = Math.Max(bottom, y);
						}
					}
				}
				Assert.Greater(right, width / 2);
				Assert.Greater(bottom, height / 2);
			}
		}

		[Test]
		public void DisplaySettingsApplyAndUseConfig()
		{
			Open(WriteTree());
			decimal reloaded = 0;
			UiHelper.WhenShown<FormViewerConfig>(delegate(FormViewerConfig dialog)
			{
				NumericUpDown lineWidth = UiHelper.Find<NumericUpDown>(dialog, "numericUpDown_LineWidth");
				lineWidth.Value = 4;
				// Save default writes 4 into config.xml; setting 2 and pressing Default reads 4
				// back. OK then applies that width and the radius of 5 to the tree, and the config
				// keeps 4 under doc/dnd/properties.
				UiHelper.Click(dialog, "button_SaveDefault");
				lineWidth.Value = 2;
				UiHelper.Click(dialog, "button_Default");
				reloaded = lineWidth.Value;
				UiHelper.Find<NumericUpDown>(dialog, "numericUpDown_NodeRadius").Value = 5;
				UiHelper.Click(dialog, "button_OK");
			});

			Menu("menuItem_DisplaySettings").PerformClick();

			Assert.AreEqual(4, reloaded);
			Assert.AreEqual(4, Tree.Properties.LineWidth);
			Assert.AreEqual(5, Tree.Properties.CircleRadius);
			Assert.AreEqual("4", ((XmlElement)new XmlDocumentLoader(_config).Doc.SelectSingleNode("doc/dnd/properties/line_width")).GetAttribute("width"));
		}

		[Test]
		public void LoadDefaultFromBadConfigGivesErrorMessage()
		{
			Open(WriteTree());
			string caption = null;
			UiHelper.WhenShown<FormViewerConfig>(delegate(FormViewerConfig dialog)
			{
				// The config is broken while the dialog is open, so pressing Default must show an
				// error box, which the nested handler records and closes.
				File.WriteAllText(_config, "not xml");
				UiHelper.WhenShown<Form>(delegate(Form box)
				{
					caption = box.Text;
					box.Close();
				});
				UiHelper.Click(dialog, "button_Default");
				UiHelper.Click(dialog, "button_Cancel");
			});

			Menu("menuItem_DisplaySettings").PerformClick();

			Assert.AreEqual("Error opening file", caption);
		}

		/// <summary>
		/// Queues answers for the new sequence set dialog: the given text, the output folder and
		/// the name root typed are filled in, then Run is clicked. The launcher window opened by
		/// Run is closed once its program has finished. If the dialog is still visible after Run,
		/// it is cancelled so the modal loop ends.
		/// </summary>
		FormSequenceSet AnswerSequenceSet(string text)
		{
			FormSequenceSet shown = null;
			UiHelper.WhenShown<FormSequenceSet>(delegate(FormSequenceSet dialog)
			{
				shown = dialog;
				UiHelper.Find<TextBox>(dialog, "textBox_Sequences").Text = text;
				UiHelper.Find<TextBox>(dialog, "textBox_OutPath").Text = _dir;
				UiHelper.Find<TextBox>(dialog, "textBox_OutNameRoot").Text = "typed";
				UiHelper.WhenShown<FormAppLauncher>(delegate(FormAppLauncher launcher)
				{
					UiHelper.WhenTrue(delegate { return launcher.AppFinished; }, delegate { UiHelper.Click(launcher, "button_Stop"); });
				});
				UiHelper.Click(dialog, "button_Run");
				if (dialog.Visible)
				{
					UiHelper.Click(dialog, "button_Cancel");
				}
			});
			return shown;
		}

		[Test]
		public void NewSequenceSetBecomesShownTree()
		{
			_form = new Form1();
			_form.Show();
			AnswerSequenceSet(Fasta);

			Menu("menuItem_NewSequenceSet").PerformClick();

			string xml = Path.Combine(_dir, "typed.dndxml");
			Assert.AreEqual("ArboDraw " + _dir + "\\typed.dndxml", _form.Text);
			// The typed FASTA, the aligned .afa and the converted .dndxml all appear in the output
			// folder under the name root.
			Assert.IsTrue(File.Exists(Path.Combine(_dir, "typed.fasta")));
			Assert.IsTrue(File.Exists(Path.Combine(_dir, "typed.afa")));
			XmlDocument doc = new XmlDocumentLoader(xml).Doc;
			Assert.AreEqual(3, doc.SelectNodes("//node[@id]").Count);
			Assert.AreEqual(">seqC\r\ngamma", doc.SelectSingleNode("//node[@id='seqC']/annotation").InnerText);
			Assert.IsTrue(Menu("menuItem_Save").Enabled);
		}

		[Test]
		public void FailedMuscleRunKeepsDialogOpen()
		{
			_form = new Form1();
			_form.Show();
			string status = null;
			FormSequenceSet dialog = null;
			UiHelper.WhenShown<FormSequenceSet>(delegate(FormSequenceSet shown)
			{
				dialog = shown;
				UiHelper.WhenShown<FormAppLauncher>(delegate(FormAppLauncher launcher)
				{
					UiHelper.WhenTrue(delegate { return launcher.AppFinished; }, delegate { UiHelper.Click(launcher, "button_Stop"); });
				});
				UiHelper.Find<TextBox>(shown, "textBox_OutPath").Text = _dir;
				// No sequences are typed, so the run must fail. The status label must start with
				// MUSCLE failed while the dialog stays open until Cancel.
				UiHelper.Click(shown, "button_Run");
				status = UiHelper.Find<Label>(shown, "label_Status").Text;
				UiHelper.Click(shown, "button_Cancel");
			});

			Menu("menuItem_NewSequenceSet").PerformClick();

			StringAssert.StartsWith("MUSCLE failed", status);
			Assert.AreEqual(DialogResult.Cancel, dialog.DialogResult);
			Assert.IsFalse(Menu("menuItem_Save").Enabled);
		}

		[Test]
		public void MuscleSettingsAreSavedIntoConfig()
		{
			_form = new Form1();
			_form.Show();
			UiHelper.WhenShown<FormAppSettings>(delegate(FormAppSettings dialog)
			{
				// EditValue from the settings control tests presses Enter in the row's editor, the
				// path that commits a value.
				AppSettingsCtrlTest.EditValue(dialog, "-maxiters", "2");
				UiHelper.Click(dialog, "button_OK");
			});

			Menu("menuItem_Muscle").PerformClick();

			// The edited -maxiters is written under the muscle entry, while -seqtype keeps its
			// stored value and the display properties remain in the same config file.
			AppSettings muscle = new AppSettings(_config, "muscle");
			Assert.AreEqual("2", ((Parameter)muscle.CmdParameters["-maxiters"]).Value);
			Assert.AreEqual("auto", ((Parameter)muscle.CmdParameters["-seqtype"]).Value);
			Assert.IsNotNull(new XmlDocumentLoader(_config).Doc.SelectSingleNode("doc/dnd/properties/font"));
		}

		[Test]
		public void BadTreeFileGivesErrorMessage()
		{
			string bad = Path.Combine(_dir, "bad.dndxml");
			File.WriteAllText(bad, "not a tree");
			string caption = null;
			// The error box handler is queued before Open because the box appears during Open.
			UiHelper.WhenShown<Form>(delegate(Form box)
			{
				caption = box.Text;
				box.Close();
			});

			Open(bad);

			Assert.AreEqual("Error opening file", caption);
			Assert.IsFalse(Menu("menuItem_Save").Enabled);
		}

		/// <summary>
		/// Loads the given file into Doc in its constructor, so asserts can read a saved file in a
		/// single expression.
		/// </summary>
		class XmlDocumentLoader
		{
			public XmlDocument Doc = new XmlDocument();

			public XmlDocumentLoader(string file)
			{
				Doc.Load(file);
			}
		}
	}
}
