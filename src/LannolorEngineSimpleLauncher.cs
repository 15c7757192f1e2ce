/*
 * Runs a command-line engine as a child process, or attaches to a running one by ProcessID, and
 * watches it from a worker thread. Start launches EngineRunning on a new thread. That thread
 * starts the executable from the installation's bin folder with the setup file name as its last
 * argument and raises SimStart. It then polls the .log and ._spi_ files next to the setup file,
 * forwarding new lines through EngineRTInfoCB. After the process exits it forwards any remaining
 * lines, raises SimEnd and deletes the ._kill_ and ._spi_ files. End, Suspend and Resume act on
 * the process the worker holds, and both events are raised on the worker thread.
 */
using System;
using System.IO;
using System.Threading;
using System.Diagnostics;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using LANNOLOR.DHIfl;

namespace LANNOLOR.TriangleMesh.Data
{
	public class LannolorEngineSimpleLauncher
	{
		/// <summary>
		/// Set by the worker thread and read by the other members, each of which treats null as no
		/// engine.
		/// </summary>
		private Process _EngineProcess;
		private Thread _EngineControlthread;
		public string SetupFilePath { get; set; }
		public string Engine { get; set; }
		/// <summary>
		/// -1 means the next run starts a new process; any other value makes it attach to that
		/// process instead.
		/// </summary>
		public int ProcessID { get; set; }
		public int UpdateFrequencyMilliSeconds { get; set; }
		public bool IsEngineSuspend { get; set; }
		public List<string> ExtraArguments { get; private set; }
		
		/// <summary>
		/// Maps the priority class to a number from 1 (Idle) to 6 (RealTime). With no process the
		/// getter returns 3. Setting a value outside 1–6, or setting it with no process, does
		/// nothing.
		/// </summary>
		public int PrcPriority {
			get {
				if (_EngineProcess == null)
					return 3;
				int i = 1;
				switch(_EngineProcess.PriorityClass)
				{
					case ProcessPriorityClass.Idle:
						i = 1;
						break;
					case ProcessPriorityClass.BelowNormal:
						i = 2;
						break;
					case ProcessPriorityClass.Normal:
						i = 3;
						break;
					case ProcessPriorityClass.AboveNormal:
						i = 4;
						break;
					case ProcessPriorityClass.High:
						i = 5;
						break;
					case ProcessPriorityClass.RealTime:
						i = 6;
						break;
				}
				return i;
			}
			set {
				 if (_EngineProcess == null)
					 return;
				 int priority = value;
				 switch (priority)
				 {
					 case 1:
						 _EngineProcess.PriorityClass = ProcessPriorityClass.Idle;
						 break;
					 case 2:
						 _EngineProcess.PriorityClass = ProcessPriorityClass.BelowNormal;
						 break;
					 case 3:
						 _EngineProcess.PriorityClass = ProcessPriorityClass.Normal;
						 break;
					 case 4:
						 _EngineProcess.PriorityClass = ProcessPriorityClass.AboveNormal;
						 break;
					 case 5:
						 _EngineProcess.PriorityClass = ProcessPriorityClass.High;
						 break;
					 case 6:
						 _EngineProcess.PriorityClass = ProcessPriorityClass.RealTime;
						 break;
				 }
			}
		}

		
		/// <summary>
		/// False while suspended as well as when no process is alive; Resume relies on this to skip
		/// an engine that is not suspended.
		/// </summary>
		public bool IsEngineRunning
		{
			get
			{
				if ((_EngineProcess == null) || (_EngineProcess.HasExited))
					return false;
				return !IsEngineSuspend;
			}
		}
		/// <summary>
		/// Also true before any process has been started.
		/// </summary>
		public bool IsEngineExit
		{
			get 
			{
				if (_EngineProcess == null)
					return true;
				return _EngineProcess.HasExited;
			}
		}
		
		public enum EngineRTInfoType
		{
			LogUpdate,
			ProgreUpdate
		};
		public delegate void EngineRTInfoCBDelegate(EngineRTInfoType type, string[] sa);
		public event EngineRTInfoCBDelegate EngineRTInfoCB;

		public enum EngineStatusType
		{
			SimStart,
			SimEnd
		};
		public delegate void EngineStatusCBDelegate(EngineStatusType type);
		public event EngineStatusCBDelegate EngineStatusCB;

