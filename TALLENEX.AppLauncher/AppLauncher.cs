using System;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using System.Threading;
using System.Threading.Tasks;

namespace TALLENEX.AppLauncher 
{
	public class ProgressEventArgs: EventArgs 
	{

		// number of steps was performed so far
		public int Steps;
		// total no of steps for the launcer app
		public int TotalNoOfSteps;
		// description of the action which is going to be done
		public string ActionDescription;
		// what was readed during last step from standard output
		public string StdOut;
		// what was readed during last step from standard error
		public string StdError;
		// whether the operation is complete
		public bool IsComplete = false;
		// Error code of the process.
		public int ErrorCode = 0;
		// Exit code of process.
		public int ExitCode;
	}



	/// <summary>
	/// Runs one external process. Whether listeners are attached to Progress when Run starts
	/// decides the mode. With listeners, output is streamed line by line through events. Without
	/// them, Run reads the whole output while it waits, and keeps it for GetStdOut and GetStdError.
	/// </summary>
	public class AppLauncher
	{
		public AppSettings Settings;

		// it is used in the handler ProgressEventArgs which can be assigned
		// to Progress event this delegate then calls the handler in client app
		public delegate void ProgressEventHandler(Object sender, ProgressEventArgs args);

 		/// <summary>
 		/// Raised from the two reader threads as well as from the thread that calls Run, so
 		/// handlers can run concurrently.
 		/// </summary>
 		public event ProgressEventHandler Progress;
				
		// handling of stdin and stdout
		protected Process _process;
		protected ProcessStartInfo _processInfo;
		protected TextReader _stdOut;
		protected TextReader _stdError;
		protected Thread _currentThread;

		// command line parameters for the engine process
		protected string _cmdParameters;
		// Parameters that were passed in ImmediateRunCmd() func
		protected string _immediateRunCmdParameters;
		// this string contains name of the application that will be executed
		protected string _fileName;
		// this is true only when we run the application right after passing 
		// parameters to the ImmediateRunCmd method.
		protected bool _isImmediateRun;
		// Thread that keeps reading standard output in a separate thread
		protected Thread _stdOutReaderThread;
		// Thread that keeps reading standard error in a separate thread
		protected Thread _stdErrorReaderThread;

		protected bool _keepAlive;

		// Command line that was used for starting the process.
		public string CmdLine 
		{
			get 
			{
				if (_isImmediateRun) 
				{
					// The parameter strings already end with a space, so CmdLine carries a
					// trailing space.
					return _fileName + " " + _immediateRunCmdParameters;
				}
				else
				{
					return _fileName + " " + _cmdParameters;
				}
			}
		}

		// it is used as a temp buffer for message we want to get from 
		// StdOut stream. we have to handle 
		// new lines in the message, so not the whole message arrives
		// to StdOut stream in one cycle
		protected string _tBuffer; // temp buffer for stdin and stdout
		
		// Exit code of the process.
		public int ExitCode 
		{
			get 
			{
				return _process.ExitCode;
			}
		}
		
		public AppLauncher() 
		{
		}

		//! Constructor that saves the AppSettings object and fills _fileName and CmdLine from it.
		public AppLauncher(AppSettings settings) 
		{
			Settings = settings;
			UpdateCmdLine();
		}

		//! SetUp method is used by Settings as additional information that should put the engine 
		//! into "runable" state.
		//! If we need different environment from original we should write a code for that 
		//! in overriden virtual method
		public virtual void SetUp() 
		{
			// we dont have parameters, just place to put before run C code
		}

