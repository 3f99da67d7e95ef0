/*
 * Starts the program named by the first argument with the rest joined by spaces, then disposes the
 * manager after Enter is pressed.
 */
using System;
using System.Linq;

namespace ProcessManagerIA.Example
{
	public class Program
	{
		//---------------------------------------------------------------------
		public static void Main(string[] arguments)
		{
			ProcessManager processManager = new ProcessManager();
			processManager.StartProcess(arguments[0], string.Join(" ", arguments.Skip(1)), true, false);
			Console.WriteLine("Press Enter to stop the program.");
			Console.ReadLine();
			processManager.Dispose();
		}
	}
}