		/// <summary>
		/// Win32 thread access rights passed to OpenThread; Suspend and Resume request
		/// SUSPEND_RESUME.
		/// </summary>
		[Flags]
		public enum ThreadAccess : int
		{
			TERMINATE = (0x0001) ,
			SUSPEND_RESUME = (0x0002) ,
			GET_CONTEXT = (0x0008) ,
			SET_CONTEXT = (0x0010) ,
			SET_INFORMATION = (0x0020) ,
			QUERY_INFORMATION = (0x0040) ,
			SET_THREAD_TOKEN = (0x0080),
			IMPERSONATE = (0x0100),
			DIRECT_IMPERSONATION = (0x0200)
		}
		[DllImport("kernel32.dll")]
		private static extern IntPtr OpenThread(ThreadAccess dwDesiredAccess, bool bInheritHandle, uint dwThreadId);
		[DllImport("kernel32.dll")]
		private static extern uint SuspendThread(IntPtr hThread);
		[DllImport("kernel32.dll")]
		private static extern int ResumeThread(IntPtr hThread);
		[DllImport("kernel32.dll")]
		private static extern bool CloseHandle(IntPtr hObject);
		
		/// <summary>
		/// Only stores the settings; no process starts until Start is called.
		/// </summary>
		public LannolorEngineSimpleLauncher(string setupfile, string engine)
		{
			SetupFilePath = setupfile;
			Engine = engine;
			ProcessID = -1;
			UpdateFrequencyMilliSeconds = 300;
			_EngineProcess = null;
			_EngineControlthread = null;
			IsEngineSuspend = false;
			ExtraArguments = new List<string>();
		}
		
