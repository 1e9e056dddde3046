/*
 * Holds the state that an iteration routine reads and writes while it steps an instrument setting
 * toward a goal: the Setting and Meas objects that reach the instrument, the latest setting and
 * reading, the tolerance and iteration limit, and the count and error flag handed back to the
 * caller. MeasureAtSetting ties these together. It calls ApplySetting, which sends the value
 * through the Setting object and records it, then takes one reading through the Meas object and
 * records that. After each call, SettingValue and MeasValue describe the last pair the instrument
 * saw. The limit and resolution properties read through to the Setting object on every access
 * instead of being copied.
 */
namespace Agilent.Dalvinor.MfgTools.MfgUtils
{
    /// <summary>
    /// Base of the iteration objects: the setting and measurement of the instrument, the current
    /// setting and reading, and the iteration limits and results. The setting limits and
    /// resolution are those of the Setting object.
    /// </summary>
    public class Iteration
    {
        private string mIterationName = "";
        /// <summary>
        /// Must be non-null before ApplySetting, MeasureAtSetting or the three limit properties are
        /// used, because each of them dereferences it; the constructor does not check it.
        /// </summary>
        private Setting mSettingObj;
        private Meas mMeasObj;
        private double mSettingValue = 0.0;
        private double mMeasValue = 0.0;
        private double mTolerance = 0.0;
        private int mMaxNumIterations = 0;
        private int mNumIterations = 0;
        private int mErrorFlag = 0;

        /// <summary>
        /// Stores every argument exactly as given, with no range or null checks;
        /// FindMinMaxIteration passes 0 for both the iteration count and the error flag.
        /// </summary>
        public Iteration(string iterationName,
            Setting settingObj,
            Meas measObj,
            double setting,
            double meas,
            double tolerance,
            int maxNumIterations,
            int numIterations,
            int errorFlag)
        {
            mIterationName = iterationName;
            mSettingObj = settingObj;
            mMeasObj = measObj;
            // These are only starting values: the constructor does not call ApplySetting, so the
            // instrument stays untouched until something applies a setting.
            mSettingValue = setting;
            mMeasValue = meas;
            mTolerance = tolerance;
            mMaxNumIterations = maxNumIterations;
            mNumIterations = numIterations;
            mErrorFlag = errorFlag;
        }

        /// <summary>
        /// Name, Setting, Meas, tolerance and iteration limit have getters only, so they are fixed
        /// once the object is built.
        /// </summary>
        public virtual string IterationName
        {
            get
            {
                return mIterationName;
            }
        }
        public virtual Setting SettingObj
        {
            get
            {
                return mSettingObj;
            }
        }
        public virtual Meas MeasObj
        {
            get
            {
                return mMeasObj;
            }
        }
        public virtual double SettingValue
        {
            get
            {
                return mSettingValue;
            }
            // Writes the field alone and does not send anything to the instrument; ApplySetting
            // does both.
            set
            {
                mSettingValue = value;
            }
        }
        public virtual double MeasValue
        {
            get
            {
                return mMeasValue;
            }
            set
            {
                mMeasValue = value;
            }
        }
        public virtual double Tolerance
        {
            get
            {
                return mTolerance;
            }
        }
        public virtual int MaxNumIterations
        {
            get
            {
                return mMaxNumIterations;
            }
        }
        public virtual int NumIterations
        {
            get
            {
                return mNumIterations;
            }
            set
            {
                mNumIterations = value;
            }
        }
        public virtual int ErrorFlag
        {
            get
            {
                return mErrorFlag;
            }
            set
            {
                mErrorFlag = value;
            }
        }
        /// <summary>
        /// Read from the Setting object on each access, so a change there shows up here at once.
        /// </summary>
        public virtual double SettingLowerLimit
        {
            get
            {
                return mSettingObj.LowerLimit;
            }
        }
        public virtual double SettingUpperLimit
        {
            get
            {
                return mSettingObj.UpperLimit;
            }
        }
        public virtual double SettingResolution
        {
            get
            {
                return mSettingObj.Resolution;
            }
        }

        /// <summary>
        /// Sends the setting to the instrument and stores it as SettingValue.
        /// </summary>
        public virtual void ApplySetting(double setting)
        {
            // The instrument is set before the field is stored, so if Apply throws, SettingValue
            // keeps the previous setting.
            mSettingObj.Apply(setting);
            mSettingValue = setting;
        }

        /// <summary>
        /// Applies the setting, takes one reading, stores it as MeasValue and returns it.
        /// </summary>
        public virtual double MeasureAtSetting(double setting)
        {
            // The setting is applied before the reading is taken, so the stored reading belongs to
            // the stored setting.
            ApplySetting(setting);
            // If Measure throws, SettingValue already holds the new setting while MeasValue still
            // holds the old reading.
            mMeasValue = mMeasObj.Measure();
            return mMeasValue;
        }
    }
}
