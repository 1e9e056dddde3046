/*
 * Drives an instrument setting toward a goal by repeated measurement. minimizeOffset searches in
 * whole steps of the setting resolution for a setting whose reading comes within tolerance of a
 * desired value. It uses a known or secant slope, narrows a bracket of bounding settings, and,
 * when the iteration budget runs out, restarts once from the nearer limit. findMinMax brackets the
 * setting that gives the lowest reading, or the highest when FindMaximum negates every reading,
 * mixing parabolic and golden-section steps. Both read limits and start values from the iteration
 * object, measure through its MeasureAtSetting, write results and an error flag back, and log
 * progress rows through LoggingUtils.
 */
using System;
using System.Diagnostics;

namespace Agilent.Dalvinor.MfgTools.MfgUtils
{
    /// <summary>
    /// Static logging helpers; every overload funnels into the four-argument
    /// WriteTextBasedOnVerbosity.
    /// </summary>
    public class LoggingUtils
    {
        /// <summary>
        /// Shorthand with no requestor and NaN as duration, the same default that LogInfo's
        /// three-argument constructor uses.
        /// </summary>
        public static bool WriteTextBasedOnVerbosity(LogVerbosityEnum logfileEnableFlagThreshold, string outputText)
        {
            return WriteTextBasedOnVerbosity(null, logfileEnableFlagThreshold, outputText, Double.NaN);
        }

        /// <summary>
        /// o is passed on as LogInfo.Requestor.
        /// </summary>
        public static bool WriteTextBasedOnVerbosity(object o, LogVerbosityEnum logfileEnableFlagThreshold, string outputText)
        {
            return WriteTextBasedOnVerbosity(o, logfileEnableFlagThreshold, outputText, Double.NaN);
        }

        /// <summary>
        /// Sends the message twice through System.Diagnostics.Trace: first as a LogInfo object, so
        /// listeners that inspect the object can read requestor, verbosity and duration, then as
        /// the plain text line. The verbosity is only carried along, and nothing here filters on
        /// it. The returned flag is never changed, so every call returns false.
        /// </summary>
        public static bool WriteTextBasedOnVerbosity(object o, LogVerbosityEnum logfileEnableFlagThreshold, string outputText, double expectedDuration_Sec)
        {
            bool textPreviouslyLogged = false;

            Trace.Write(new LogInfo(o, outputText, logfileEnableFlagThreshold, expectedDuration_Sec));
            // Write true text to logging systems.
            Trace.WriteLine(outputText);
            return textPreviouslyLogged;
        }


        public static bool WriteTextBasedOnVerbosity(LogVerbosityEnum logfileEnableFlagThreshold, string outputText, double expectedDuration_Sec)
        {
            return WriteTextBasedOnVerbosity(null, logfileEnableFlagThreshold, outputText, expectedDuration_Sec);
        }

        /// <summary>
        /// Puts the function name and the message on separate lines and logs them at Info
        /// verbosity, not ErrorCondition.
        /// </summary>
        public static void logErrorMessage(string functionName, string errorMessage)
        {
            String message = "Error encountered in: " + functionName + "\n" + errorMessage;
            WriteTextBasedOnVerbosity(LogVerbosityEnum.Info, message);
        }
    }

    public class IterationRoutines
    {
        /// <summary>
        /// Runs the search with error logging enabled.
        /// </summary>
        public static bool minimizeOffset(MinimizeOffsetIteration iterationObj,
                                        out int numIterations,
                                        out int errorFlag)
        {
            return minimizeOffset(iterationObj, out numIterations, out errorFlag, false);
        }