		//! function runs the application itself, it calls predefined SetUp method and builds
		//! the command line from the parameters in Settings.
		public virtual void Run() 
		{
			// We have to wait a while to assure that the thread
			// with AppLauncher from de ImmediateRunCmd for aborting
			// was created, otherwise it passes -1 into Abort and 
			// the thread is not aborted. 
			Thread.Sleep(500);

			// A ThreadAbortException on the thread running Run is caught below, and the process is
			// killed there.
			try 
			{
				// test if given application exists.
				if (!File.Exists(_fileName)) 
				{
					// File.Exists does not search PATH, so _fileName must be a full or relative
					// path. Without listeners, a missing file returns silently.
					if (Progress != null) 
					{
						ProgressEventArgs progress = new ProgressEventArgs();
						progress.StdOut = "!!! The specified application " + _fileName + " does not exist.";
						progress.IsComplete = true;
						progress.ErrorCode = -1;
						Progress(this, progress);
					}
					return;
				}

				if (_isImmediateRun) 
				{
					// When we use ImmediateRunCmd method, we run the application immediately and we 
					// dont want to call SetUp because we pass all Parameters to the method.
					// But we need to set the Process command line anyway.
					_cmdParameters = _immediateRunCmdParameters;
				}
				else
				{
					SetUp();
 
					// Rebuilt on every run from Settings. The order follows Hashtable enumeration,
					// which is not the insertion order.
					_cmdParameters = "";
					if (Settings != null) 
					{
						_fileName = Settings.AppPath;

						foreach (string s in Settings.CmdParameters.Keys) 
						{
							Parameter param = (Parameter) Settings.CmdParameters[s];

							if (param.Type == "file" || param.Type == "dir") 
							{
								// Only "file" and "dir" values are quoted. For example, -i with "a
								// b.txt" and -n with 5 gives: -i "a b.txt" -n 5 followed by a
								// space. A null Type falls to the unquoted branch.
								_cmdParameters += s + " \"" + param.Value + "\" ";
							}
							else
							{
								_cmdParameters += s + " " + param.Value + " ";
							}
						}
					}
				}

				// change the status to be able read from stdout
				_keepAlive = true;

				// Initialize the process and its StartInfo properties.
				_processInfo = new ProcessStartInfo();
				_processInfo.CreateNoWindow = true;
				// UseShellExecute must be false for standard output and error to be redirected.
				_processInfo.UseShellExecute = false;
				// Redirect the output stream of the child process to .NET stream reader.
				_processInfo.RedirectStandardOutput = true;
				_processInfo.RedirectStandardError = true;
				// Set the file name for the process
				_processInfo.FileName = _fileName;
				// Set the command line line for starting the process
				_processInfo.Arguments = _cmdParameters;
				_tBuffer = "";
				// Clean the old object before we run the process again
				if (_process != null)
				{
					_process.Close();
				}
				_process = null;
				// Start the process.
				_process = Process.Start(_processInfo);
				// These readers are kept after the run so GetStdOut, GetStdError and
				// SendProcessEndNotification can read what is left.
				_stdOut = _process.StandardOutput;
				_stdError = _process.StandardError;

				// check if any client want to be notified about progress on the status of the 
				// application which might last long time. Without external progress indicator
				// we would like to know whether something is happening in standard output
				// of the application during execution or it was stalled during some run level.
				if (Progress != null) 
				{
					// Two threads, one per stream. Each stream is read continuously so the child
					// does not block on a full pipe while the other one is being read.
					// Run uses the locals, because Stop may clear the fields meanwhile.
					Thread stdOutReader = _stdOutReaderThread = new Thread(new ThreadStart(StdOutRead));
					stdOutReader.Name = "stdout thread";
					stdOutReader.Start();

					Thread stdErrorReader = _stdErrorReaderThread = new Thread(new ThreadStart(StdErrorRead));
					stdErrorReader.Name = "stderror thread";
					stdErrorReader.Start();

					// wait until the process ends
					while (!_process.HasExited) 
					{
						Thread.Sleep(100);	
					}

					// Wait for the reader threads to finish
					stdOutReader.Join();
					stdErrorReader.Join();

					// send notification to notify that we are at the end...
					// The process is not closed, so ExitCode can still be read after Run.
					SendProcessEndNotification();
				}
				else 
				{
					// otherwise just wait until process ends. Both streams are read meanwhile, so
					// the child does not block on a full pipe, and the readers then hold the text.
					Task<string> stdOutText = _stdOut.ReadToEndAsync();
					Task<string> stdErrorText = _stdError.ReadToEndAsync();
					_process.WaitForExit();	
					_stdOut = new StringReader(stdOutText.Result);
					_stdError = new StringReader(stdErrorText.Result);
				}
			}
			catch (System.Threading.ThreadAbortException) 
			{
				// wait till  process ends
				if (_process != null && !_process.HasExited) 
				{	
					// Kill, then WaitForExit, so that the process has really ended before the
					// readers are aborted.
					_process.Kill();
					_process.WaitForExit();
					_process.Close();
				}

				StopReaders();
			}
		}

		// internal method to concatenate command line based on Settings
		protected void UpdateCmdLine() 
		{
			// This duplicates the command-line building in Run. Keep both in step.
			_cmdParameters = "";
			if (Settings != null) 
			{
				_fileName = Settings.AppPath;

				foreach (string s in Settings.CmdParameters.Keys) 
				{
					Parameter param = (Parameter) Settings.CmdParameters[s];

					if (param.Type == "file" || param.Type == "dir") 
					{
						_cmdParameters += s + " \"" + param.Value + "\" ";
					}
					else
					{
						_cmdParameters += s + " " + param.Value + " ";
					}
				}
			}
		}

		private void Process_Exited(Object sender, EventArgs e) 
		{
		}

