using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Windows.Threading;

namespace Claim_Management
{
    /// <summary>
    /// The busy cursor and the dimming of a window behind a dialog.
    /// </summary>
    public static class UiServices
    {
        private static bool IsBusy;

        /// <summary>
        /// Shows the wait cursor until the dispatcher is idle again.
        /// </summary>
        public static void SetBusyState()
        {
            SetBusyState(true);
        }

        private static void SetBusyState(bool busy)
        {
            if (busy == IsBusy)
                return;
            IsBusy = busy;
            Mouse.OverrideCursor = busy ? Cursors.Wait : null;
            if (IsBusy)
            {
                new DispatcherTimer(TimeSpan.FromSeconds(0), DispatcherPriority.ApplicationIdle, dispatcherTimer_Tick, Application.Current.Dispatcher);
            }
        }

        private static void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            SetBusyState(false);
            ((DispatcherTimer)sender).Stop();
        }

        /// <summary>
        /// Dims the window behind a dialog.
        /// </summary>
        public static void ApplyEffect(Window win)
        {
            win.Effect = new BlurEffect { Radius = 4 };
        }

        /// <summary>
        /// Removes the dimming.
        /// </summary>
        public static void ClearEffect(Window win)
        {
            win.Effect = null;
        }
    }
}