        /// <summary>
        /// Returns true when the final reading is within tolerance or the search ended with only
        /// the bounded warning (errorFlag 1), and false for errorFlag 2 to 5. numIterations counts
        /// passes of the inner loop in this call, including those after a forced restart, and is
        /// also added to iterationObj.NumIterations. The closer of the last two settings is applied
        /// before returning.
        /// </summary>
        public static bool minimizeOffset(MinimizeOffsetIteration iterationObj,
                                        out int numIterations,
                                        out int errorFlag,
                                        bool disableIterationErrorLogging)
        {

            string FuncName = "CalTestUtils::minimizeOffset";

            // data labels
            string iterationName = "Undefined";

            // text output
            string text = "";

            // flag to indicate successful completion
            bool status = false;

            // local variables
            int flag = 0;
            // direct and flagOut are signs, from MiscUtils.sgn, of (desired - measured) for the
            // newest and the previous reading; a change between them means the target was crossed.
            int direct = 0;
            int flagOut = 0;
            // One count shared by proposals that reach or pass either limit; the fifth such
            // proposal ends the search with errorFlag 4 or 5.
            int errCount = 0;
            // stepDirect is the sign of the step being planned; check keeps the sign of the step
            // just taken, which decides which bound a bracketing pair updates.
            int stepDirect = 0;
            int check = 0;
            // Set by the first forced restart, so a second pass over the iteration limit gives up
            // with errorFlag 2 instead of restarting again.
            int flagForce = 0;
            // Overwritten from the object below, and doubled on a forced restart.
            int max_iteration = 35;

            double lower = 0.0;
            double upper = 0.0;
            double boundLower = 0.0;
            double boundUpper = 0.0;
            double set = 0.0;
            double newSet = 0.0;
            double nextSet = 0.0;
            double meas = 0.0;
            double ans = 0.0;
            double upperMeas = 0.0;
            double lowerMeas = 0.0;
            // Readings at boundUpper and boundLower. 9E99 marks that no reading is stored yet, so
            // the first bracketing measurement always passes the closer-than-stored tests below.
            double boundUpperMeas = 9E99;
            double boundLowerMeas = 9E99;
            double delta = 0.0;
            double lastDelta = 0.0;
            // lastDelta is the previous capped step, compared later to spot a step that would just
            // undo it.
            double measDiff = 1.0;
            double spacing = 0.0;
            double res = 1.0;
            double slope = 0.0;
            double tol = 0.0;
            double val = 0.0;

            // determine operating parameters
            lower = iterationObj.SettingLowerLimit;
            upper = iterationObj.SettingUpperLimit;
            res = iterationObj.SettingResolution;
            val = iterationObj.DesiredMeas;
            tol = iterationObj.Tolerance;
            max_iteration = iterationObj.MaxNumIterations;
            iterationName = iterationObj.IterationName;
            set = iterationObj.SettingValue;
            meas = iterationObj.MeasValue;
            slope = iterationObj.Slope;

            // From here on set, lower, upper and the bounds are counted in resolution steps, and
            // slope in steps per measurement unit; every call to the instrument multiplies back by
            // res. Example: res 0.01 turns setting 1.23 into 123 steps, and a slope of 0.5 setting
            // units per unit into 50 steps per unit.
            if (res != 0.0)
            {
                set = MiscUtils.pround(set / res, 0);
                slope = slope / res;
                lower = MiscUtils.pround(lower / res, 0);
                upper = MiscUtils.pround(upper / res, 0);
            }
            else
            {
                // With zero resolution only the message is logged; the values stay unscaled and
                // the search still runs.
                LoggingUtils.logErrorMessage(FuncName, "Setting Resolution set to zero.");
            }

            // The bracket starts as the full allowed range and narrows as readings straddle the
            // desired value.
            boundLower = lower;
            boundUpper = upper;

            // set data to default values
            numIterations = 0;
            // The iteration object's flag is cleared before any measurement and is set again only
            // at the end.
            errorFlag = 0;
            iterationObj.ErrorFlag = 0;

            // set inital value for the spacing (only used to estimate slope)
            spacing = MiscUtils.pround(MiscUtils.maxValue(1.0, Math.Floor((upper - lower) / 50.0 + 0.5)), 0);

            // write label
            text = "Iteration Name: " + iterationName;
            LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.DebugHighVerbosity, text);

            // write column headings
            text = string.Format("{0,14}{1,15}{2,10}{3,10}{4,10}{5,10}{6,10}", "Meas", "DesMeas", "Tolernc", "Setting", "Delta", "LowerBnd", "UpperBnd");
            // Rows from minimizeOffsetUpdateProgress line up under these headings.
            LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.DebugHighVerbosity, text);

            // A stored reading that MiscUtils.pround(meas, -6) turns into 0 is replaced by a fresh
            // reading at the starting setting.
            if (MiscUtils.pround(meas, -6) == 0)
            {
                meas = iterationObj.MeasureAtSetting(set * res);
            }

            // ans and newSet hold the newest reading and its setting, meas and set the one before.
            ans = meas;
            newSet = set;

