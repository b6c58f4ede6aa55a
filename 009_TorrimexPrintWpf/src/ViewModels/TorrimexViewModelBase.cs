/*
 * Base class for Caliburn.Micro screens that holds a window manager and logger, tracks a user
 * input state with change notification, shows toast notifications and opens modal dialogs.
 * ShowDialog and ShowTorrimexMessageBox both build their window settings through GetDialogSettings
 * and pass them to the window manager. SetValidationFailedState combines the input state and the
 * toast path. One toast view model is created on first use and reused, and deactivation calls
 * Unregister before the base handling.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Windows;
using Caliburn.Micro;
using Torrimex.Print.PrinterApi.Messenger;
using Torrimex.Print.Wpf.Model;
using Point = System.Windows.Point;
using Screen = Caliburn.Micro.Screen;
using Melvetor.Squid.Logging.Contract;

namespace Torrimex.Print.Wpf.ViewModels
{
    public abstract class TorrimexViewModelBase : Screen
    {
        protected readonly IWindowManager WindowManager;
        public readonly ILogService Logger;
        
        public TorrimexViewModelBase(IWindowManager windowManager, ILogService logger)
        {
            WindowManager = windowManager;
            Logger = logger;
        }

        public virtual string PageName { get; set; }

        private UserInputStateType _userInputState;

        /// <summary>
        /// The setter raises change notification on every assignment, even when the value is
        /// unchanged.
        /// </summary>
        public UserInputStateType UserInputState
        {
            get { return _userInputState; }
            set
            {
                _userInputState = value;
                NotifyOfPropertyChange("UserInputState");
            }
        }

        /// <summary>
        /// Stays null until the first toast is requested; every later toast goes through the same
        /// instance.
        /// </summary>
        private ToastViewModel _toastVm;
        protected void CreateToastNotification(ToastType type, string title, string message)
        {
            // Invoke runs the delegate synchronously on the UI thread, so a caller on a background
            // thread waits until the toast is shown. The toast view model is also always created
            // on that thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                try
                {
                    if (_toastVm == null)
                    {
                        _toastVm = new ToastViewModel(Logger);
                    }
                    _toastVm.ShowNotification(type, title, message);
                }
                catch (Exception)
                {
                    // If there is somehow issues with the toast, don't let that stop the system from progressing.
                }
            });
        }

        protected override void OnDeactivate(bool close)
        {
            // Invoked when the screen is no longer activated.
            // This can occur from either a call to TryClose, or
            // being combined with another potential deactivation action.
            // It typically indicates that the screen was closed.
            this.Unregister();
            base.OnDeactivate(close);
        }

        public void SetValidationFailedState(string message)
        {
            // The state is set before the toast, so bindings see the invalid state even if the
            // toast fails, since toast exceptions are swallowed.
            UserInputState = UserInputStateType.Invalid;
            CreateToastNotification(ToastType.Error, "Validation Error", message);
        }

        public bool ShowDialog(TorrimexViewModelBase vm, int height = 600, int width = 700, IDictionary<string, object> additionalSettings = null)
        {
            var dialogSettings = GetDialogSettings(vm, height, width, additionalSettings);
            // The window manager returns a nullable result; null counts as false, so the method
            // returns true only when the dialog explicitly reports true.
            return this.WindowManager.ShowDialog(vm, null, dialogSettings) ?? false;
        }
                
        public void ShowTorrimexMessageBox(TorrimexMessageBoxModel messageBoxConfig) 
        {
            // No view model is passed, so the settings carry no Title entry, only a fixed 200 by
            // 500 size and the default window options.
            var dialogSettings = GetDialogSettings(null, 200, 500);
            var messageBoxViewModel = new TorrimexMessageBoxViewModel(messageBoxConfig);
            this.WindowManager.ShowDialog(messageBoxViewModel, null, dialogSettings);
        }

        private static IDictionary<string, object> GetDialogSettings(TorrimexViewModelBase vm, int height, int width, IDictionary<string, object> additionalSettings = null)
        {
            // ExpandoObject serves as a string-keyed dictionary that the window manager applies as
            // window properties.
            IDictionary<string, object> settings = new ExpandoObject();
            settings["Height"] = height;
            settings["Width"] = width;
            var pageName = vm?.PageName;
            // The title is set only for a non-empty page name; for example, PageName "Setup" gives
            // the fixed prefix followed by "Setup".
            if(!string.IsNullOrEmpty(pageName))
            {
                settings["Title"] = "Melvetor Print - " + pageName;
            }
            settings.Add("SizeToContent", SizeToContent.Manual);
            settings.Add("WindowStartupLocation", WindowStartupLocation.CenterOwner);
            settings.Add("WindowStyle", WindowStyle.ToolWindow);
            settings.Add("ResizeMode", ResizeMode.NoResize);
            if(additionalSettings != null)
            {
                foreach(var kvp in additionalSettings)
                {
                    // Caller entries override the defaults. For example, ResizeMode CanResize
                    // replaces NoResize, and unknown keys are added. Checking first avoids the
                    // exception Add throws on an existing key.
                    if(settings.ContainsKey(kvp.Key))
                    {
                        settings[kvp.Key] = kvp.Value;
                    }
                    else
                    {
                        settings.Add(kvp.Key, kvp.Value);
                    }
                }
            }
            
            return settings;
        }
    }
}
