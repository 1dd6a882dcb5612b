using System;
namespace SaveParser
{
	// Reports a problem and returns; the caller goes on. The editor points Report at a message box.
	public static class Debug
	{
		public static Action<string> Report { get; set; } = Console.Error.WriteLine;

		public static void Bug(string message)
		{
			Report(message);
		}
	}
}
