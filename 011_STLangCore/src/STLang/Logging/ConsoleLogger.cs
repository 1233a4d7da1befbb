/*
 * ILogger that writes text straight to the console.
 */
using System;

namespace Jalmenex.STLang.Logging
{
	internal class ConsoleLogger : ILogger
	{
		public void Write(string value) => Console.Write(value);

		public void WriteLine(string value) => Console.WriteLine(value);
	}
}
