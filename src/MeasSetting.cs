namespace Agilent.Dalvinor.MfgTools.MfgUtils
{
    /// <summary>
    /// MeasDelegate takes one reading. SettingDelegate applies a setting value.
    /// </summary>
    public delegate double MeasDelegate();
    public delegate void SettingDelegate(double setting);
}
