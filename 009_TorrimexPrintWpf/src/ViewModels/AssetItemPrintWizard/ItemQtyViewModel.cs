/*
 * Sets how many labels a print job produces and, when serial numbers are known, collects them by
 * barcode scanning. PrintQuantity has no field of its own and reads and writes the shared
 * PrintModel, so the value carries across wizard steps. Each scanned GS1 serial number is added to
 * SerialNumbers on the dispatcher and immediately published as a PrintSingleSerialTagMessage
 * carrying a clone of the model. This continues until the list holds PrintQuantity entries.
 * Duplicate serials and scans past that cap only raise information toasts. IsValid hands the
 * collected list to the model in serial mode, and otherwise requires a positive quantity.
 */
using Autofac;
using Caliburn.Micro;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Model.Dto.Skus;
using Torrimex.Print.PrinterApi;
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.Messenger.Messages;
using Torrimex.Print.PrinterApi.Model;
using Torrimex.Print.Wpf.Messages;
using Torrimex.Print.Wpf.Model;
using Polly;
using Melvetor.Squid.Logging;
using Melvetor.Squid.Logging.Contract;
using Melvetor.Squid.Messaging.Registration;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using Melvetor.Squid.Parsers.Gs1;

namespace Torrimex.Print.Wpf.ViewModels.AssetItemPrintWizard
{
    public class ItemQtyViewModel : TorrimexWizardViewModelBase
    {
        private string _serialNumberWedge;
        private bool _isSerialKnown;
        private ObservableCollection<string> _serialNumbers = new ObservableCollection<string>();
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Reset to the full quantity whenever PrintQuantity is set and again on initialisation.
        /// </summary>
        private int _printQuantityRemaining;
        private readonly PrintModel _printModel;
        private IBarcodeScanner _barcodeScanner;
        ///=============Ctors============//
        public ItemQtyViewModel(IWindowManager windowManager,
            ILogService logger,
            IEventAggregator eventAggregator,
            PrintModel printModel,
            IBarcodeScannerFactory barcodeScannerFactory,
            int qty)
            : base(windowManager, logger)
        {
            _eventAggregator = eventAggregator;
            _printModel = printModel;
            _barcodeScanner = barcodeScannerFactory.GetBarcodeScanner();
            // The constructor quantity is written straight into the shared print model through the
            // PrintQuantity setter.
            PrintQuantity = qty;

            // The replacement scanner is not started or hooked up here; that happens on the next
            // OnActivate.
            this.Register<BarcodeSettingsChangedMessage>(m =>
            {
                _barcodeScanner.StopScanner();
                _barcodeScanner.OnGs1ValuesReceived -= _barcodeScanner_OnBarcodeRead;
                _barcodeScanner = barcodeScannerFactory.GetBarcodeScanner();
            });
        }

        public string SerialNumberWedge
        {
            get => _serialNumberWedge;
            set
            {
                _serialNumberWedge = value;
                NotifyOfPropertyChange(nameof(SerialNumberWedge));
            }
        }

        public bool IsSerialKnown
        {
            get => _isSerialKnown;
            set
            {
                _isSerialKnown = value;
                NotifyOfPropertyChange(nameof(IsSerialKnown));
            }
        }

        /// <summary>
        /// Every set also resets PrintQuantityRemaining to the new value.
        /// </summary>
        public int PrintQuantity
        {
            get => _printModel.PrintQuantity;
            set
            {
                _printModel.PrintQuantity = value;
                NotifyOfPropertyChange(nameof(PrintQuantity));
                PrintQuantityRemaining = value;
            }
        }

        public int PrintQuantityRemaining
        {
            get => _printQuantityRemaining;
            set
            {
                _printQuantityRemaining = value;
                NotifyOfPropertyChange(nameof(PrintQuantityRemaining));
            }
        }

        public bool UseInnerSku => _printModel.UseInnerSku;
        public bool DontUseInnerSku => !_printModel.UseInnerSku;

        public ObservableCollection<string> SerialNumbers
        {
            get => _serialNumbers;
            set
            {
                _serialNumbers = value;
                NotifyOfPropertyChange(nameof(SerialNumbers));
            }
        }

        ///=============Methods============//
        protected override void OnInitialize()
        {
            base.OnInitialize();
            PrintQuantityRemaining = _printModel.PrintQuantity;
        }

        protected override async void OnActivate()
        {
            base.OnActivate();
            try
            {
                // The handler is attached only when StartScanner returns true, and it is removed
                // first so repeated activations do not subscribe twice.
                if (await _barcodeScanner.StartScanner())
                {
                    _barcodeScanner.OnGs1ValuesReceived -= _barcodeScanner_OnBarcodeRead;
                    _barcodeScanner.OnGs1ValuesReceived += _barcodeScanner_OnBarcodeRead;
                }
            }
            catch (Exception e)
            {
                _eventAggregator.PublishOnCurrentThread(new ToastMessage()
                {
                    Type = ToastType.Error,
                    Title = "Barcode Error",
                    Description = e.Message
                });
            }
        }

        private void _barcodeScanner_OnBarcodeRead(object sender, Dictionary<AII, string> scannedAis)
        {
            // Scans are ignored entirely unless serial mode is on, and only serial-number
            // identifiers are acted on.
            if (scannedAis == null || !IsSerialKnown)
            {
                return;
            }
            foreach (var ai in scannedAis)
            {
                //just for Serial Tags
                if (ai.Key.AI == Gs1AICode.SerialNumber)
                {
                    // This caps the list at the job's quantity; for example, with a quantity of 5
                    // a sixth distinct serial produces the Complete toast instead of a print.
                    if (SerialNumbers.Count < _printModel.PrintQuantity)
                    {
                        if (!SerialNumbers.Contains(ai.Value))
                        {
                            // The collection change and the print request both run on the
                            // dispatcher thread through Invoke.
                            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                                new Action(() =>
                                {
                                    SerialNumbers.Add(ai.Value);
                                    //Print Label
                                    _eventAggregator.PublishOnCurrentThread(new PrintSingleSerialTagMessage
                                    {
                                        Model = _printModel.Clone(),
                                        SerialNumber = ai.Value
                                    });
                                }));
                        }
                        else
                        {
                            _eventAggregator.PublishOnCurrentThread(new ToastMessage()
                            {
                                Type = ToastType.Information,
                                Title = "Duplicate",
                                Description = $"This Serial Number had already been printed: {ai.Value}"
                            });
                        }
                    }
                    else
                    {
                        _eventAggregator.PublishOnCurrentThread(new ToastMessage()
                        {
                            Type = ToastType.Information,
                            Title = "Complete",
                            Description = "All tags for this print job have been scheduled/printed"
                        });
                    }
                }
            }
        }

        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);
            _barcodeScanner.StopScanner();
            _barcodeScanner.OnGs1ValuesReceived -= _barcodeScanner_OnBarcodeRead;
        }

        /// <summary>
        /// Removing a serial lowers the count, so another scan can be accepted under the quantity
        /// cap.
        /// </summary>
        public void RemoveSerialNumber(object serialNumber)
        {
            SerialNumbers.Remove(serialNumber.ToString());
        }

        public override string PageName => "Item Quantity";

        internal override bool IsValid()
        {
            if (IsSerialKnown)
            {
                // The model receives the collection reference itself, so later changes to
                // SerialNumbers are visible through the model.
                _printModel.SerializedList = SerialNumbers;
                // Serial mode needs at least one scanned serial; otherwise the page is valid
                // whenever the quantity is positive.
                return SerialNumbers.Any();
            }
            return PrintQuantity > 0;
        }
    }
}
