/*
 * Checks what LoggingUtils writes through System.Diagnostics.Trace. Record attaches a
 * RecordingListener, runs the logging action and removes the listener in finally, so a throwing
 * call cannot leave it attached for the next test. It then returns what the listener caught. The
 * assertions require each logging call to produce two writes in order: first a LogInfo object,
 * then its text as a line.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Agilent.Dalvinor.MfgTools.MfgUtils;
using Xunit;

// Trace.Listeners is shared by the whole process, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MfgUtils.Tests
{
    public class LoggingUtilsTests
    {
        /// <summary>
        /// Keeps every object and line that Trace hands to it.
        /// </summary>
        private class RecordingListener : TraceListener
        {
            /// <summary>
            /// The "|line" suffix marks WriteLine entries, so the assertions can tell them from
            /// plain Write calls.
            /// </summary>
            public List<object> Written = new List<object>();

            /// <summary>
            /// Overriding this keeps the object itself; the base TraceListener would turn it into
            /// its ToString() text.
            /// </summary>
            public override void Write(object o)
            {
                Written.Add(o);
            }

            public override void Write(string message)
            {
                Written.Add(message);
            }

            public override void WriteLine(string message)
            {
                Written.Add(message + "|line");
            }
        }

        private static List<object> Record(Action log)
        {
            RecordingListener listener = new RecordingListener();
            Trace.Listeners.Add(listener);
            try
            {
                log();
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }
            return listener.Written;
        }

        [Fact]
        public void WritesLogInfoThenTextToTraceListeners()
        {
            object requestor = new object();
            List<object> written = Record(() =>
            {
                LoggingUtils.WriteTextBasedOnVerbosity(requestor, LogVerbosityEnum.Warning, "heating", 2.5);
                // The shorthand overload is expected to leave the requestor null and the duration
                // NaN.
                LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.DebugLowVerbosity, "short");
            });

            Assert.Equal(4, written.Count);
            LogInfo full = Assert.IsType<LogInfo>(written[0]);
            Assert.Same(requestor, full.Requestor);
            Assert.Equal("heating", full.Text);
            Assert.Equal(LogVerbosityEnum.Warning, full.Verbosity);
            Assert.Equal(2.5, full.ExpectedDuration_Sec);
            Assert.Equal("heating|line", written[1]);

            LogInfo shorthand = Assert.IsType<LogInfo>(written[2]);
            Assert.Null(shorthand.Requestor);
            Assert.Equal(LogVerbosityEnum.DebugLowVerbosity, shorthand.Verbosity);
            Assert.True(double.IsNaN(shorthand.ExpectedDuration_Sec));
            Assert.Equal("short|line", written[3]);
        }

        [Fact]
        public void LogErrorMessageNamesTheFunctionAtInfo()
        {
            List<object> written = Record(() => LoggingUtils.logErrorMessage("Tuner::run", "no signal"));

            LogInfo info = Assert.IsType<LogInfo>(written[0]);
            Assert.Equal(LogVerbosityEnum.Info, info.Verbosity);
            // The expected line joins the prefix, the function name, a newline and the message.
            Assert.Equal("Error encountered in: Tuner::run\nno signal|line", written[1]);
        }
    }
}
