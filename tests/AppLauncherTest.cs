/*
 * Two NUnit fixtures. The first saves an AppSettings to an XML file and loads it back, checking
 * that the path and parameter values survive the round trip. The second runs batch files from the
 * working directory through AppLauncher, once reading GetStdOut after Run and once collecting
 * StdOut through a Progress handler. The expected lines depend on what those batch files print.
 */
using System;
using System.Windows.Forms;

using NUnit.Framework;

namespace TALLENEX.AppLauncher 
{
	// Test fixture for AppSettings
	[TestFixture]
	public class AppSettingsTest
	{
		public AppSettings Settings;

		[SetUp]
		public void Init()
		{
			Settings = new AppSettings();
			Settings.AppName = "psiblast";
		}

		[TearDown]
		public void TearDown()
		{
			Settings = null;
		}

		[Test]
		public void TestSave()
		{
			Settings.AppPath = "test_appPath";
			Settings.SetUpParameters.Add("g", new Parameter("g", "", "5"));
			Settings.CmdParameters.Add("-f", new Parameter("-f", "", "10"));
			// An empty value is written as an empty value element, and loading reads its InnerText
			// back as "", not null.
			Settings.CmdParameters.Add("-c", new Parameter("-c", "", ""));

			Settings.SaveToFile("AppSettingsSave.xml");
		}

		[Test]
		public void TestLoad()
		{
			// Writes the file through TestSave first; loading clears the settings before reading it.
			TestSave();
			Settings.LoadFromFile("AppSettingsSave.xml");
			Assert.AreEqual("test_appPath", Settings.AppPath);
			Assert.AreEqual("5", ((Parameter) Settings.SetUpParameters["g"]).Value);
			Assert.AreEqual("10", ((Parameter) Settings.CmdParameters["-f"]).Value);
			Assert.AreEqual("", ((Parameter) Settings.CmdParameters["-c"]).Value);
			// The Hashtable indexer returns null for a missing key instead of throwing.
			Assert.AreEqual(null, Settings.CmdParameters["-a"]);

		}

	}
	// Test fixture for AppLauncher and ProgressEventArgs
	[TestFixture]
	public class AppLauncherTest 
	{
		
		protected AppLauncher _launcher;
		public string _stdOutFromEvent;
		protected int OnProgressCalls;
		
		[SetUp]
		public void Init() 
		{
			_stdOutFromEvent = "";
			_launcher = new AppLauncher();
		}

		[TearDown]
		public void TearDown() 
		{
			_launcher = null;
		}
		
		[Test]
		public void TestNoProgressDirCmd() 
		{
			_launcher.ImmediateRunCmd(new string[] {"dir_test.bat"});
			_launcher.Run();

			string s = _launcher.GetStdOut();
			String[] contents = s.Split('\n');
			Assert.AreEqual(" Volume in drive C has no label.\r", contents[2]);
		}

		[Test]
		public void TestProgressDirCmd() 
		{
			_stdOutFromEvent = "";
			_launcher.Progress += new AppLauncher.ProgressEventHandler(OnLauncherProgress);

			_launcher.ImmediateRunCmd(new string[] {"dir_test.bat"});
			_launcher.Run();
			
			String[] contents = _stdOutFromEvent.Split('\n');

			// Each event's text ends in "\r\n", and the handler appends '\n'. Splitting on '\n'
			// therefore puts an empty entry after every line, so the line at index 2 in the plain
			// run appears here at index 4, still ending in "\r".
			Assert.AreEqual(" Volume in drive C has no label.\r", contents[4]);
		}

		[Test]
		public void TestNoProgressPing() 
		{
			_launcher = new AppLauncher();
			_launcher.ImmediateRunCmd(new string[] {"ping_test.bat"});
			_launcher.Run();

			string s = _launcher.GetStdOut();
			String[] contents = s.Split('\n');
			Assert.AreEqual(true, contents[3].StartsWith("Pinging "));

		}

		[Test]
		public void TestProgressPing() 
		{
			_stdOutFromEvent = "";
			_launcher.Progress += new AppLauncher.ProgressEventHandler(OnLauncherProgress);

			_launcher.ImmediateRunCmd(new string[] {"ping_test.bat"});
			_launcher.Run();
			
			_stdOutFromEvent = _stdOutFromEvent.Replace("\r","");
			String[] contents = _stdOutFromEvent.Split('\n');

			// With "\r" removed, each event adds the line plus two newlines, so output lines sit
			// at even indexes with empty entries between them.
			Assert.AreEqual(true, contents[8].StartsWith("Pinging "));
		}

		public void OnLauncherProgress(Object sender, ProgressEventArgs args) 
		{
			OnProgressCalls++;
			// Both reader threads call this handler. Stderr events leave StdOut null, which
			// concatenates as empty, so each stderr line still adds a newline.
			_stdOutFromEvent += args.StdOut + '\n';
		}
			
	}

}
