namespace Agilent.Dalvinor.MfgTools.MfgUtils
{
    /// <summary>
    /// Adds to the base iteration whether findMinMax looks for the largest reading instead of the
    /// smallest.
    /// </summary>
    public class FindMinMaxIteration : Iteration
    {
        private bool mFindMaximum = false;

        public FindMinMaxIteration(string iterationName,
            Setting settingObj,
            Meas measObj,
            double setting,
            double meas,
            double tolerance,
            int maxNumIterations,
            bool findMaximum)
            : base(iterationName, settingObj, measObj, setting, meas, tolerance, maxNumIterations, 0, 0)
        {
            mFindMaximum = findMaximum;
        }

        public virtual bool FindMaximum
        {
            get
            {
                return mFindMaximum;
            }
            set
            {
                mFindMaximum = value;
            }
        }
    }
}
