/*
 * Exercises ProcessManager with shell scripts that record their working directory and arguments,
 * then keep running. WaitFor polls so assertions tolerate process start and exit delays. The tests
 * check that a bare script name runs from the library's folder and stops, that two managers leave
 * one process, and which failures print to the console.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace ProcessManagerIA.Tests
{
	public class ProcessManagerTests
	{
		//---------------------------------------------------------------------
		private static string WriteScript(string folder, string name)
		{
			string path = Path.Combine(folder, name);
			// The script writes its working directory and arguments to its own path plus .out,
			// then sleeps one second at a time for about a minute so it stays alive until stopped.
			File.WriteAllText(path, "#!/bin/sh\necho \"$(pwd) $@\" >$0.out\nfor i in $(seq 60); do sleep 1; done\n");
			File.SetUnixFileMode(path, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
			return path;
		}

		//---------------------------------------------------------------------
		private static bool WaitFor(Func<bool> condition)
		{
			// Checks up to 100 times at 100 ms intervals, about ten seconds, and the final call
			// reports whether the condition ended up true.
			for (int attempt = 0; attempt < 100 && !condition(); attempt++)
			{
				Thread.Sleep(100);
			}
			return condition();
		}

		//---------------------------------------------------------------------
		[Fact]
		public void StartsBesideLibraryAndStops()
		{
			string folder = Path.GetDirectoryName(typeof(ProcessManager).Assembly.Location);
			string output = WriteScript(folder, "pmStartStop") + ".out";
			File.Delete(output);
			// With the current directory moved to the temp folder, the output can only match
			// folder if the script ran in the library's folder.
			Directory.SetCurrentDirectory(Path.GetTempPath());
			ProcessManager processManager = new ProcessManager();
			processManager.StartProcess("pmStartStop", "one two", false, true);
			Assert.True(WaitFor(() => File.Exists(output) && File.ReadAllText(output) != ""));
			Assert.Equal(folder + " one two\n", File.ReadAllText(output));
			processManager.StopProcess();
			Assert.True(WaitFor(() => Process.GetProcessesByName("pmStartStop").Length == 0));
		}

		//---------------------------------------------------------------------
		[Fact]
		public void KeepsOneInstance()
		{
			string path = WriteScript(Path.GetTempPath(), "pmOneInstance");
			ProcessManager first = new ProcessManager();
			ProcessManager second = new ProcessManager();
			first.StartProcess(path, "", false, false);
			second.StartProcess(path, "", false, false);
			Assert.Single(Process.GetProcessesByName("pmOneInstance"));
			second.Dispose();
			Assert.True(WaitFor(() => Process.GetProcessesByName("pmOneInstance").Length == 0));
		}

		//---------------------------------------------------------------------
		[Fact]
		public void IgnoresMissingPathAndReportsUnrunnableFile()
		{
			StringWriter console = new StringWriter();
			Console.SetOut(console);
			ProcessManager processManager = new ProcessManager();
			processManager.StartProcess("/no/such/program", "", false, true);
			processManager.StopProcess();
			Assert.Equal("", console.ToString());
			string path = WriteScript(Path.GetTempPath(), "pmUnrunnable");
			// Dropping the execute bit leaves the file present but unrunnable.
			File.SetUnixFileMode(path, UnixFileMode.UserRead | UnixFileMode.UserWrite);
			processManager.StartProcess(path, "", false, true);
			Assert.StartsWith("File path error: ", console.ToString());
		}
	}
}
