/*
 * The filter limit of the I/O view, kept in the pendant's system settings under "IO Filter" /
 * "IOFilterValue", the entry that TpsCtrlIOSignals.GetFilterFromFPSys creates with 100.
 */
using System;

using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Tps.Settings;

namespace DRAVEVIO.Robotics.Tps.Controls
{
    /// <summary>
    /// Reads and stores the I/O filter limit.
    /// </summary>
    public class FPIOFilterSettings : IDisposable
    {
        private const string _IOFILTER = "IO Filter";
        private const string _IOFILTERVALUE = "IOFilterValue";

        private TpsFPSystemSettings _fpSys;

        /// <summary>
        /// Constructor
        /// </summary>
        public FPIOFilterSettings()
        {
            try
            {
                _fpSys = new TpsFPSystemSettings(string.Empty);
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "FPIOFilterSettings", ex);
            }
        }

        /// <summary>
        /// The stored limit, or null when none is stored.
        /// </summary>
        public string FilterLimit
        {
            get { return _fpSys.GetProperty(_IOFILTER, _IOFILTERVALUE); }
        }

        /// <summary>
        /// Sets the limit and writes the settings file.
        /// </summary>
        public void SetAndStoreFilterLimit(string limit)
        {
            try
            {
                _fpSys.SetProperty(_IOFILTER, _IOFILTERVALUE, limit);
                _fpSys.StoreSettings();
            }
            catch (GeneralException ex)
            {
                ExceptionHelp.ReThrowException(this, "SetAndStoreFilterLimit", ex);
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "SetAndStoreFilterLimit", ex);
            }
        }

        public void Dispose()
        {
            _fpSys = null;
        }
    }
}
