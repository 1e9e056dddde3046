/*
 * Extends Iteration with the two values that minimizeOffset needs besides limits and tolerance:
 * the desired reading and a slope. minimizeOffset reads the slope in setting units per measurement
 * unit and writes it back after each run.
 */
namespace Agilent.Dalvinor.MfgTools.MfgUtils
{
    public class MinimizeOffsetIteration : Iteration
    {
        private double mDesiredMeas = 0.0;
        private double mSlope = 0.0;

        public MinimizeOffsetIteration(string iterationName,
            Setting settingObj,
            Meas measObj,
            double setting,
            double meas,
            double desiredMeas,
            double tolerance,
            double slope,
            int maxNumIterations)
            : base(iterationName, settingObj, measObj, setting, meas, tolerance, maxNumIterations, 0, 0)
        {
            mDesiredMeas = desiredMeas;
            mSlope = slope;
        }

        /// <summary>
        /// Copies the base values and both extra fields; the last two base arguments are passed as
        /// 0, not copied.
        /// </summary>
        public MinimizeOffsetIteration(MinimizeOffsetIteration origMinimizeOffset)
            : base(origMinimizeOffset.IterationName,
            origMinimizeOffset.SettingObj,
            origMinimizeOffset.MeasObj,
            origMinimizeOffset.SettingValue,
            origMinimizeOffset.MeasValue,
            origMinimizeOffset.Tolerance,
            origMinimizeOffset.MaxNumIterations,
            0,
            0)
        {
            mDesiredMeas = origMinimizeOffset.mDesiredMeas;
            mSlope = origMinimizeOffset.mSlope;
        }

        public virtual double DesiredMeas
        {
            get
            {
                return mDesiredMeas;
            }
            set
            {
                mDesiredMeas = value;
            }
        }
        /// <summary>
        /// A slope of zero makes minimizeOffset start with a step of one spacing instead of a
        /// slope-based step.
        /// </summary>
        public virtual double Slope
        {
            get
            {
                return this.mSlope;
            }
            set
            {
                this.mSlope = value;
            }
        }


    }

}
