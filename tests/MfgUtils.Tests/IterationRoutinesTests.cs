/*
 * Drives minimizeOffset and findMinMax against instruments simulated in this class. NewSetting's
 * delegate stores each applied value in mInstrumentSetting, and NewMeas computes the reading from
 * that field, so every measurement follows the latest setting sent. The offset tests share a line
 * of slope 3.3 and intercept 1.7, with limits of ±100 and a resolution of 0.01, while the min/max
 * tests use parabolas with a known vertex. Each test checks the return value, the out parameters,
 * the fields of the iteration object and, where useful, the simulated field itself.
 */
using System;
using Agilent.Dalvinor.MfgTools.MfgUtils;
using Xunit;

namespace MfgUtils.Tests
{
    /// <summary>
    /// Runs the routines on an instrument simulated here: the setting delegate stores the value and
    /// the reading is computed from it.
    /// </summary>
    public class IterationRoutinesTests
    {
        /// <summary>
        /// Starting at NaN makes any reading taken before a setting is applied come out as NaN
        /// instead of a plausible number.
        /// </summary>
        private double mInstrumentSetting = double.NaN;

        private Setting NewSetting(double lowerLimit, double upperLimit, double resolution)
        {
            return new Setting(value => mInstrumentSetting = value, lowerLimit, upperLimit, resolution);
        }

        private Meas NewMeas(Func<double, double> reading)
        {
            return new Meas(() => reading(mInstrumentSetting));
        }

        /// <summary>
        /// A slope of 0.0 is the unknown case; the known case passes 1/3.3, the setting change per
        /// unit of reading.
        /// </summary>
        private MinimizeOffsetIteration NewOffsetIteration(double desiredMeas, double slope)
        {
            // reading = 3.3 * setting + 1.7
            return new MinimizeOffsetIteration("offset", NewSetting(-100.0, 100.0, 0.01),
                NewMeas(s => 3.3 * s + 1.7), 0.0, 0.0, desiredMeas, 0.05, slope, 35);
        }

        [Fact]
        public void MinimizeOffsetBringsTheReadingToTheTarget()
        {
            // A target of 25 needs a setting of (25 − 1.7) / 3.3 ≈ 7.0606; at 0.01 steps, 7.06
            // gives 24.998 and 7.07 gives 25.031, and both lie within 0.05.
            MinimizeOffsetIteration iteration = NewOffsetIteration(25.0, 0.0);
            int numIterations;
            int errorFlag;

            Assert.True(IterationRoutines.minimizeOffset(iteration, out numIterations, out errorFlag));

            Assert.Equal(0, errorFlag);
            Assert.Equal(0, iteration.ErrorFlag);
            Assert.Equal(numIterations, iteration.NumIterations);
            Assert.InRange(iteration.MeasValue, 24.95, 25.05);
            // Checks that the reported setting is the one last sent to the simulated instrument.
            Assert.Equal(iteration.SettingValue, mInstrumentSetting);
            Assert.Equal(3.3 * iteration.SettingValue + 1.7, iteration.MeasValue, 9);
            // The setting must be a whole number of 0.01 steps; comparing to 6 decimals allows for
            // floating-point error in the division.
            double steps = iteration.SettingValue / 0.01;
            Assert.Equal(Math.Round(steps), steps, 6);
            // The stored slope is expected to be setting per reading, 1/3.3 ≈ 0.30303, not the
            // line's 3.3.
            Assert.Equal(1.0 / 3.3, iteration.Slope, 6);
        }

        [Fact]
        public void MinimizeOffsetWithKnownSlopeNeedsFewerIterations()
        {
            // A target of −250 needs a setting of about −76.27, which is still inside the −100
            // limit but far from the start at 0.
            MinimizeOffsetIteration unknown = NewOffsetIteration(-250.0, 0.0);
            MinimizeOffsetIteration known = NewOffsetIteration(-250.0, 1.0 / 3.3);
            int unknownIterations;
            int knownIterations;
            int errorFlag;

            Assert.True(IterationRoutines.minimizeOffset(unknown, out unknownIterations, out errorFlag));
            Assert.True(IterationRoutines.minimizeOffset(known, out knownIterations, out errorFlag));

            Assert.Equal(0, errorFlag);
            Assert.InRange(known.MeasValue, -250.05, -249.95);
            // The message shows both counts if the known slope does not save any iterations.
            Assert.True(knownIterations < unknownIterations, knownIterations + " not below " + unknownIterations);
        }

