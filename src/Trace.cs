using System;

namespace Agilent.Dalvinor.MfgTools.MfgUtils
{
    /// <summary>
    /// Higher values mean more detailed output. Errors and warnings are negative.
    /// </summary>
    public enum LogVerbosityEnum
    {
        DebugHighVerbosity = 2,
        DebugLowVerbosity = 1,
        Info = 0,
        Warning = -1,
        ErrorCondition = -2,
    }

    /// <summary>
    /// Structure for holding information that should be logged in the system.
    /// </summary>
    public struct LogInfo
    {
        /// <summary>
        /// Object that requested the logging, if any.
        /// </summary>
        public Object Requestor;
        /// <summary>
        /// Text containing logging information.
        /// </summary>
        public string Text;
        /// <summary>
        /// Verbosity level that the text should be output under.
        /// </summary>
        public LogVerbosityEnum Verbosity;
        /// <summary>
        /// Expected duration of time of the (then immediately following) operation in seconds.
        /// </summary>
        public double ExpectedDuration_Sec;

        public LogInfo(Object requestor, string text, LogVerbosityEnum verbosity, double expectedDuration_Sec)
        {
            Requestor = requestor;
            Text = text;
            Verbosity = verbosity;
            ExpectedDuration_Sec = expectedDuration_Sec;
        }

        public LogInfo(Object requestor, string text, LogVerbosityEnum verbosity)
        {
            Requestor = requestor;
            Text = text;
            Verbosity = verbosity;
            ExpectedDuration_Sec = Double.NaN;
        }
    }
}