		//! Stops all active readers if they are still started.
		protected void StopReaders() 
		{
			if (_stdOutReaderThread != null) 
			{
				if (_stdOutReaderThread.IsAlive) 
				{
					// Join after Abort, so that the field is cleared only once the thread has
					// really stopped.
					_stdOutReaderThread.Abort();
					_stdOutReaderThread.Join();
				}
				
				_stdOutReaderThread = null;
			}

			if (_stdErrorReaderThread != null) 
			{
				if (_stdErrorReaderThread.IsAlive) 
				{
					_stdErrorReaderThread.Abort();
					_stdErrorReaderThread.Join();
				}
				
				_stdErrorReaderThread = null;
			}
		}
		//! Stop() method. It is called from other thread to signal that we want to cancel the 
		//! job what we are doing. All clients should know this way how to stop the operation 
		//! they are currently doing.
		public virtual void Stop() 
		{
			// Requires that Run has started a process, because _process is null before that.
			if (!_process.HasExited)
				_process.Kill();

			StopReaders();
		}

		protected void StdOutRead() 
		{
			string s = "";
			// ReadLine returns null only at the end of the stream, which is when the child closes
			// its output.
			while ((s = _stdOut.ReadLine()) != null)  
			{
				if (Progress != null) 
				{
					ProgressEventArgs progress = new ProgressEventArgs();
					progress.IsComplete = false;
					// ReadLine already strips the line end. Each event then carries exactly one
					// line ending in "\r\n".
					s = s.Replace("\n", "");
					s = s.Replace("\r", "");
					// the reason is that when we to the ReadLine, we put together n characters
					// of the line, but other guys have problems with their implementations :)
					progress.StdOut = s +"\r\n";
					Progress(this, progress);
				}
			}
		}

		protected void StdErrorRead() 
		{
			string s = "";
			while ((s = _stdError.ReadLine()) != null)  
			{
				if (Progress != null) 
				{
					ProgressEventArgs progress = new ProgressEventArgs();
					progress.IsComplete = false;
					s = s.Replace("\n", "");
					s = s.Replace("\r", "");
					// the reason is that when we to the ReadLine, we put together n characters
					// of the line, but other guys have problems with their implementations :)
					progress.StdError = s + "\r\n";
					Progress(this, progress);
				}
			}
		}

		public virtual void AddCmdParameter(string cmdParam, string type, string paramValue) 
		{
			if (Settings == null) 
			{
				Settings = new AppSettings();
			}

			Parameter newParam = new Parameter(cmdParam, type, paramValue);
			// Hashtable.Add throws ArgumentException on a duplicate key, so each switch can be
			// added only once.
			Settings.CmdParameters.Add(cmdParam, newParam);
			// Keeps _fileName and _cmdParameters in step with Settings, so CmdLine is correct
			// before Run.
			UpdateCmdLine();
		}

		public virtual void AddSetupParameter(string setupParam, string type, string paramValue) 
		{
			if (Settings == null) 
			{
				Settings = new AppSettings();
			}

			Parameter newParam = new Parameter(setupParam, type, paramValue);
			Settings.SetUpParameters.Add(setupParam, newParam);
		}

		// we don't want to pass string parameters and modify all parameters when we 
		// want to apply some quick modification, we created this method to avoid that.
		// all quick parameters are added right after application name separated with space	
		public virtual void ImmediateRunCmd(params string[] parameters) 
		{
			// The flag stays set until ClearImmediateRunCmd is called, so every later Run ignores
			// Settings.
			_isImmediateRun = true;

			// application name becomes name of application
			_fileName = parameters[0];

			// start cmdline for the application
			_immediateRunCmdParameters = "";
			for (int i = 1; i < parameters.Length; i++)
				_immediateRunCmdParameters += parameters[i] + " ";
		}

		public virtual void ClearImmediateRunCmd()
		{
			_isImmediateRun = false;
			_immediateRunCmdParameters = "";
		}

	
		//! After running the app, we can get the program output by calling this
		public virtual string GetStdOut() 
		{
			// Without listeners, Run has read the whole output. In event mode, the stream has
			// already been drained.
			return _stdOut.ReadToEnd();
		}

		public virtual string GetStdError()
		{
			return _stdError.ReadToEnd();
		}

		public virtual void Dispose() 
		{
		}

		public virtual void SendProcessEndNotification() 
		{
			// Send notification that we are done and pass out the rest of what we read so far.
			if (Progress != null) 
			{
				ProgressEventArgs progress = new ProgressEventArgs();
				// Get what we have so far from the StdOut file.
				progress.StdOut = _stdOut.ReadToEnd();
				progress.StdError = _stdError.ReadToEnd();
				progress.IsComplete = true;
				progress.ExitCode = _process.ExitCode;
				Progress(this, progress);
			}
		}
	}
}
