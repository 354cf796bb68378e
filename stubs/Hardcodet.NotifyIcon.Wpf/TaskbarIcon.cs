// Plain stand-in for the Hardcodet tray icon (the package is not served here). It puts no icon in
// the system tray; it keeps the icon and tooltip and shows a custom balloon in a popup at the
// bottom right of the screen, raising BalloonShowing and BalloonClosing on it as the real one does.
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Threading;

[assembly: XmlnsDefinition("http://www.hardcodet.net/taskbar", "Hardcodet.Wpf.TaskbarNotification")]

namespace Hardcodet.Wpf.TaskbarNotification
{
    public class TaskbarIcon : FrameworkElement
    {
        public static readonly RoutedEvent BalloonShowingEvent = EventManager.RegisterRoutedEvent(
            "BalloonShowing", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TaskbarIcon));

        public static readonly RoutedEvent BalloonClosingEvent = EventManager.RegisterRoutedEvent(
            "BalloonClosing", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TaskbarIcon));

        public static readonly DependencyProperty ParentTaskbarIconProperty = DependencyProperty.RegisterAttached(
            "ParentTaskbarIcon", typeof(TaskbarIcon), typeof(TaskbarIcon), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        private Popup balloonPopup;
        private DispatcherTimer balloonTimer;

        public System.Drawing.Icon Icon { get; set; }

        public string ToolTipText { get; set; }

        public event RoutedEventHandler TrayLeftMouseDown;
        public event RoutedEventHandler TrayRightMouseDown;
        public event RoutedEventHandler TrayBalloonTipClicked;

        public static void AddBalloonClosingHandler(DependencyObject element, RoutedEventHandler handler)
        {
            var uiElement = element as UIElement;
            if (uiElement != null) uiElement.AddHandler(BalloonClosingEvent, handler);
        }

        public static TaskbarIcon GetParentTaskbarIcon(DependencyObject element)
        {
            return (TaskbarIcon)element.GetValue(ParentTaskbarIconProperty);
        }

        /// <summary>Shows the balloon in a popup; a timeout closes it after that many milliseconds.</summary>
        public void ShowCustomBalloon(UIElement balloon, PopupAnimation animation, int? timeout)
        {
            CloseBalloon();
            balloon.SetValue(ParentTaskbarIconProperty, this);
            balloonPopup = new Popup
            {
                Child = balloon,
                AllowsTransparency = true,
                PopupAnimation = animation,
                Placement = PlacementMode.AbsolutePoint,
                HorizontalOffset = SystemParameters.WorkArea.Right - 250,
                VerticalOffset = SystemParameters.WorkArea.Bottom - 120,
                StaysOpen = true
            };
            balloon.MouseDown += (sender, e) => Raise(TrayBalloonTipClicked);
            balloonPopup.IsOpen = true;
            balloon.RaiseEvent(new RoutedEventArgs(BalloonShowingEvent, balloon));
            if (timeout.HasValue)
            {
                balloonTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(timeout.Value) };
                balloonTimer.Tick += (sender, e) => CloseBalloon();
                balloonTimer.Start();
            }
        }

        /// <summary>
        /// Raises BalloonClosing on the balloon; a handler that marks it handled closes the popup
        /// itself, else it closes at once.
        /// </summary>
        public void CloseBalloon()
        {
            if (balloonTimer != null) balloonTimer.Stop();
            if (balloonPopup == null) return;
            var popup = balloonPopup;
            balloonPopup = null;
            var args = new RoutedEventArgs(BalloonClosingEvent, popup.Child);
            popup.Child.RaiseEvent(args);
            if (!args.Handled) popup.IsOpen = false;
        }

        private void Raise(RoutedEventHandler handler)
        {
            if (handler != null) handler(this, new RoutedEventArgs());
        }
    }
}
