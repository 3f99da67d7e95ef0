/*
 * Resolves an executable path and starts it without the shell, keeping the process in a field. The
 * path is tried first against the current directory and then against the running assembly's
 * folder; if neither names an existing file, nothing happens. When multiple instances are not
 * allowed, a running process with the same file name is adopted instead of starting a new one.
 * StopProcess and Dispose kill the held process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace ProcessManagerIA
{
	public class ProcessManager
	{
		/// <summary>
		/// Null until StartProcess either starts or adopts a process, so StopProcess does nothing
		/// before that.
		/// </summary>
		private Process m_refProcess;

		//---------------------------------------------------------------------
		public void StartProcess(string processFilepath, string arguments, bool createWindow, bool allowMultipleInstances)
		{
			// Find process absolute path
			string processAbsoluteFilepath = "";
			try
			{
				processAbsoluteFilepath = Path.GetFullPath(processFilepath);

				if (!File.Exists(processAbsoluteFilepath))
				{
					processAbsoluteFilepath = "";
				}
			}
			catch (Exception)
			{
				// Invalid path
			}

			// Fallback: for "tools\a.exe", this looks for the file inside the folder that holds
			// the executing assembly.
			if (processAbsoluteFilepath == "")
			{
				try
				{
					processAbsoluteFilepath = Path.GetFullPath(Path.Combine(
						Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
						processFilepath));
					if (!File.Exists(processAbsoluteFilepath))
					{
						processAbsoluteFilepath = "";
					}
				}
				catch (Exception)
				{
					// Invalid path
				}
			}

			if (processAbsoluteFilepath == "")
			{
				// Process path not valid
				return;
			}

			// Start process
			try
			{
				string processName = Path.GetFileNameWithoutExtension(processAbsoluteFilepath);
				string processDirectory = Path.GetDirectoryName(processAbsoluteFilepath);

				// Check if process single or multiple
				if (!allowMultipleInstances)
				{
					// Processes are matched by file name without extension, so one with the same
					// name from any folder counts as running.
					Process[] otherProcesses = Process.GetProcessesByName(processName);

					// Process is already running
					if (otherProcesses.Length > 0)
					{
						// An adopted process is also killed by StopProcess, even though it was not
						// started here.
						m_refProcess = otherProcesses[0];
						return;
					}
				}

				// Start process
				m_refProcess = new Process();
				// CreateNoWindow only takes effect when the shell is not used.
				m_refProcess.StartInfo.UseShellExecute = false;
				m_refProcess.StartInfo.FileName = processAbsoluteFilepath;
				m_refProcess.StartInfo.CreateNoWindow = !createWindow;
				m_refProcess.StartInfo.WorkingDirectory = processDirectory;
				m_refProcess.StartInfo.Arguments = arguments;
				m_refProcess.Start();
			}
			catch (Exception exception)
			{
				Console.WriteLine("File path error: " + exception.Message);
			}

		}

		//---------------------------------------------------------------------
		public void StopProcess()
		{
			if (m_refProcess != null)
			{
				try
				{
					m_refProcess.Kill();
				}
				catch (Exception exception)
				{
					Console.WriteLine("Error in killing process: " + exception.Message);
				}
			}
		}

		//---------------------------------------------------------------------
		public void Dispose()
		{
			StopProcess();
		}
	}
}
