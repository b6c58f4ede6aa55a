/*
 * Drives the login screen: on activation it restores the remembered user name from the first
 * stored print-setting entry. Login checks connectivity, authenticates through the authorization
 * service, saves or clears the remembered credentials, then opens the main window and closes this
 * one. The view is kept in step through property-change notifications, and the constructor gives
 * the main view model a reference back to this instance. Close ends the whole application.
 */
using System;
using System.Linq;
using System.Windows;
using Autofac;
using Caliburn.Micro;
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Service;
using Torrimex.Print.PrinterApi.Client;
using Torrimex.Print.PrinterApi.Model;
using Torrimex.Print.Wpf.Model;
using Torrimex.Print.Wpf.WpfHelpers;
using Torrimex.Printer.State.Contract;
using Melvetor.Squid.Contract;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Contract.Services;
using Melvetor.Squid.Logging.Contract;
using Melvetor.Squid.Lite.Extensions;

namespace Torrimex.Print.Wpf.ViewModels
{
    public class LoginViewModel : Screen
    {
        private string _userName;
        /// <summary>
        /// These setters raise change notifications by string name, so renaming a property means
        /// updating its literal too, or the bound view stops refreshing.
        /// </summary>
        public string UserName
        {
            get => _userName;
            set
            {
                _userName = value;
                NotifyOfPropertyChange("UserName");
            }
        }
        private string _password;

        public string Password
        {
            get => _password;
            set
            {
                _password = value;
                NotifyOfPropertyChange("Password");
            }
        }

        private bool _rememberMe;
        public bool RememberMe
        {
            get => _rememberMe;
            set
            {
                _rememberMe = value;
                NotifyOfPropertyChange("RememberMe");
            }
        }
        private string _errorMessage;
        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                _errorMessage = value;
                NotifyOfPropertyChange("ErrorMessage");
            }
        }

        private readonly IStateMachine<TorrimexSetting> _printSettingCollection;
        private IAuthorizationService _authorizationService;
        private ILifetimeScope _lifetimeScope;
        private readonly MainViewModel _mainViewModel;
        private readonly IWindowManager _windowManager;
        private readonly ILogService _logService;
        private readonly IOnlineConnectivityService _onlineConnectivityService;

        public LoginViewModel(
            IStateMachine<TorrimexSetting> printSettingCollection,
            IAuthorizationService authService,
            ILifetimeScope lifetimeScope,
            MainViewModel mainViewModel,
            IWindowManager windowManager,
            ILogService logService,
            IServerLocationService serverLocationService,
            IOnlineConnectivityService onlineConnectivityService
        )
        {
            _printSettingCollection = printSettingCollection;
            _authorizationService = authService;
            _lifetimeScope = lifetimeScope;
            _mainViewModel = mainViewModel;
            _windowManager = windowManager;
            _logService = logService;
            _onlineConnectivityService = onlineConnectivityService;
            // Gives the main view model a back-reference to this login screen.
            _mainViewModel._loginViewModel = this;
            var serverLocation = serverLocationService.GetServerLocation();
        }

        /// <summary>
        /// Async void so it can await the stored settings. A null or empty collection leaves
        /// RememberMe and UserName unchanged, and the user name is only filled in when RememberMe
        /// was saved as true. base.OnActivate runs only after the load completes.
        /// </summary>
        protected override async void OnActivate()
        {
            var torrimexPrintSetting = await _printSettingCollection.GetStateCollectionAsync();
            if (torrimexPrintSetting != null && torrimexPrintSetting.Any())
            {
                RememberMe = torrimexPrintSetting[0].RememberMe;
                if(RememberMe)
                    UserName = torrimexPrintSetting[0].UserName;
            }
            base.OnActivate();
        }

        /// <summary>
        /// This shows the main view page
        /// </summary>
        public async void Login()
        {
            // The wait cursor stays up across the awaits below and is released when this block
            // exits, including the early return when offline.
            using (new WaitCursor())
            {
                // The quick IsDeviceOnline check avoids a network probe. Only when it reports
                // offline does the code show a progress message and await an active check, and
                // login is abandoned if that check also fails.
                if (!_onlineConnectivityService.IsDeviceOnline())
                {
                    ErrorMessage = "Checking online connectivity...";
                    var isOnline = await _onlineConnectivityService.CheckOnlineNowAsync();
                    
                    if (!isOnline)
                    {
                        _logService.LogMessage("App offline, cannot login");
                        ErrorMessage = "You are currently offline. Please check your internet connection and try again";
                        return;
                    }
                }

                try
                {
                    var apiLogin = await _authorizationService.UserLogin(UserName, Password); // Login via API and store login to user instance
                    // On success the order is: settings saved, user name recorded, main window
                    // shown, this view closed if it is a Window, and the password cleared last.
                    if (apiLogin.Success)
                    {
                        //save torrimex print settings
                        SaveLoginCredentials();

                        //Store the username
                        User.Instance.UserName = UserName;

                        //Open Main Window
                        _windowManager.ShowWindow(_mainViewModel);

                        (this.GetView() as Window)?.Close();
                        Password = ""; // clear out the password for security
                    }
                    else
                    {
                        ErrorMessage = "The username or password is invalid. Please try again";
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions raised while awaiting the login call or running the success steps
                    // synchronously are logged with their details, while the user sees only a
                    // generic message.
                    _logService.LogMessage("Error logging in", ErrorLevel.Error, ex);
                    ErrorMessage = "Oops, something went wrong. It could be that you have no internet. Please check your internet connection and try again";
                }
            }
            
        }

        /// <summary>
        /// Updates only the first stored settings entry and writes the whole collection back, and
        /// an empty collection means nothing is saved. With RememberMe true it stores the user name
        /// and the password passed through Encryptor.Encrypt; otherwise it blanks both.
        /// </summary>
        private async void SaveLoginCredentials()
        {
            // Password is read before the first await because Login resumes once this method
            // yields and clears Password straight away. Reading it later would store the emptied
            // value.
            var password = Password;
            var printSetting = await _printSettingCollection.GetStateCollectionAsync();
            if (printSetting.Count <= 0) return;
            if (RememberMe)
            {

                printSetting[0].RememberMe = RememberMe;
                printSetting[0].UserName = UserName;
                printSetting[0].Password = Encryptor.Encrypt(password);
            }
            else
            {
                printSetting[0].RememberMe = RememberMe;
                printSetting[0].UserName = "";
                printSetting[0].Password = "";
            }
 
            await _printSettingCollection.SetStateCollection(printSetting);

        }

        /// <summary>
        /// Close the aplication
        /// </summary>
        public void Close()
        {
            // Shuts down the whole application, not just the login window.
            Application.Current.Shutdown();
        }
    }
}
