// Stand-in for the maker's IXVEVO.Vision.Utils.Logging (ILogger, LoggerEngine, LogItem), written from its caller DBUtility.
using System;

namespace IXVEVO.Vision.Utils.Logging
{
    /// <summary>
    /// @FUNCTION: logged item handed back to the caller
    /// @CLASS: LogItem
    /// </summary>
    public class LogItem
    {
        public int Code { get; set; }

        public string Message { get; set; }

        public int Value { get; set; }
    }

    /// <summary>
    /// @FUNCTION: logger interface
    /// @CLASS: ILogger
    /// </summary>
    public interface ILogger
    {
        LogItem Error(int code, string message, int value);
    }

    /// <summary>
    /// @FUNCTION: logger writing to the standard error
    /// @CLASS: LoggerEngine
    /// </summary>
    public class LoggerEngine : ILogger
    {
        private string _name = "";

        public LoggerEngine(string name)
        {
            _name = name;
        }

        /// <summary>
        /// @function: log an error line (time, logger name, code, message)
        /// @func class: LoggerEngine
        /// @param code, message, value
        /// @return LogItem
        /// @version 1.0.0.1
        /// </summary>
        public LogItem Error(int code, string message, int value)
        {
            Console.Error.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " ERROR " + _name + " " + code.ToString() + " " + message);
            return new LogItem { Code = code, Message = message, Value = value };
        }
    }
}
