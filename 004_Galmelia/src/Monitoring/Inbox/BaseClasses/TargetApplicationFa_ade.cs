/*
 * Starts an external program on demand and tracks its exit, but refuses to start it while a
 * same-named process or any listed incompatible program is running. A single lock guards the
 * running and error flags, which StartTargetApplication, IsTargetApplicationRunning and the Exited
 * handler all share. A nonzero exit code, or a failure to read the exit code, sets the error flag
 * and raises OnError. Once that flag is set, nothing here clears it, so later start requests
 * return without starting anything.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Collections.Generic;
using System.Reflection;

namespace Galmelia.Monitoring.Inbox.BaseClasses
{
	/// <summary>
	/// Summary description for TargetApplicationBase.
	/// </summary>
	public class TargetApplicationFaçade
	{
		private Process m_TargetAppProcess;
		private bool m_IsTargetAppProcessRunning;		
		private bool m_ErrorOccurredInTargetAppProcess;
		private EventHandler	m_OnErrorEvent;
		private string m_Arguments;
		private TraceSource m_TraceSource;
		private IList<string> m_IncompatibleApplications;

		/// <summary>
		/// Serialises the start checks with the exit handler, which the Process class raises on a
		/// thread-pool thread.
		/// </summary>
		private readonly object targetAppLock = new object();

		/// <summary>
		/// constructor so that m_IsTargetAppProcessRunning is set to false
		/// </summary>
		public TargetApplicationFaçade(string fileName)
		{
			m_IsTargetAppProcessRunning = false;
			m_ErrorOccurredInTargetAppProcess = false;

			m_TargetAppProcess = new Process();
			m_TraceSource = Galmelia.Diagnostics.TraceSourceSingleton.GetInstance(Assembly.GetExecutingAssembly().GetName().Name);

			if ( !File.Exists(fileName) )
			{
				throw new FileNotFoundException("The path to target application was not found: " + fileName);
			}

			// set the file name of the process that will be started
			m_TargetAppProcess.StartInfo.FileName = fileName;
			// Without this the Process object does not raise Exited, so the running flag would
			// stay true after the program ends.
			m_TargetAppProcess.EnableRaisingEvents = true;

			m_TargetAppProcess.Exited += new EventHandler(OnTargetApplicationProcessExit);
		}
		
		/// <summary>
		/// constructor so that m_IsTargetAppProcessRunning is set to false
		/// </summary>
		public TargetApplicationFaçade( string fileName, string startupParameters ) : 
		this(fileName)
		{
			m_Arguments = startupParameters;
		}

		public event EventHandler OnError
		{
			add { m_OnErrorEvent += value; }
			remove { m_OnErrorEvent -= value; }
		}

		public virtual bool IsTargetApplicationRunning
		{
			get
			{
				lock ( targetAppLock )
				{
					return m_IsTargetAppProcessRunning;
				}
			}
		}

		public IList<string> IncompatibleApplications
		{
			get
			{
				return m_IncompatibleApplications;
			}
			set
			{
				m_IncompatibleApplications = value;
			}
		}

		/// <summary>
		/// start the target application
		/// </summary>
		public virtual void StartTargetApplication()
		{
			lock ( targetAppLock )
			{
				if (m_IsTargetAppProcessRunning)
				{
					return;
				}

				if (m_ErrorOccurredInTargetAppProcess)
				{
					return;
				}

				// Processes are matched by the executable name without its extension, so for a
				// file name ending in Tool.exe, any running process named Tool blocks the start,
				// whether or not this class started it.
				if ( FindTargetApplicationInRunningProcesses() )
				{
					return;
				}

				// Entries are looked up as process names through Process.GetProcessesByName, so
				// they carry no path or extension; a null list skips this check.
				if ( FindIncompatibleApplicationsInRunningProcesses() )
				{
					return;
				}

				// Arguments are copied only when non-empty; otherwise StartInfo keeps its own
				// default.
				if ( !string.IsNullOrEmpty( m_Arguments ) )
				{
					m_TargetAppProcess.StartInfo.Arguments = m_Arguments;
				}
				m_TargetAppProcess.Start();
				m_TargetAppProcess.PriorityClass = ProcessPriorityClass.Normal;
				m_IsTargetAppProcessRunning = true;
			}
		}

		private bool FindTargetApplicationInRunningProcesses()
		{
			Process currentProcess = Process.GetCurrentProcess();
			string targetAppProcessName = Path.GetFileNameWithoutExtension(m_TargetAppProcess.StartInfo.FileName);
			Process[] sameOldProcesses = Process.GetProcessesByName(targetAppProcessName);
			if (sameOldProcesses.Length > 0)
			{
				return true;
			}

			return false;
		}

		private bool FindIncompatibleApplicationsInRunningProcesses()
		{
			if ( m_IncompatibleApplications == null )
			{
				return false;
			}

			foreach (string incompatibleAppName in m_IncompatibleApplications)
			{
				Process[] incompatibleProcesses = Process.GetProcessesByName(incompatibleAppName);
				if ( incompatibleProcesses.Length > 0)
				{
					return true;
				}
			}

			return false;
		}

		private void OnTargetApplicationProcessExit(Object sender, EventArgs args)
		{
			lock ( targetAppLock )
			{
				try 
				{
					m_IsTargetAppProcessRunning = false;

					// Reading ExitCode can throw when the exit code is unavailable; the catch
					// below treats that the same as a failing exit.
					if (m_TargetAppProcess.ExitCode != 0)
					{						
						m_ErrorOccurredInTargetAppProcess = true;
						// OnError handlers run while the lock is held, so other threads calling
						// StartTargetApplication or IsTargetApplicationRunning wait until every
						// handler returns.
						ThrowErrorEvent();
					}
				}
				catch (Exception) 
				{
					// Something outside of control has happened. 
					// For example the target application exe file was stopped
					m_ErrorOccurredInTargetAppProcess = true;
					ThrowErrorEvent();		
				}
			}
		}

		private void ThrowErrorEvent()
		{
			if (m_OnErrorEvent != null)
			{
				// Handlers receive this façade as the sender and null in place of an EventArgs
				// instance.
				m_OnErrorEvent(this, null);
			}
		}
		
	}
}
