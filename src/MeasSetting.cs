namespace Agilent.Dalvinor.MfgTools.MfgUtils
{
    /// <summary>
    /// MeasDelegate takes one reading. SettingDelegate applies a setting value.
    /// </summary>
    public delegate double MeasDelegate();
    public delegate void SettingDelegate(double setting);

    /// <summary>
    /// A setting of the instrument: the delegate that applies it, and its limits and resolution.
    /// </summary>
    public class Setting
    {
        private SettingDelegate mSettingDelegate;
        private double mLowerLimit = 0.0;
        private double mUpperLimit = 0.0;
        private double mResolution = 0.0;

        public Setting(SettingDelegate settingDelegate, double lowerLimit, double upperLimit, double resolution)
        {
            mSettingDelegate = settingDelegate;
            mLowerLimit = lowerLimit;
            mUpperLimit = upperLimit;
            mResolution = resolution;
        }

        public virtual double LowerLimit
        {
            get
            {
                return mLowerLimit;
            }
        }
        public virtual double UpperLimit
        {
            get
            {
                return mUpperLimit;
            }
        }
        public virtual double Resolution
        {
            get
            {
                return mResolution;
            }
        }

        /// <summary>
        /// Sends the value to the instrument through the setting delegate.
        /// </summary>
        public virtual void Apply(double setting)
        {
            mSettingDelegate(setting);
        }
    }

    /// <summary>
    /// A measurement of the instrument, taken through its delegate.
    /// </summary>
    public class Meas
    {
        private MeasDelegate mMeasDelegate;

        public Meas(MeasDelegate measDelegate)
        {
            mMeasDelegate = measDelegate;
        }

        /// <summary>
        /// Takes one reading.
        /// </summary>
        public virtual double Measure()
        {
            return mMeasDelegate();
        }
    }
}
