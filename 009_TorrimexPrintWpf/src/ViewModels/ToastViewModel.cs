/*
 * Shows short notifications in one reused window. ShowNotification sets the bound type, title and
 * message, logs them, opens the window only if it is not already active, and restarts the close
 * timer. When the timer ticks, or Close is called, the timer stops and the window closes, so a
 * call while the window is open only replaces its text and restarts the countdown.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using Caliburn.Micro;
using Torrimex.Print.Wpf.Model;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Logging.Contract;

namespace Torrimex.Print.Wpf.ViewModels
{
    /// <summary>
    /// A small notification window at the bottom right of the screen that closes itself after a
    /// few seconds; a new notification replaces the one shown.
    /// </summary>
    public class ToastViewModel : Screen
    {
        private static readonly TimeSpan ShowTime = TimeSpan.FromSeconds(4);
        private readonly ILogService _logger;
        private readonly DispatcherTimer _closeTimer;
        private ToastType _type;
        private string _title;
        private string _message;

        public ToastViewModel(ILogService logger)
        {
            _logger = logger;
            // DispatcherTimer ticks on the thread that created it, so the close runs on the UI
            // thread.
            _closeTimer = new DispatcherTimer { Interval = ShowTime };
            _closeTimer.Tick += (s, e) =>
            {
                // The timer repeats every interval, so it is stopped here before closing the
                // window.
                _closeTimer.Stop();
                TryClose();
            };
        }

        public ToastType Type
        {
            get => _type;
            set
            {
                _type = value;
                NotifyOfPropertyChange(nameof(Type));
            }
        }

        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                NotifyOfPropertyChange(nameof(Title));
            }
        }

        public string Message
        {
            get => _message;
            set
            {
                _message = value;
                NotifyOfPropertyChange(nameof(Message));
            }
        }

        /// <summary>
        /// Shows the notification (and logs it); must run on the UI thread.
        /// </summary>
        public void ShowNotification(ToastType type, string title, string message)
        {
            Type = type;
            Title = title;
            Message = message;
            // Errors are logged at Warning level and every other type at Info.
            _logger.LogMessage($"{type}: {title} - {message}", type == ToastType.Error ? ErrorLevel.Warning : ErrorLevel.Info);
            if (!IsActive)
            {
                // The window sits 10 pixels in from the right and bottom of the work area (the
                // screen minus the taskbar). For example, a work area ending at x 1920 gives Left
                // 1560 for the 350-wide window.
                var area = SystemParameters.WorkArea;
                IoC.Get<IWindowManager>().ShowWindow(this, null, new Dictionary<string, object>
                {
                    ["Left"] = area.Right - 360,
                    ["Top"] = area.Bottom - 140,
                    ["Width"] = 350.0,
                    ["Height"] = 130.0,
                    ["WindowStyle"] = WindowStyle.ToolWindow,
                    ["ShowActivated"] = false,
                    ["Topmost"] = true,
                    ["Title"] = "Melvetor Print"
                });
            }
            // Stop then Start resets the countdown, so each notification stays up for the full
            // ShowTime.
            _closeTimer.Stop();
            _closeTimer.Start();
        }

        public void Close()
        {
            _closeTimer.Stop();
            TryClose();
        }
    }
}