		/// <summary>
		/// Does nothing if the setup file is missing. A previous process is killed, not soft-ended,
		/// and its worker finishes before the new run starts.
		/// </summary>
		public void Start()
		{
			if (File.Exists(SetupFilePath))
			{
				if (_EngineProcess != null)
				{
					End(false);
					// The previous worker reports the end of its run before the process is closed.
					if (_EngineControlthread != Thread.CurrentThread)
						_EngineControlthread.Join();
					_EngineProcess.Close();
				}
                    _EngineControlthread = new Thread(new ThreadStart(EngineRunning));
                    _EngineControlthread.Start();
			}
		}
		/// <summary>
		/// An abort before the process exits skips SimEnd and leaves the engine process running.
		/// </summary>
		public void StopMonitor()
		{
			if (_EngineControlthread == null)
					return;
			if (_EngineControlthread.ThreadState != System.Threading.ThreadState.Stopped)
			{
				_EngineControlthread.Abort();
				_EngineControlthread.Join();
			}
		}
		/// <summary>
		/// A soft end only creates the ._kill_ file next to the setup file for the engine to see; a
		/// hard end kills the process. Once the process has exited, neither does anything.
		/// </summary>
		public void End(bool bSoftEnd)
		{
			if (_EngineProcess == null || (_EngineProcess.HasExited))
				return;
			if (bSoftEnd)
			{
				//Create a file so the engine knows we want to stop
				FileStream fsEW = new FileStream(Path.ChangeExtension(SetupFilePath, "._kill_"), FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
				fsEW.Close();
			}
			else
			{
				_EngineProcess.Kill();
				return;
			}
		}
		/// <summary>
		/// Suspends every engine thread. Calling it again while suspended does nothing; with no live
		/// process it clears IsEngineSuspend instead of suspending.
		/// </summary>
		public void Suspend()
		{
			if ((_EngineProcess == null) || (_EngineProcess.HasExited) || IsEngineSuspend)
			{ 
				IsEngineSuspend = IsEngineSuspend && !IsEngineExit;
				return;
			}
			
			IsEngineSuspend = true;
			foreach (ProcessThread oT in _EngineProcess.Threads)
			{
				// Each thread is opened with suspend/resume rights only, and its handle is closed
				// right after; a thread that cannot be opened is skipped.
				IntPtr pOpenThread = OpenThread(LannolorEngineSimpleLauncher.ThreadAccess.SUSPEND_RESUME, false, (uint)oT.Id);
				if (pOpenThread != IntPtr.Zero)
				{
					// SuspendThread reports failure as uint.MaxValue. Any one failure clears the
					// flag, even if other threads were suspended.
					if (LannolorEngineSimpleLauncher.SuspendThread(pOpenThread) == uint.MaxValue)
						IsEngineSuspend = false;
					CloseHandle(pOpenThread);
				}
			}
		}
		public void Resume()
		{
			// Goes on only for a suspended live engine, since IsEngineRunning is true exactly when
			// a live process is not flagged as suspended.
			if ((_EngineProcess == null) || (_EngineProcess.HasExited) || IsEngineRunning)
				return;
			
			IsEngineSuspend = false;
			foreach (ProcessThread oT in _EngineProcess.Threads)
			{
				IntPtr pOpenThread = OpenThread(LannolorEngineSimpleLauncher.ThreadAccess.SUSPEND_RESUME, false, (uint)oT.Id);
				if (pOpenThread != IntPtr.Zero)
				{
					// ResumeThread returns -1 on failure, which marks the engine as suspended
					// again.
					if (LannolorEngineSimpleLauncher.ResumeThread(pOpenThread) < 0)
						IsEngineSuspend = true;
					CloseHandle(pOpenThread);
				}
			}
		}
		
		private void EngineRunning()
		{
			// Cleared first, so members called during startup see no engine.
			_EngineProcess = null;
			FileMonitor oLogFile = null;
			FileMonitor oProgressFile = null;
			try
			{
				string sSetupFile = SetupFilePath;
				//Create the process
				if (ProcessID == -1)
				{
					// The executable is looked up in the bin folder under the installation root,
					// not on the search path.
					string sRoot = LANNOLORConfigFiles.GetInstallationRoot();
					string sBin = Path.Combine(sRoot, "bin");
					string sEngExeFull = Path.Combine(sBin, Engine);
		
					// Extra arguments are joined with trailing spaces and placed before the quoted
					// setup file name. For example, arguments a and b with setup file run.input
					// give: a b  "run.input".
					string sExtraArg = string.Empty;
					if (ExtraArguments.Count > 0)
					{
						foreach (string sa in ExtraArguments)
						{
							sExtraArg += sa + " ";
						}
					}
					
					// add extra arguements and input filename
					ProcessStartInfo oNfo = new ProcessStartInfo()
					{
						CreateNoWindow = true,
						UseShellExecute = false,
						FileName = sEngExeFull, 
						Arguments = sExtraArg + " \"" + Path.GetFileName(sSetupFile) + "\"",
						WorkingDirectory = Directory.GetParent(sSetupFile).FullName
                    };

					//Delete old log files
					File.Delete(Path.ChangeExtension(sSetupFile, ".log"));
					// The old log, progress and kill files are removed first, so the monitors read
					// only this run's output and no earlier stop request remains.
					File.Delete(Path.ChangeExtension(sSetupFile, "._spi_"));
					File.Delete(Path.ChangeExtension(sSetupFile, "._kill_"));

                    _EngineProcess = Process.Start(oNfo);
				}
				else
					_EngineProcess = Process.GetProcessById(ProcessID);

				// Process.Start can return null when no new process is started; then no event is
				// raised.
				if (_EngineProcess == null)
					return;

				ProcessID = _EngineProcess.Id;

				if (EngineStatusCB != null)
					EngineStatusCB(EngineStatusType.SimStart);

				string[] rslt = new string[0];

				oLogFile = new FileMonitor(Path.ChangeExtension(sSetupFile, ".log"));
				oProgressFile = new FileMonitor(Path.ChangeExtension(sSetupFile, "._spi_"));

				// Each pass reads what the engine has added since the last pass, then waits up to
				// UpdateFrequencyMilliSeconds for it to exit. The reads after the loop pick up
				// lines written during the last interval.
				do 
				{
					rslt = oLogFile.ReadFile();
                    if (rslt.Length > 0)
                        if (EngineRTInfoCB != null)
                            EngineRTInfoCB(EngineRTInfoType.LogUpdate, rslt);
					
					rslt = oProgressFile.ReadFile();
					if (rslt.Length > 0)
                        if (EngineRTInfoCB != null)
                            EngineRTInfoCB(EngineRTInfoType.ProgreUpdate, rslt);
				} 
				while (! _EngineProcess.WaitForExit(UpdateFrequencyMilliSeconds));

				rslt = oLogFile.ReadFile();
                if (rslt.Length > 0)
                    if (EngineRTInfoCB != null)
                        EngineRTInfoCB(EngineRTInfoType.LogUpdate, rslt);
				
				rslt = oProgressFile.ReadFile();
				if (rslt.Length > 0)
                    if (EngineRTInfoCB != null)
                        EngineRTInfoCB(EngineRTInfoType.ProgreUpdate, rslt);

                if (EngineStatusCB != null)
                    EngineStatusCB(EngineStatusType.SimEnd);

                File.Delete(Path.ChangeExtension(sSetupFile, "._kill_"));
			}
			catch (Exception x)
			{
				// A thread abort ends the worker without rethrowing here; any other exception is
				// rethrown out of the worker thread.
				if ((x as ThreadAbortException) == null)
				{
					throw;
				}
			}
			finally
			{
			    //These two statements are ESSENTIAL. It releases the handle on the file(s). 
				//The engine cannot write to the file if they are still opened from here.
				if (oLogFile != null && oProgressFile != null)
				{
					oLogFile.CloseFile();
					oProgressFile.CloseFile();
					// The reset makes the next Start launch a new process rather than attach to
					// the one that just ended.
					ProcessID = -1;
				}
			}
			//Delete progress files
			try 
			{
				// A failed delete is ignored.
				File.Delete(Path.ChangeExtension(SetupFilePath, "._spi_"));
			}
			catch
			{}
		}
	}
}
