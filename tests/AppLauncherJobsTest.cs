/*
 * Runs the process launcher and its XML-backed settings end to end. Settings files written into
 * the test directory are loaded into AppSettings and turned into a command line. The program is
 * then run, and the captured stdout, stderr and exit code are checked. Without a Progress handler
 * the output is read through GetStdOut and GetStdError after Run returns. With a handler, every
 * ProgressEventArgs is collected into _events, and the last one must carry IsComplete and the exit
 * code. The script args_test.sh is fixed by the asserts: each argument on its own line, error line
 * on stderr, exit code 3.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using NUnit.Framework;
using TALLENEX.AppLauncher;
using TALLENEX.AuxCommon;
using ProgressEventArgs = TALLENEX.AppLauncher.ProgressEventArgs;

namespace TreeViewer2.Tests
{
	[TestFixture]
	public class AppLauncherJobsTest
	{
		string _dir;
		/// <summary>
		/// Holds every ProgressEventArgs raised during Run, in arrival order. Adds are made under a
		/// lock on the list itself because the Stop test polls it from a second thread.
		/// </summary>
		ArrayList _events;

		[SetUp]
		public void Init()
		{
			_dir = TestContext.CurrentContext.TestDirectory;
			_events = new ArrayList();
		}

		void OnProgress(object sender, ProgressEventArgs args)
		{
			lock (_events)
			{
				_events.Add(args);
			}
		}

		/// <summary>
		/// Writes one settings entry named args whose AppPath is the given path. It has a
		/// file-typed -i whose value contains a space and an int-typed -n of 5. Every caller
		/// overwrites the same file name.
		/// </summary>
		string WriteSettings(string appPath)
		{
			string file = Path.Combine(_dir, "launch_settings.xml");
			File.WriteAllText(file, "<doc><AppSettings name='args'><AppPath>" + appPath + "</AppPath><CmdParameters>"
				+ "<param><cmd>-i</cmd><type>file</type><value>a b.txt</value></param>"
				+ "<param><cmd>-n</cmd><type>int</type><value>5</value></param>"
				+ "</CmdParameters></AppSettings></doc>");
			return file;
		}

		[Test]
		public void RunFromSettingsFileQuotesFileValues()
		{
			string script = Path.Combine(_dir, "args_test.sh");
			AppLauncher launcher = new AppLauncher(new AppSettings(WriteSettings(script), "args"));
			// A file-typed value is wrapped in double quotes so the space stays inside one
			// argument, and each parameter is followed by a space.
			StringAssert.Contains("-i \"a b.txt\" ", launcher.CmdLine);
			StringAssert.Contains("-n 5 ", launcher.CmdLine);
			StringAssert.StartsWith(script + " ", launcher.CmdLine);

			launcher.Run();

			// Carriage returns are stripped so the split works for both line endings. Each value
			// is the line after its switch, so the quoted a b.txt must arrive as a single
			// argument.
			string[] lines = launcher.GetStdOut().Replace("\r", "").Split('\n');
			int i = Array.IndexOf(lines, "-i");
			Assert.AreEqual("a b.txt", lines[i + 1]);
			Assert.AreEqual("5", lines[Array.IndexOf(lines, "-n") + 1]);
			Assert.AreEqual("error line\r\n", launcher.GetStdError());
			Assert.AreEqual(3, launcher.ExitCode);
		}

		/// <summary>
		/// Each stream gets 200000 bytes, more than a pipe holds at once. If one stream were
		/// drained only after the other, the child would block and Run would not return, which the
		/// Timeout turns into a failure.
		/// </summary>
		[Test, Timeout(30000)]
		public void RunWithoutListenersReadsOutputLargerThanPipe()
		{
			AppLauncher launcher = new AppLauncher();
			// The whole sh -c script is passed as one double-quoted argument, so both head
			// commands reach the shell as a single command string.
			launcher.ImmediateRunCmd("/bin/sh", "-c", "\"head -c 200000 /dev/zero; head -c 200000 /dev/zero >&2\"");

			launcher.Run();

			Assert.AreEqual(200000, launcher.GetStdOut().Length);
			Assert.AreEqual(200000, launcher.GetStdError().Length);
			Assert.AreEqual(0, launcher.ExitCode);
		}

		[Test]
		public void EventModeStreamsLinesAndReportsExitCode()
		{
			AppSettings settings = new AppSettings();
			settings.AppPath = Path.Combine(_dir, "args_test.sh");
			AppLauncher launcher = new AppLauncher(settings);
			launcher.Progress += new AppLauncher.ProgressEventHandler(OnProgress);
			launcher.AddCmdParameter("-x", "int", "7");

			launcher.Run();

			string stdOut = "", stdErr = "";
			// Only the final event may have IsComplete set, which the loop checks by comparing
			// each element with the last one.
			ProgressEventArgs last = (ProgressEventArgs)_events[_events.Count - 1];
			foreach (ProgressEventArgs args in _events)
			{
				stdOut += args.StdOut;
				stdErr += args.StdError;
				Assert.AreEqual(args == last, args.IsComplete);
			}
			// The joined chunks must equal the whole output, so nothing may be dropped or repeated
			// across events. -x 7 comes from AddCmdParameter on settings that started empty.
			Assert.AreEqual("-x\r\n7\r\n", stdOut);
			Assert.AreEqual("error line\r\n", stdErr);
			Assert.AreEqual(3, last.ExitCode);
			// ErrorCode stays 0 while ExitCode is 3: the program's exit status and the launcher's
			// own error are kept apart, and ErrorCode is the one set to -1 when the program does
			// not exist.
			Assert.AreEqual(0, last.ErrorCode);
			Assert.AreEqual(3, launcher.ExitCode);
		}

		[Test]
		public void StopFromAnotherThreadEndsRunWithCompletionEvent()
		{
			AppLauncher launcher = new AppLauncher();
			launcher.Progress += new AppLauncher.ProgressEventHandler(OnProgress);
			launcher.ImmediateRunCmd("/bin/sh", "-c", "\"echo started; exec sleep 30\"");
			// The stopper waits for the first event, the echoed started line, so Stop is called
			// only once the process is running and blocked in sleep. Run meanwhile blocks the test
			// thread.
			Thread stopper = new Thread(delegate()
			{
				while (_events.Count == 0)
				{
					Thread.Sleep(50);
				}
				launcher.Stop();
			});
			stopper.Start();

			launcher.Run();

			stopper.Join();
			ProgressEventArgs last = (ProgressEventArgs)_events[_events.Count - 1];
			// A run ended by Stop still closes with an event marked complete.
			Assert.IsTrue(last.IsComplete);
			Assert.AreEqual(137, last.ExitCode);
		}

		[Test]
		public void MissingProgramGivesErrorEvent()
		{
			AppLauncher launcher = new AppLauncher(new AppSettings(WriteSettings(Path.Combine(_dir, "none.sh")), "args"));
			launcher.Progress += new AppLauncher.ProgressEventHandler(OnProgress);

			launcher.Run();

			// A missing program yields exactly one event: complete, ErrorCode -1, and the message
			// in StdOut rather than StdError.
			Assert.AreEqual(1, _events.Count);
			ProgressEventArgs args = (ProgressEventArgs)_events[0];
			Assert.IsTrue(args.IsComplete);
			Assert.AreEqual(-1, args.ErrorCode);
			StringAssert.Contains("none.sh does not exist", args.StdOut);
		}

		[Test]
		public void SettingsSaveLoadAndUpdateInFile()
		{
			string file = Path.Combine(_dir, "update_settings.xml");
			File.WriteAllText(file, "<doc><AppSettings name='other'><AppPath>x</AppPath></AppSettings>"
				+ "<AppSettings name='tool'><AppPath>old</AppPath><CmdParameters>"
				+ "<param editable='yes'><cmd>-a</cmd><type>list</type><value>1</value><option>fast</option><option>slow</option></param>"
				+ "<param editable='no'><cmd>-b</cmd><value>2</value></param>"
				+ "<param><cmd>-c</cmd><description>c</description></param>"
				+ "</CmdParameters></AppSettings></doc>");

			AppSettings settings = new AppSettings(file, "tool");
			Parameter a = (Parameter)settings.CmdParameters["-a"];
			Assert.IsTrue(a.Editable);
			Assert.AreEqual(new string[] { "fast", "slow" }, a.Options.ToArray());
			Assert.IsFalse(((Parameter)settings.CmdParameters["-b"]).Editable);
			Assert.IsFalse(((Parameter)settings.CmdParameters["-c"]).Editable);
			Assert.AreEqual("c", ((Parameter)settings.CmdParameters["-c"]).Description);

			settings.AppPath = "new";
			settings.CmdParameters.Remove("-b");
			settings.UpdateSettingsToFile(file);

			XmlDocument doc = new XmlDocument();
			doc.Load(file);
			Assert.AreEqual(1, doc.SelectNodes("/doc/AppSettings[@name='tool']").Count);
			Assert.AreEqual("x", doc.SelectSingleNode("/doc/AppSettings[@name='other']/AppPath").InnerText);
			AppSettings reloaded = new AppSettings(file, "tool");
			Assert.AreEqual("new", reloaded.AppPath);
			Assert.IsNull(reloaded.CmdParameters["-b"]);
			Assert.AreEqual(new string[] { "fast", "slow" }, ((Parameter)reloaded.CmdParameters["-a"]).Options.ToArray());
			Assert.AreEqual("1", ((Parameter)reloaded.CmdParameters["-a"]).Value);

			AppSettings missing = new AppSettings(file, "absent");
			Assert.AreEqual("", missing.AppPath);
			Assert.AreEqual(0, missing.CmdParameters.Count);
		}

		[Test]
		public void FormAppLauncherRunsToDone()
		{
			FormAppLauncher form = new FormAppLauncher();
			form.ImmediateRunCmd(Path.Combine(_dir, "args_test.sh"), "hello");
			string output = null;
			// These checks run once AppFinished turns true. The Stop button's caption must then
			// read Done, and clicking it ends the modal loop with OK.
			UiHelper.WhenTrue(delegate { return form.AppFinished; }, delegate
			{
				output = UiHelper.Find<RichTextBox>(form, "textBox_AppOut").Text;
				Assert.AreEqual("Done", UiHelper.Find<Button>(form, "button_Stop").Text);
				UiHelper.Click(form, "button_Stop");
			});

			Assert.AreEqual(DialogResult.OK, form.RunModal());
			StringAssert.Contains("hello", output);
			StringAssert.Contains("error line", output);
			Assert.AreEqual(3, form.ExitCode);
		}

		[Test]
		public void FormAppLauncherClosesOnExitWithOk()
		{
			FormAppLauncher form = new FormAppLauncher();
			// With CloseFormOnAppExit set the form closes by itself when the program ends, so no
			// click is needed, and AppExit hands over the final event.
			form.CloseFormOnAppExit = true;
			ProgressEventArgs exit = null;
			form.AppExit += delegate(object sender, ProgressEventArgs args) { exit = args; };
			form.ImmediateRunCmd(Path.Combine(_dir, "args_test.sh"));

			Assert.AreEqual(DialogResult.OK, form.RunModal());
			Assert.AreEqual(3, exit.ExitCode);
		}

		[Test]
		public void FuncSplitsPathsAndFindsNthNonVoidString()
		{
			Func func = new Func();
			// The path splits at the last separator and the extension at the last dot:
			// C:\dir\a.b.txt gives C:\dir, a.b.txt, a.b and txt. Forward slashes split the same
			// way.
			SplitFNameAndPath split = func.SplitFilePath("C:\\dir\\a.b.txt");
			Assert.AreEqual("C:\\dir", split.Path);
			Assert.AreEqual("a.b.txt", split.FullName);
			Assert.AreEqual("a.b", split.NameRoot);
			Assert.AreEqual("txt", split.Extension);
			split = func.SplitFilePath("/tmp/x/tree.dnd");
			Assert.AreEqual("/tmp/x", split.Path);
			Assert.AreEqual("tree", split.NameRoot);
			// A bare name with no separator throws ArgumentOutOfRangeException instead of
			// returning an empty path.
			Assert.Throws<ArgumentOutOfRangeException>(delegate { func.SplitFilePath("tree.dnd"); });

			// The index counts only non-empty strings, starting at 0. In "", "a", "", "b" index 1
			// skips the blanks to b. With a single non-empty entry, index 1 gives an empty string.
			Assert.AreEqual("b", func.ReturnNthNonVoidString(new string[] { "", "a", "", "b" }, 1));
			Assert.AreEqual("", func.ReturnNthNonVoidString(new string[] { "", "a" }, 1));
		}
	}
}
