/*
 * Logging at info, warning and error levels; warnings may carry an exception, and errors take one.
 */
using System;

namespace Briretro.BLL.Services
{
    public interface ILogger
    {
        void Info(string message);
        void Warn(string message);
        void Warn(string message, Exception exception);
        void Error(string message, Exception exception);
    }
}
