/*
 * Copies values from a parsed GS1 barcode into the wizard's editable property lists.
 * UpdateItemPropertiesFromBarcode walks the scanned application identifiers and maps each
 * recognised one to a TemplateDataTypes value. It then hands that value to UpdateSgtinProperty,
 * which sets the matching entry in both the outer and inner extended property lists on the UI
 * thread. The lists are assigned through their properties, and an update only reaches lists that
 * are already set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Caliburn.Micro;
using Torrimex.Client.Model.Enums;
using Torrimex.Print.PrinterApi;
using Torrimex.Print.PrinterApi.Model;
using Melvetor.Squid.Logging.Contract;
using Melvetor.Squid.Parsers.Gs1;

namespace Torrimex.Print.Wpf.ViewModels
{
    public abstract class TorrimexBarcodePropertiesWizardViewModelBase :
        TorrimexWizardViewModelBase
    {
        private TrulyObservableCollection<SubstringPropertyModel> _extendedPropertiesList;

        /// <summary>
        /// Both lists are searched by DataType on every barcode update, so a scanned value only
        /// lands in a property that has an entry with a matching DataType here or in the inner
        /// list.
        /// </summary>
        public TrulyObservableCollection<SubstringPropertyModel> ExtendedPropertiesViewList
        {
            get => _extendedPropertiesList;
            set
            {
                _extendedPropertiesList = value;
                NotifyOfPropertyChange(() => ExtendedPropertiesViewList);
            }
        }

        private TrulyObservableCollection<SubstringPropertyModel> _innerExtendedPropertiesList;

        public TrulyObservableCollection<SubstringPropertyModel> InnerExtendedPropertiesViewList
        {
            get => _innerExtendedPropertiesList;
            set
            {
                _innerExtendedPropertiesList = value;
                NotifyOfPropertyChange(() => InnerExtendedPropertiesViewList);
            }
        }


        public TorrimexBarcodePropertiesWizardViewModelBase(IWindowManager windowManager, ILogService logger) 
            : base(windowManager, logger)
        {

        }

        /// <summary>
        /// A null dictionary does nothing, and identifiers not handled below are ignored. Each
        /// recognised identifier overwrites whatever value the matching property held.
        /// </summary>
        protected void UpdateItemPropertiesFromBarcode(Dictionary<AII, string> scannedAis)
        {
            if (scannedAis == null) return; //If the scanned barcode has no AIs, we can just return

            foreach (var scannedAi in scannedAis)
            {
                //10 = Box Numbers
                if (scannedAi.Key.AI == Gs1AICode.Batch_Lot_Number)
                {
                    UpdateSgtinProperty(TemplateDataTypes.BoxNo, scannedAi.Value);
                }
                //17 = Expiry Date
                else if (scannedAi.Key.AI == Gs1AICode.ExpiryDate_YYMMDD)
                {
                    try
                    {
                        // Only the text before the first space is kept, so a value such as "240131
                        // extra" becomes "240131". If splitting throws, the raw value is written
                        // instead.
                        var value = scannedAi.Value.Split(' ');
                        UpdateSgtinProperty(TemplateDataTypes.ExpiryDate, value[0]);
                    }
                    catch
                    {
                        UpdateSgtinProperty(TemplateDataTypes.ExpiryDate, scannedAi.Value);
                    }
                }
                //23 = Lot Number
                else if (scannedAi.Key.AI == Gs1AICode.LotNumber)
                {
                    UpdateSgtinProperty(TemplateDataTypes.LotNumber, scannedAi.Value);
                }
                //21 = SgtinSerialNumber
                else if (scannedAi.Key.AI == Gs1AICode.SerialNumber)
                {
                    UpdateSgtinProperty(TemplateDataTypes.SerialNo, scannedAi.Value);
                }
                //13 = packing date (YYMMDD) with dateformate
                else if (scannedAi.Key.AI == Gs1AICode.PackingDate_YYMMDD)
                {
                    try
                    {
                        // Same first-token rule and fallback as the expiry date above.
                        var value = scannedAi.Value.Split(' ');
                        UpdateSgtinProperty(TemplateDataTypes.PackagingDate, value[0]);
                    }
                    catch
                    {
                        UpdateSgtinProperty(TemplateDataTypes.PackagingDate, scannedAi.Value);
                    }
                }
                //11 = production date (YYMMDD) with dateformate
                else if (scannedAi.Key.AI == Gs1AICode.ProductionDate_YYMMDD)
                {
                    try
                    {
                        // Same first-token rule and fallback as the expiry date above.
                        var value = scannedAi.Value.Split(' ');
                        UpdateSgtinProperty(TemplateDataTypes.ProductionDate, value[0]);
                    }
                    catch
                    {
                        UpdateSgtinProperty(TemplateDataTypes.ProductionDate, scannedAi.Value);
                    }
                }
            }
        }
        /// <summary>
        /// Runs synchronously through the UI dispatcher, so the calling thread waits until both
        /// lists are updated and may itself be a non-UI thread.
        /// </summary>
        private void UpdateSgtinProperty(TemplateDataTypes dataType, string value)
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                // An InvalidOperationException during lookup or assignment is swallowed. If it
                // occurs after the outer list was updated, that change stays while the inner list
                // keeps its old value.
                try{
                    // Only the first entry with the given data type is changed in each list, and
                    // an unassigned list is skipped.
                    var extendedProperty = ExtendedPropertiesViewList?.FirstOrDefault(x => x.DataType == dataType);
                    if (extendedProperty != null) extendedProperty.Value = value;
                    var innerExtendedProperty = InnerExtendedPropertiesViewList?.FirstOrDefault(x => x.DataType == dataType);
                    if (innerExtendedProperty != null) innerExtendedProperty.Value = value;
                } 
                catch (InvalidOperationException) { }
            }));
            
        }
    }
}
