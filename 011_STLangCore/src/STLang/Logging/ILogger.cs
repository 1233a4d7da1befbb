/*
 * Declares a sink for text values, written with or without a line end.
 */
namespace Jalmenex.STLang.Logging
{
	public interface ILogger
	{
		void Write(string value);

		void WriteLine(string value);
	}
}