            // If the start is already within tolerance, no loop runs, numIterations stays 0 and
            // both pairs stay equal.
            if (Math.Abs(meas - val) < tol)
            {
                ans = meas;          // return measured value
                newSet = set;
            }
            else
            {
                // Outer loop: each pass plans a first step from set and enters the inner loop. It
                // repeats only when a forced restart sets flag to 1, and ends once flag is 2.
                do
                {
                    flag = 0;

                    // select delta function based on known slope
                    if (slope != 0.0)
                    {
                        // slope is in steps per measurement unit, so the step is the measurement
                        // gap times the slope. Example: desired 5, reading 3, slope 50 gives delta
                        // 100.
                        delta = MiscUtils.pround((val - meas) * slope, 0);
                        stepDirect = MiscUtils.sgn(delta);

                        // Steps are capped at ten spacings. Example: limits 0 and 1000 steps give
                        // Math.Floor(1000/50 + 0.5) = 20 as spacing, so no step exceeds 200. A
                        // computed delta of 0.4 becomes a single step of 1 in its direction.
                        if (Math.Abs(delta) > 10 * spacing)
                        {
                            delta = stepDirect * 10 * spacing;
                        }

                        if (Math.Abs(delta) < 1)
                        {
                            delta = stepDirect;
                        }

                        newSet = set + MiscUtils.pround(delta, 0);

                        // A first step past the bracket is clamped to the bound it crossed, and
                        // delta and stepDirect are recomputed from the clamped setting.
                        if (newSet > boundUpper || newSet < boundLower)
                        {
                            if (newSet > boundUpper)
                                newSet = boundUpper;
                            else
                                newSet = boundLower;

                            delta = newSet - set;
                            stepDirect = MiscUtils.sgn(delta);
                        }
                    }
                    else
                    {
                        // deduce optimal search direction
                        if (set + spacing > boundUpper)
                        {
                            delta = -spacing;
                        }
                        else
                        {
                            delta = spacing;
                        }

                        // Without a slope the first step is one spacing, upward unless that would
                        // pass boundUpper.
                        newSet = set + delta;
                        stepDirect = MiscUtils.sgn(delta);
                    }

                    // save current step direction
                    check = stepDirect;

                    // determine direction
                    flagOut = MiscUtils.sgn(val - meas);

                    // update progress
                    minimizeOffsetUpdateProgress(meas, val, tol, set * res, delta * res, direct, boundLower * res, boundUpper * res);

                    // Inner loop, one measurement per pass: flag 0 keeps it going, 1 leaves it so
                    // the outer loop can restart, 2 ends the whole search.
                    do
                    {
                        // Counted before the limit test, so the check fires on pass max_iteration
                        // + 1, the 36th pass when MaxNumIterations is 35.
                        numIterations++;

                        // force subsequent action in given situation
                        if (numIterations > max_iteration)
                        {
                            // Determine lower limit value
                            newSet = lower;

                            // Once the budget is spent, both limits are measured to see whether
                            // the desired value lies between their readings at all.
                            ans = iterationObj.MeasureAtSetting(newSet * res);

                            lowerMeas = ans;

                            // Determine upper limit value
                            newSet = upper;

                            ans = iterationObj.MeasureAtSetting(newSet * res);

                            upperMeas = ans;

                            // check for successfull bounding
                            if (val > MiscUtils.maxValue(lowerMeas, upperMeas) || val < MiscUtils.minValue(lowerMeas, upperMeas) || flagForce != 0)
                            {
                                // desired value not bounded
                                errorFlag = 2;

                                // replace current best setting with closest setting
                                if (boundLower != lower && boundUpper != upper)
                                {
                                    // errorFlag 2 means the limits do not straddle the target, or
                                    // the budget has run out a second time. When both bounds have
                                    // moved in from the limits, the midpoint of the bracket is the
                                    // fallback setting.
                                    newSet = MiscUtils.pround((boundLower + boundUpper) / 2.0, 0);
                                }
                                else
                                {
                                    // Otherwise the limit with the closer reading is the fallback.
                                    // flag is still 0, so the chosen setting is measured once
                                    // below, and the nonzero errorFlag then ends both loops.
                                    if (Math.Abs(val - lowerMeas) < Math.Abs(val - upperMeas))
                                        newSet = lower;
                                    else
                                        newSet = upper;
                                }
                            }
                            else
                            {
                                // A solution exists between the upper and lower limits.
                                if (Math.Abs(val - lowerMeas) < Math.Abs(val - upperMeas))
                                {
                                    // restart search near lower limit
                                    set = lower + 1.0;
                                    // The search restarts one step inside the nearer limit. It
                                    // reuses that limit's reading as meas and takes a slope-free
                                    // first step of one spacing inward.
                                    meas = lowerMeas;
                                    delta = spacing;
                                }
                                else
                                {
                                    // restart search near upper limit
                                    set = upper - 1.0;
                                    meas = upperMeas;
                                    delta = -spacing;
                                }

                                //  reduce uncertainty
                                max_iteration = 2 * max_iteration;

                                // After the budget above is doubled, counting goes on from the
                                // current numIterations, so with 35 the restart gets passes 36 to
                                // 70. Bounds, their readings and slope are reset, so the restart
                                // plans like a fresh slope-free search.
                                boundUpper = upper;
                                boundLower = lower;
                                boundUpperMeas = 9E99;
                                boundLowerMeas = 9E99;
                                slope = 0;

                                // flag 1 skips the measurement below, exits the inner loop and
                                // lets the outer loop plan the first step from the new set.
                                flagForce = 1;
                                flag = 1;
                            }
                        }   // End of if (numIterations > MAX_ITERATION)

                        // Measures at newSet, the setting planned by the outer loop or by the
                        // previous pass.
                        if (flag == 0)
                        {
                            // write current setting to instrument
                            ans = iterationObj.MeasureAtSetting(newSet * res);

                            // determine direction
                            direct = MiscUtils.sgn(val - ans);

                            // Any reading closer than tol ends the search through the else branch
                            // with flag 2.
                            if (Math.Abs(ans - val) >= tol)
                            {
                                    // A sign change between the previous and the new gap means set
                                    // and newSet straddle the target. After an upward step (check
                                    // 1) newSet becomes the upper bound and set the lower; after a
                                    // downward step the roles swap. A bound is replaced only if it
                                    // does not widen the bracket and its reading is at least as
                                    // close to the target as the stored one.
                                    if (flagOut != direct)
                                    {
                                        LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.DebugHighVerbosity, "Desired value bounded.");
                                        if (check == 1)
                                        {
                                            // locate fastest converging bounding setting
                                            if (newSet <= boundUpper && Math.Abs(ans - val) <= Math.Abs(boundUpperMeas - val))
                                            {
                                                boundUpper = newSet;
                                                boundUpperMeas = ans;
                                            }

                                            if (set >= boundLower && Math.Abs(meas - val) <= Math.Abs(boundLowerMeas - val))
                                            {
                                                boundLower = set;
                                                boundLowerMeas = meas;
                                            }
                                        }

                                        if (check == -1)
                                        {
                                            // locate fastest converging bounding setting
                                            if (set <= boundUpper && Math.Abs(meas - val) <= Math.Abs(boundUpperMeas - val))
                                            {
                                                boundUpper = set;
                                                boundUpperMeas = meas;
                                            }

                                            if (newSet >= boundLower && Math.Abs(ans - val) <= Math.Abs(boundLowerMeas - val))
                                            {
                                                boundLower = newSet;
                                                boundLowerMeas = ans;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Same side of the target as before: bounds move only once
                                        // both have already left the limits. A step that got
                                        // closer moves the bound behind it up to newSet. A step
                                        // that got worse turns the starting setting into the bound
                                        // ahead of it.
                                        if (boundUpper != upper && boundLower != lower)
                                        {
                                            if (Math.Abs(ans - val) <= Math.Abs(meas - val))
                                            {
                                                // Determine whether setting is converging or diverging from desired measurement
                                                text = string.Format("Converging toward desired value. {0,14:g12} {1,14:g12} {2,14:g12}", meas, ans, val);
                                                LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.DebugHighVerbosity, text);
                                                if ((check == 1 && newSet >= boundLower) &&
                                                    (Math.Abs(ans - val) <= Math.Abs(boundLowerMeas - val) || Math.Abs(boundUpperMeas - val) <= Math.Abs(boundLowerMeas - val)))
                                                {
                                                    // convergence detected
                                                    boundLower = newSet;
                                                    boundLowerMeas = ans;
                                                }
                                                if ((check == -1 && newSet <= boundUpper) &&
                                                    (Math.Abs(ans - val) <= Math.Abs(boundUpperMeas - val) || Math.Abs(boundLowerMeas - val) <= Math.Abs(boundUpperMeas - val)))
                                                {
                                                    // convergence detected
                                                    boundUpper = newSet;
                                                    boundUpperMeas = ans;
                                                }
                                            }
                                            else
                                            {
                                                text = string.Format("Diverging from desired value. {0,14:g12} {1,14:g12} {2,14:g12}", meas, ans, val);
                                                LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.DebugHighVerbosity, text);
                                                    if ((check == -1 && set >= boundLower) &&
                                                        (Math.Abs(ans - val) <= Math.Abs(boundLowerMeas - val) || Math.Abs(boundUpperMeas - val) <= Math.Abs(boundLowerMeas - val)))
                                                    {
                                                        // divergence detected
                                                        boundLower = set;
                                                        boundLowerMeas = meas;
                                                    }

                                                    if ((check == 1 && set <= boundUpper) &&
                                                        (Math.Abs(ans - val) <= Math.Abs(boundUpperMeas - val) || Math.Abs(boundLowerMeas - val) <= Math.Abs(boundUpperMeas - val)))
                                                    {
                                                        // divergence detected
                                                        boundUpper = set;
                                                        boundUpperMeas = meas;
                                                    }
                                            }
                                        }
                                    }
                                    // The bracket has collapsed when newSet is within one step of
                                    // both bounds or the bounds are at most one step apart. The
                                    // result is whichever is closest to the target among the two
                                    // bound readings and ans, and errorFlag 1 marks it as the best
                                    // bounded setting, not a tolerance hit.
                                    if ((Math.Abs(boundUpper - newSet) <= 1 && Math.Abs(newSet - boundLower) <= 1) || Math.Abs(boundUpper - boundLower) <= 1)
                                    {
                                        if (Math.Abs(boundUpperMeas - val) < Math.Abs(boundLowerMeas - val) && Math.Abs(boundUpperMeas - val) <= Math.Abs(ans - val))
                                        {
                                            // use setting that yielded closest measurement
                                            ans = boundUpperMeas;
                                            newSet = boundUpper;
                                        }
                                        else
                                        {
                                            if ((Math.Abs(boundLowerMeas - val) < Math.Abs(boundUpperMeas - val)) && (Math.Abs(boundLowerMeas - val) <= Math.Abs(ans - val)))
                                            {
                                                ans = boundLowerMeas;
                                                newSet = boundLower;
                                            }
                                        }

                                        errorFlag = 1;
                                    }

                                    // Any errorFlag set so far ends the search.
                                    if (errorFlag != 0)
                                    {
                                        flag = 2;
                                    }

                                    if (flag != 2)
                                    {
                                        // Exactly one setting lies strictly between the bounds, so
                                        // it is tried next. Example: bounds 40 and 42 give nextSet
                                        // 41.
                                        if (boundUpper - boundLower == 2.0)
                                        {
                                            // value is sandwiched between two adjacent settings
                                            nextSet = boundLower + 1.0;

                                            delta = nextSet - newSet;

                                            stepDirect = MiscUtils.sgn(delta);
                                        }
                                        else
                                        {
                                            // Secant step from the last two readings. Example: set
                                            // 100 read 3.0 and newSet 120 read 4.0, with desired
                                            // 5, give slope 20 steps per unit, delta 20 and
                                            // nextSet 140. An unchanged reading gives no slope, so
                                            // the previous step is doubled instead.
                                            measDiff = ans - meas;

                                            if (0.0 == measDiff)
                                            {
                                                delta = 2.0 * delta;
                                            }
                                            else
                                            {
                                                slope = (newSet - set) / measDiff;

                                                delta = (val - ans) * slope;
                                            }

                                            stepDirect = MiscUtils.sgn(delta);
                                            delta = MiscUtils.pround(delta, 0);

                                            // The ten-spacing cap applies here too. A capped step
                                            // that exactly reverses the previous one is doubled,
                                            // so the search does not bounce between the same two
                                            // settings.
                                            if (Math.Abs(delta) > 10 * spacing)
                                            {
                                                delta = stepDirect * 10 * spacing;
                                                // avoid an iterative loop
                                                if (delta == -lastDelta)
                                                {
                                                    delta = 2.0 * delta;
                                                }
                                            }

                                            if (Math.Abs(delta) < 1)
                                            {
                                                delta = stepDirect;
                                            }

                                            nextSet = newSet + delta;

                                            // Stepping back onto set would repeat a measured
                                            // setting, so the step is lengthened by one in its
                                            // direction.
                                            if (nextSet == set)
                                            {
                                                nextSet = nextSet + stepDirect;
                                            }
                                        }

                                        // A proposal outside the bracket is bisected when both
                                        // bounds have left the limits; otherwise it is clamped to
                                        // the bound it passed. If that lands on newSet, it is
                                        // nudged one step inward where there is room. Example:
                                        // bounds 40 and 60 turn nextSet 75 into 50.
                                        if (nextSet > boundUpper || nextSet < boundLower)
                                        {
                                            if (boundUpper != upper && boundLower != lower)
                                            {
                                                // use binary search technique
                                                nextSet = MiscUtils.pround((boundUpper + boundLower) / 2.0, 0);
                                            }
                                            else
                                            {
                                                // go to limit in search area
                                                if (nextSet > boundUpper)
                                                {
                                                    nextSet = boundUpper;
                                                }
                                                else
                                                {
                                                    nextSet = boundLower;
                                                }
                                            }

                                            delta = nextSet - newSet;

                                            if (delta == 0)
                                            {
                                                // nudge search away from current setting
                                                if (newSet + 1.0 <= boundUpper)
                                                {
                                                    delta = 1.0;
                                                }
                                                else
                                                {
                                                    if (newSet - 1.0 >= boundLower)
                                                    {
                                                        delta = -1.0;
                                                    }
                                                }
                                                nextSet = newSet + delta;
                                            }

                                            stepDirect = MiscUtils.sgn(delta);
                                        }

                                        // Still outside the bracket, because no nudge fit, gives
                                        // errorFlag 3.
                                        if (nextSet > boundUpper || nextSet < boundLower)
                                        {
                                            errorFlag = 3;
                                        }

                                        // Both limit checks add to errCount; the fifth hit sets
                                        // errorFlag 4 at the lower limit or 5 at the upper. When
                                        // lower equals upper, one proposal counts twice.
                                        if (nextSet <= lower)
                                        {
                                            errCount++;

                                            if (errCount > 4)
                                            {
                                                errorFlag = 4;
                                            }
                                        }

                                        if (nextSet >= upper)
                                        {
                                            errCount++;

                                            if (errCount > 4)
                                            {
                                                errorFlag = 5;
                                            }
                                        }

                                        if (errorFlag != 0)
                                        {
                                            flag = 2;
                                        }

                                        // Shifts the window: the new reading becomes the previous
                                        // one, and the proposal becomes the setting measured on
                                        // the next pass. check and flagOut carry the step sign and
                                        // the target side into the bounding tests.
                                        if (flag != 2)
                                        {
                                            minimizeOffsetUpdateProgress(ans, val, tol, newSet * res, delta * res, direct, boundLower * res, boundUpper * res);

                                            set = newSet;
                                            meas = ans;
                                            newSet = nextSet;
                                            flagOut = direct;
                                            check = stepDirect;
                                            lastDelta = delta;
                                        }
                                    }
                            }
                            else
                            {
                                // solution is found
                                flag = 2;
                            }
                        }   // End of if (flag == 0)
                    }  while (flag == 0);
                } while (flag != 2);
            }

            // The final progress row shows a zero step.
            delta = 0.0;

            minimizeOffsetUpdateProgress(ans, val, tol, newSet * res, delta * res, direct, boundLower * res, boundUpper * res);

            // Outside tolerance, errorFlag 1 still returns true because the bounded setting is the
            // best found, and errorFlag 0 does too. Codes 2 to 5 return false.
            if (Math.Abs(ans - val) > tol)
            {
                if (errorFlag != 0 && !disableIterationErrorLogging)
                {
                    LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.Info, "Aborting Iteration");
                    // write label
                    text = "Iteration Name: " + iterationName;
                    LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.Info, text);

                    // The bounded warning goes out at DebugLowVerbosity; the failures go through
                    // logErrorMessage.
                    switch (errorFlag)
                    {
                        case 1:
                            text = "Warning - Iteration Bounded";
                            LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.DebugLowVerbosity, text);
                            break;
                        case 2:
                            text = "Iteration Failed";
                            LoggingUtils.logErrorMessage(FuncName, text);
                            break;
                        case 3:
                            text = "Iteration Bounding Violation";
                            LoggingUtils.logErrorMessage(FuncName, text);
                            break;
                        case 4:
                            text = "Set Value is at Minimum Value";
                            LoggingUtils.logErrorMessage(FuncName, text);
                            break;
                        case 5:
                            text = "Set Value is at Maximum Value";
                            LoggingUtils.logErrorMessage(FuncName, text);
                            break;
                        default:
                            text = "Error Flag set to an invalid Value";
                            LoggingUtils.logErrorMessage(FuncName, text);
                            break;
                    }
                }

                if (errorFlag > 1)
                {
                    status = false;
                }
                else
                {
                    status = true;
                }
            }
            else
            {
                status = true;
            }

            // The closer of the last two readings to the target is applied; a tie goes to newSet
            // and ans. Steps are converted back to setting units by multiplying by res.
            if (Math.Abs(meas - val) < Math.Abs(ans - val))
            {
                // set data based on global minimum
                iterationObj.ApplySetting(set * res);
                iterationObj.MeasValue = meas;
            }
            else
            {
                // set data based on global minimum
                iterationObj.ApplySetting(newSet * res);
                iterationObj.MeasValue = ans;
            }

            // slope is returned in setting units per measurement unit, for example 50 steps per
            // unit times res 0.01 gives 0.5, so a later call can start from it. NumIterations
            // accumulates across calls.
            iterationObj.Slope = slope * res;
            iterationObj.NumIterations += numIterations;
            iterationObj.ErrorFlag = errorFlag;

            text = string.Format("{0,-20}{1,14:g12}", "setting: ", iterationObj.SettingValue);
            LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.DebugHighVerbosity, text);

            text = string.Format("{0,-20}{1,14:g12}", "meas: ", iterationObj.MeasValue);
            LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.DebugHighVerbosity, text);

            text = string.Format("{0,-20}{1,14:g12}", "slope: ", iterationObj.Slope);
            LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.DebugHighVerbosity, text);

            text = "\n";
            LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.DebugHighVerbosity, text);

            return status;
        }   // End of public static bool minimizeOffset(...)


        /// <summary>
        /// Writes one row under the seven minimizeOffset headings at DebugHighVerbosity. Settings,
        /// step and bounds arrive already multiplied by the resolution.
        /// </summary>
        private static void minimizeOffsetUpdateProgress(double meas,
                                                        double desiredMeas,
                                                        double tolerance,
                                                        double set,
                                                        double delta,
                                                        double direct,
                                                        double lowerBound,
                                                        double upperBound)
        {


            string tempString = String.Format("{0,14:g12} {1,14:g12} {2,9:g7} {3,9:g7} {4,9:g7} {5,9:g7} {6,9:g7}", meas, desiredMeas, tolerance, set, delta, lowerBound, upperBound);
            LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.DebugHighVerbosity, tempString);
        }   // End of private void minimizeOffsetUpdateProgress(...)

        /// <summary>
        /// Searches between SettingLowerLimit and SettingUpperLimit for the setting with the lowest
        /// reading, or the highest when FindMaximum is set. Returns false with errorFlag 1 when the
        /// iteration limit is exceeded, otherwise true. Settings here stay in the object's own
        /// units, not in resolution steps.
        /// </summary>
        public static bool findMinMax(FindMinMaxIteration iterationObj, out int numIterations, out int errorFlag)
        {
            string FuncName = "TestUtils::findMinMax";

            // data labels
            string iterationName = "Undefined";

            // text label
            string text;

            bool findMaximum = false;

            // flag to indicate successful completion
            bool finish = false;

            // iteration limit
            int maxIteration = 100;

            // data variables
            double lower = 0.0;
            double upper = 0.0;
            double boundLower = 0.0;
            double boundUpper = 0.0;
            double midpoint = 0.0;
            double resolution = 1.0;
            double tol = 0.0;

            // storage for 3 most recent iterations
            double[] settingValue = new double[3];
            // Slot 0 holds the lowest reading so far, slot 2 the second lowest and slot 1 the
            // third, each paired with its setting. The parabolic step fits these three points.
            double[] measValue = new double[3];

            // internal variables
            double meas = 0.0;
            double setting = 0.0;
            double tolStep = 0.0;
            double stepNew = 0.0;
            // stepNew is the latest step and stepOld the one before it. A parabolic step is
            // accepted only if it is shorter than half the step before last.
            double stepOld = 0.0;
            double goldenRatio = 0.0;
            double num = 0.0;
            double qdis = 0.0;
            double denom = 0.0;
            bool doGolden;

            // retrieve iteration member data for current settings
            lower = iterationObj.SettingLowerLimit;
            upper = iterationObj.SettingUpperLimit;
            resolution = iterationObj.SettingResolution;
            tol = iterationObj.Tolerance;
            maxIteration = iterationObj.MaxNumIterations;
            iterationName = iterationObj.IterationName;
            setting = iterationObj.SettingValue;
            // The start is always measured here; MeasValue on the object is not read as input.
            meas = iterationObj.MeasureAtSetting(setting);
            findMaximum = iterationObj.FindMaximum;
            // A maximum is found by minimizing the negated reading; the progress rows and the
            // stored result undo the sign.
            if (findMaximum)
            {
                meas = -meas;
            }

            // initialize data
            numIterations = 0;
            errorFlag = 0;
            iterationObj.ErrorFlag = 0;

            // All three slots start at the same point. stepOld starts at 0, so the first pass
            // takes a golden step whenever tolStep is not negative.
            settingValue[0] = setting;
            settingValue[1] = setting;
            settingValue[2] = setting;

            measValue[0] = meas;
            measValue[1] = meas;
            measValue[2] = meas;

            // determine range
            boundLower = lower;
            boundUpper = upper;

            midpoint = (boundLower + boundUpper) / 2.0;

            // Resolution above 1 is replaced by its square root, otherwise by its square: 4
            // becomes 2, 0.1 becomes 0.01.
            if (resolution > 1)
            {
                resolution = Math.Sqrt(resolution);
            }
            else
            {
                resolution = resolution * resolution;
            }

            // tolStep is the shortest step taken and the scale of the stop test. Example:
            // resolution 0.01 after squaring and tol 0.3 give 0.11.
            tolStep = resolution + tol / 3.0;

            // define golden ratio
            goldenRatio = (3.0 - Math.Sqrt(5.0)) / 2.0;

            text = string.Format("{0}{1}\n", "Iteration Name: ", iterationName);
            LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.DebugHighVerbosity, text);

            // write column headings
            text = string.Format("{0,9}{1,15}{2,9}{3,9}{4,9}{5,9}", "Step", "Meas", "Tolernc", "Setting", "LowerBnd", "UpperBnd");
            LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.DebugHighVerbosity, text);

            if (findMaximum)
            {
                findMinMaxUpdateProgress(numIterations, -meas, tolStep, setting, boundLower, boundUpper);
            }
            else
            {
                findMinMaxUpdateProgress(numIterations, meas, tolStep, setting, boundLower, boundUpper);
            }

            // Loops while the bracket is wider than about 2*tolStep around the best setting.
            // Example with tolStep 0.11: bounds 0.4 and 0.6, best 0.45, midpoint 0.5 test 0.05 >
            // 0.22 - 0.1 = 0.12, which is false, so the search stops. The post-increment counts a
            // pass before the limit test, so running out leaves numIterations at maxIteration + 1,
            // while convergence exits before counting.
            while (Math.Abs(settingValue[0] - midpoint) > 2 * tolStep - (boundUpper - boundLower) / 2 && numIterations++ < maxIteration)
            {
                doGolden = false;

                // stepOld holds the step before last. A very short one means parabolic fitting has
                // stalled, so a golden step into the larger side of the bracket is used.
                if (Math.Abs(stepOld) <= tolStep)
                {
                    LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.DebugHighVerbosity, "Proceeding with a golden iteration step.");

                    // convert from relative to absolute dimensions (horizontal)
                    if (settingValue[0] >= midpoint)
                    {
                        stepOld = boundLower - settingValue[0];
                    }
                    else
                    {
                        stepOld = boundUpper - settingValue[0];
                    }

                    // goldenRatio is about 0.382; the step covers that fraction of the distance
                    // from the best setting to the far bound of the larger side. Example: bracket
                    // 0 to 10 with best 2, below midpoint 5, gives a step of about 0.382 × 8 =
                    // 3.06 toward 10.
                    stepNew = MiscUtils.applyResolution(goldenRatio * stepOld, resolution);

                    doGolden = true;
                }
                else
                {  // Proceed with a parabolic iteration step
                    LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.DebugHighVerbosity, "Proceeding with a parabolic iteration step.");

                    // Parabola through the three stored points: num/qdis is the offset from
                    // settingValue[0] to its vertex. num's sign is flipped when qdis is positive,
                    // so qdis can then be taken as its magnitude.
                    denom = ((settingValue[0] - settingValue[2]) * (measValue[0] - measValue[1]));
                    qdis = ((settingValue[0] - settingValue[1]) * (measValue[0] - measValue[2]));

                    num = qdis * (settingValue[0] - settingValue[1]) - denom * (settingValue[0] - settingValue[2]);
                    qdis = 2.0 * (qdis - denom);

                    // denom now holds the step before last for the acceptance test, and stepOld
                    // takes the last step.
                    denom = stepOld;
                    stepOld = stepNew;

                    if (qdis > 0)
                    {
                        num = -1 * num;
                    }

                    qdis = Math.Abs(qdis);

                    // The fit is rejected for a golden step when the vertex offset is not under
                    // half the step before last, or when the vertex falls below boundLower or at
                    // or above boundUpper.
                    if (Math.Abs(num) >= Math.Abs(qdis * denom / 2) ||
                        num < qdis * (boundLower - settingValue[0]) ||
                        num >= qdis * (boundUpper - settingValue[0]))
                    {
                        // out of boundaries, so use a golden section step

                        // convert from relative to absolute dimensions (horizontal)
                        if (settingValue[0] >= midpoint)
                        {
                            stepOld = boundLower - settingValue[0];
                        }
                        else
                        {
                            stepOld = boundUpper - settingValue[0];
                        }

                        stepNew = MiscUtils.applyResolution(goldenRatio * stepOld, resolution);

                        doGolden = true;
                    }
                }
                if (doGolden == false)
                {
                    stepNew = MiscUtils.applyResolution(num / qdis, resolution);
                    setting = settingValue[0] + stepNew;

                    // A parabolic point closer than 2*tolStep to either bound is replaced by a
                    // step of tolStep toward the midpoint; when the best setting is at the
                    // midpoint, the step goes downward.
                    if (setting - boundLower < 2 * tolStep || boundUpper - setting < 2 * tolStep)
                    {
                        if (midpoint - settingValue[0] > 0)
                        {
                            stepNew = MiscUtils.applyResolution(Math.Abs(tolStep), resolution);
                        }
                        else
                        {
                            // handle case where setting == midpoint
                            stepNew = MiscUtils.applyResolution(-Math.Abs(tolStep), resolution);
                        }
                    }
                }

                // adjust next steps to be near spacing

                if (Math.Abs(stepNew) >= tolStep)
                {
                    setting = settingValue[0] + stepNew;
                }
                else
                {
                    // Steps shorter than tolStep are lengthened to tolStep in their own direction,
                    // and a zero step goes downward.
                    if (stepNew > 0.0)
                    {
                        setting = settingValue[0] + MiscUtils.applyResolution(Math.Abs(tolStep), resolution);
                    }
                    else
                    {
                        setting = settingValue[0] - MiscUtils.applyResolution(Math.Abs(tolStep), resolution);
                    }
                }
                // determine minimum/maximum value of masurement function
                meas = iterationObj.MeasureAtSetting(setting);

                if (findMaximum)
                {
                    meas = -meas;
                }

                // least 3 measured values (lowest & nearest)
                if (meas <= measValue[0])
                {
                    // A reading at or below the best narrows the bracket on the new setting's
                    // side, with the old best as the new bound, and shifts the slots so the new
                    // point is best. Example: best at 5 with bounds 0 and 10, and a lower reading
                    // at 6, makes boundLower 5.
                    if (setting >= settingValue[0])
                    {
                        boundLower = settingValue[0];
                    }

                    if (setting < settingValue[0])
                    {
                        boundUpper = settingValue[0];
                    }

                    settingValue[1] = settingValue[2];
                    measValue[1] = measValue[2];

                    settingValue[2] = settingValue[0];
                    measValue[2] = measValue[0];

                    settingValue[0] = setting;

                    measValue[0] = meas;
                }
                else
                {
                    // A worse reading makes the new setting the bound on its own side. It then
                    // replaces the second-best slot if at least as low, or else the third; a slot
                    // that duplicates another setting counts as free. Otherwise the point is
                    // dropped.
                    if (setting < settingValue[0])
                    {
                        boundLower = setting;
                    }

                    if (setting >= settingValue[0])
                    {
                        boundUpper = setting;
                    }

                    if (meas <= measValue[2] || settingValue[2] == settingValue[0])
                    {
                        settingValue[1] = settingValue[2];
                        measValue[1] = measValue[2];

                        settingValue[2] = setting;
                        measValue[2] = meas;
                    }
                    else if (meas <= measValue[1] || settingValue[1] == settingValue[0] || settingValue[1] == settingValue[2])
                    {
                        settingValue[1] = setting;
                        measValue[1] = meas;
                    }
                }
                midpoint = (boundLower + boundUpper) / 2.0;

                if (findMaximum)
                {
                    findMinMaxUpdateProgress(numIterations, -meas, tolStep, setting, boundLower, boundUpper);
                }
                else
                {
                    findMinMaxUpdateProgress(numIterations, meas, tolStep, setting, boundLower, boundUpper);
                }

            }

            // numIterations exceeds maxIteration only when the loop ran out of passes; the error
            // is logged through logErrorMessage and Info messages.
            if (numIterations > maxIteration)
            {
                errorFlag = 1;
                text = "Maximum number of iterations exceeded.";
                LoggingUtils.logErrorMessage(FuncName, text);
                LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.Info, "Aborting Iteration");
                text = string.Format("{0}{1}", "Iteration Name: ", iterationName);
                LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.Info, text);
            }
            else
            {
                finish = true;
            }

            // write final values based on global minimum
            if (findMaximum)
            {
                // The best reading is sign-restored before it is stored.
                iterationObj.MeasValue = -measValue[0];
            }
            else
            {
                iterationObj.MeasValue = measValue[0];
            }

            // The best setting is stored in SettingValue, and NumIterations accumulates across
            // calls.
            iterationObj.SettingValue = settingValue[0];

            iterationObj.NumIterations += numIterations;
            iterationObj.ErrorFlag = errorFlag;

            text = string.Format("{0,-15}{1,14:g12}", "settting: ", iterationObj.SettingValue);
            LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.DebugHighVerbosity, text);
            text = string.Format("{0,-15}{1,14:g12}", "meas: ", iterationObj.MeasValue);
            LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.DebugHighVerbosity, text);
            LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.DebugHighVerbosity, "");
            return finish;
        }   // End of public static bool findMinMax(...)

        /// <summary>
        /// Writes one row under the six findMinMax headings; the pass number arrives as a double
        /// and is shown with g4 formatting.
        /// </summary>
        private static void findMinMaxUpdateProgress(double numIterations,
                                                    double readingCurrent,
                                                    double tolCurrent,
                                                    double settingCurrent,
                                                    double lowerBound,
                                                    double upperBound)
        {
            string writeString = String.Format("{0,8:g4} {1,14:g12} {2,8:g4} {3,8:g4} {4,8:g4} {5,8:g4}", numIterations, readingCurrent, tolCurrent, settingCurrent, lowerBound, upperBound);
            LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.DebugHighVerbosity, writeString);
        }   // End of private void findMinMaxUpdateProgress(...)

    }
}
