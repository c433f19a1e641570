/*
 * The start of the I/O view, called by the host. It creates the view with its own IOSystem, shows
 * it in the host's parent through TpsCtrlIOSignals.ShowMe (which builds the filter panel) and sets
 * its state from the controller's operating mode. The host calls
 * ITpsViewIoBackgroundLoading.BackgroundLoad once the window has a handle, and TabPageActivate /
 * TabPageDeActivate when its tab is switched.
 */
using System;
using System.Windows.Forms;

using DRAVEVIO.Robotics.Dcl;

namespace DRAVEVIO.Robotics.Tps.Controls
{
    /// <summary>
    /// Creates the I/O view.
    /// </summary>
    public static class TpsViewIOFactory
    {
        /// <summary>
        /// Creates the I/O view and shows it in parent.
        /// </summary>
        public static TpsCtrlTbPgDlg CreateView(Control parent)
        {
            TpsCtrlIOViewObjects view = null;
            try
            {
                view = new TpsCtrlIOViewObjects(null);
                ((TpsCtrlIOSignals)view).ShowMe(parent);

                using (Controller controller = new Controller())
                {
                    view.InternalState = (controller.OperatingMode == Controller.OperatingModeType.Auto)
                        ? TpsCtrlIOSignals.InternalStateType.ReadOnlyAuto
                        : TpsCtrlIOSignals.InternalStateType.Normal;
                }
            }
            catch (GeneralException ex)
            {
                ExceptionHelp.ReThrowException("TpsViewIOFactory", "CreateView", ex);
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException("TpsViewIOFactory", "CreateView", ex);
            }
            return view;
        }
    }
}