        [Fact]
        public void MinimizeOffsetFailsWhenTheTargetIsBeyondBothLimits()
        {
            // At the limits of ±100 the line reads −328.3 and 331.7, so no allowed setting reaches
            // 1000.
            MinimizeOffsetIteration iteration = NewOffsetIteration(1000.0, 0.0);
            int numIterations;
            int errorFlag;

            Assert.False(IterationRoutines.minimizeOffset(iteration, out numIterations, out errorFlag, true));

            // Anything above 1 passes, so the 1 that the iteration-limit test expects from
            // findMinMax would not count here.
            Assert.True(errorFlag > 1, "error flag " + errorFlag);
            Assert.Equal(errorFlag, iteration.ErrorFlag);
        }

        [Fact]
        public void MinimizeOffsetCopyRunsLikeItsOriginal()
        {
            MinimizeOffsetIteration original = NewOffsetIteration(25.0, 0.0);
            // The copy is made before the original runs, so any values it takes from the original
            // are the starting ones, not the results.
            MinimizeOffsetIteration copy = new MinimizeOffsetIteration(original);
            int numIterations;
            int copyIterations;
            int errorFlag;

            Assert.True(IterationRoutines.minimizeOffset(original, out numIterations, out errorFlag));
            Assert.True(IterationRoutines.minimizeOffset(copy, out copyIterations, out errorFlag));

            Assert.Equal(original.SettingValue, copy.SettingValue);
            Assert.Equal(original.MeasValue, copy.MeasValue);
            Assert.Equal(original.Slope, copy.Slope);
            Assert.Equal(numIterations, copyIterations);
        }

        [Fact]
        public void FindMinMaxFindsTheMinimum()
        {
            // The minimum of 0.5(s − 7.3)² − 4 is −4 at 7.3; the accepted range of ±0.05 is wider
            // than the tolerance of 0.01.
            FindMinMaxIteration iteration = new FindMinMaxIteration("minimum", NewSetting(-10.0, 30.0, 0.01),
                NewMeas(s => 0.5 * (s - 7.3) * (s - 7.3) - 4.0), 0.0, 0.0, 0.01, 100, false);
            int numIterations;
            int errorFlag;

            Assert.True(IterationRoutines.findMinMax(iteration, out numIterations, out errorFlag));

            Assert.Equal(0, errorFlag);
            Assert.Equal(numIterations, iteration.NumIterations);
            Assert.InRange(iteration.SettingValue, 7.25, 7.35);
            double setting = iteration.SettingValue;
            Assert.Equal(0.5 * (setting - 7.3) * (setting - 7.3) - 4.0, iteration.MeasValue, 9);
        }

        [Fact]
        public void FindMinMaxFindsThePeakWithItsOwnSign()
        {
            // The peak is 20 at 12.34, and findMaximum is true.
            FindMinMaxIteration iteration = new FindMinMaxIteration("peak", NewSetting(-10.0, 30.0, 0.01),
                NewMeas(s => 20.0 - (s - 12.34) * (s - 12.34)), 0.0, 0.0, 0.01, 100, true);
            int numIterations;
            int errorFlag;

            Assert.True(IterationRoutines.findMinMax(iteration, out numIterations, out errorFlag));

            Assert.Equal(0, errorFlag);
            Assert.InRange(iteration.SettingValue, 12.29, 12.39);
            // parabolic steps, not golden ones alone, reach a parabola's vertex in a few iterations
            Assert.InRange(numIterations, 1, 6);
            double setting = iteration.SettingValue;
            Assert.Equal(20.0 - (setting - 12.34) * (setting - 12.34), iteration.MeasValue, 9);
        }

        [Fact]
        public void FindMinMaxStopsOnTheIterationLimit()
        {
            // With only 2 iterations allowed, the test requires a false return and an error flag
            // of 1.
            FindMinMaxIteration iteration = new FindMinMaxIteration("limit", NewSetting(-10.0, 30.0, 0.01),
                NewMeas(s => (s - 7.3) * (s - 7.3)), 0.0, 0.0, 0.01, 2, false);
            int numIterations;
            int errorFlag;

            Assert.False(IterationRoutines.findMinMax(iteration, out numIterations, out errorFlag));

            Assert.Equal(1, errorFlag);
            Assert.Equal(1, iteration.ErrorFlag);
        }
    }
}
