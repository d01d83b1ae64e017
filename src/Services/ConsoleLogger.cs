/*
 * ILogger that writes every message to standard output behind a fixed-width level prefix. An
 * exception follows on the next line in its ToString form, which includes its stack trace.
 */
using System;

namespace Briretro.BLL.Services
{
    public class ConsoleLogger : ILogger
    {
        public void Info(string message)
        {
            Console.WriteLine("INFO  " + message);
        }

        public void Warn(string message)
        {
            Console.WriteLine("WARN  " + message);
        }

        public void Warn(string message, Exception exception)
        {
            Console.WriteLine("WARN  " + message + Environment.NewLine + exception);
        }

        public void Error(string message, Exception exception)
        {
            Console.WriteLine("ERROR " + message + Environment.NewLine + exception);
        }
    }
}
