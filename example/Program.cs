// The instrument here is a simulated stand-in: the setting delegate stores a variable, and the
// readings are computed from it, a straight line for minimizeOffset and a curve with a peak for
// findMinMax.
using System;
using Agilent.Dalvinor.MfgTools.MfgUtils;

namespace Example
{
    public class Program
    {
        private static double mInstrumentSetting = 0.0;

        public static void Main()
        {
            Setting setting = new Setting(delegate (double value) { mInstrumentSetting = value; }, -50.0, 50.0, 0.01);

            // Bring the reading 2.5 * setting + 3 to 10 within 0.05, with the slope not yet known.
            Meas line = new Meas(delegate () { return 2.5 * mInstrumentSetting + 3.0; });
            MinimizeOffsetIteration offset = new MinimizeOffsetIteration("Offset", setting, line, 0.0, 0.0, 10.0, 0.05, 0.0, 35);
            int numIterations;
            int errorFlag;
            bool done = IterationRoutines.minimizeOffset(offset, out numIterations, out errorFlag);
            Console.WriteLine("minimizeOffset returned {0}: setting {1:g6}, reading {2:g6}, slope {3:g6}, iterations {4}, error flag {5}",
                done, offset.SettingValue, offset.MeasValue, offset.Slope, numIterations, errorFlag);

            // Find the peak of the reading 20 - (setting - 12)^2.
            Meas peak = new Meas(delegate () { return 20.0 - Math.Pow(mInstrumentSetting - 12.0, 2); });
            FindMinMaxIteration maximum = new FindMinMaxIteration("Peak", setting, peak, 0.0, 0.0, 0.01, 100, true);
            done = IterationRoutines.findMinMax(maximum, out numIterations, out errorFlag);
            Console.WriteLine("findMinMax returned {0}: setting {1:g6}, reading {2:g6}, iterations {3}, error flag {4}",
                done, maximum.SettingValue, maximum.MeasValue, numIterations, errorFlag);
        }
    }
}
