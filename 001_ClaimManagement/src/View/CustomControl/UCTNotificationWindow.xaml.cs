/*
 * Shows a notification balloon for a Hardcodet TaskbarIcon, with a headline and a description
 * bound through two string dependency properties that are empty by default. The constructor hooks
 * the icon's balloon-closing event, and the handler marks it handled so the icon does not close
 * the popup itself. The hosting Popup is shut in OnFadeOutCompleted instead. Clicking the close
 * image asks the parent icon to close the balloon.
 */
namespace Claim_Management.View.CustomControl {
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;
    using System.Windows;
    using Hardcodet.Wpf.TaskbarNotification;
    using System.Windows.Input;
    using System;

    public partial class UCTNotificationWindow : UserControl {
        #region Dependency Properties

        public static readonly DependencyProperty BalloonTextProperty =
            DependencyProperty.Register("BalloonText", typeof(string), typeof(UCTNotificationWindow),
                                        new FrameworkPropertyMetadata(""));

        public static readonly DependencyProperty BalloonTextDescriptionProperty =
            DependencyProperty.Register("BalloonTextDescription", typeof(string), typeof(UCTNotificationWindow),
                                        new FrameworkPropertyMetadata(""));

        #endregion

        #region Private Fields

        private bool isClosing;

        #endregion

        #region Public Constructors

        public UCTNotificationWindow() {
            this.InitializeComponent();
            TaskbarIcon.AddBalloonClosingHandler(this, this.OnBalloonClosing);
        }

        #endregion

        #region Public Properties

        public string BalloonText {
            get { return (string)this.GetValue(BalloonTextProperty); }
            set { this.SetValue(BalloonTextProperty, value); }
        }

        public string BalloonTextDescription {
            get { return (string)this.GetValue(BalloonTextDescriptionProperty); }
            set { this.SetValue(BalloonTextDescriptionProperty, value); }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Assumes the control is shown as a TaskbarIcon balloon; outside one no parent icon is
        /// found and the call on it fails.
        /// </summary>
        private void imgClose_MouseDown(object sender, MouseButtonEventArgs e) {
            TaskbarIcon taskBar = TaskbarIcon.GetParentTaskbarIcon(this);
            taskBar.CloseBalloon();
        }

        private void grid_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e) {
        }

        private void OnBalloonClosing(object sender, RoutedEventArgs e) {
            e.Handled = true;
            this.isClosing = true;
        }

        /// <summary>
        /// Parent must be the Popup hosting the balloon, or the cast throws; closing it removes the
        /// balloon from the screen.
        /// </summary>
        private void OnFadeOutCompleted(object sender, EventArgs e) {
            var pp = (Popup)Parent;
            pp.IsOpen = false;
        }

        #endregion

    }
}
