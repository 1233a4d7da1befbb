/*
 * ILogger that discards all text; Instace is a shared ready-made instance.
 */
namespace Jalmenex.STLang.Logging
{
	public class EmptyLogger : ILogger
	{
		public static ILogger Instace { get; } = new EmptyLogger();

		public void Write(string value)
		{

		}

		public void WriteLine(string value)
		{

		}
	}
}
