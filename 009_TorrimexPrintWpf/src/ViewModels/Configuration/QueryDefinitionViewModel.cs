/*
 * Backs a dialog for editing the list of query definitions of one QueryDefinitionType. On
 * activation it subscribes to changes in the list and to property changes of each item, so that
 * any add, remove or edit sets CanSave. On deactivation it drops those subscriptions. For the Item
 * type, activation also fills EntityPropertyList with the Item search property names, followed by
 * the names of the Item extended properties fetched from the repository. Saving does not persist
 * anything: it clears CanSave and closes with true, and the owner reads QueryDefinitionList
 * afterwards.
 */
using Caliburn.Micro;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Model.Dto.ExtendedProperties;
using Torrimex.Client.Model.Query;
using Torrimex.Client.Model.Query.Builder;
using Torrimex.Print.PrinterApi.Constants;
using Torrimex.Print.PrinterApi.Enums;
using Torrimex.Print.PrinterApi.Extensions;
using Torrimex.Print.PrinterApi.Model;
using Torrimex.Print.Wpf.Model;
using Torrimex.Print.Wpf.Views.Configuration;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Logging.Contract;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;

namespace Torrimex.Print.Wpf.ViewModels.Configuration
{
    public class QueryDefinitionViewModel : TorrimexViewModelBase
    {
        private readonly IExtendedPropertyRepo _extendedPropertyRepo;
        private readonly QueryDefinitionType _queryDefinitionType;

        private ObservableCollection<QueryDefinition> _queryDefinitionList = new ObservableCollection<QueryDefinition>();
        private ObservableCollection<string> _entityPropertyList = new ObservableCollection<string>();

        private bool _canSave;
        public ObservableCollection<QueryDefinition> QueryDefinitionList
        {
            get => _queryDefinitionList;
            set
            {
                _queryDefinitionList = value;
                NotifyOfPropertyChange(() => QueryDefinitionList);
            }
        }

        /// <summary>
        /// This list and the two after it hold every value of their enum, built once per instance
        /// to supply the drop-downs.
        /// </summary>
        public ObservableCollection<ComparisonOperator> ComparisonOperatorList { get; } = new ObservableCollection<ComparisonOperator>(Enum.GetValues(typeof(ComparisonOperator)).Cast<ComparisonOperator>());

        public ObservableCollection<QueryLogicalOperator> LogicalOperatorList { get; } = new ObservableCollection<QueryLogicalOperator>(Enum.GetValues(typeof(QueryLogicalOperator)).Cast<QueryLogicalOperator>());

        public ObservableCollection<QueryDefinitionDataType> DataTypeList { get; } = new ObservableCollection<QueryDefinitionDataType>(Enum.GetValues(typeof(QueryDefinitionDataType)).Cast<QueryDefinitionDataType>());
        
        /// <summary>
        /// The value options are the keys of QueryDefinitionConstants.Values.
        /// </summary>
        public ObservableCollection<string> ValueOptionList { get; } = new ObservableCollection<string>(QueryDefinitionConstants.Values.Keys);

        public ObservableCollection<string> EntityPropertyList
        {
            get => _entityPropertyList;
            set
            {
                _entityPropertyList = value;
                NotifyOfPropertyChange(() => EntityPropertyList);
            }
        }
                
        public bool CanSave
        {
            get => _canSave;
            set
            {
                _canSave = value;
                NotifyOfPropertyChange(() => CanSave);
            }
        }

        public string Title => $"{_queryDefinitionType} Query Definition";

        public QueryDefinitionViewModel(IWindowManager windowManager, ILogService logger, IExtendedPropertyRepo extendedPropertyRepo, QueryDefinitionType queryDefinitionType) : base(windowManager, logger)
        {
            _extendedPropertyRepo = extendedPropertyRepo;
            _queryDefinitionType = queryDefinitionType;
            PageName = Title;
        }

        /// <summary>
        /// Dispatcher.Invoke blocks until the action has run on the UI thread. Because the method
        /// is virtual, a subclass can change how the action is marshalled.
        /// </summary>
        protected virtual void RunOnDispatcher(Action action)
        {
            Application.Current.Dispatcher.Invoke(action);
        }

        /// <summary>
        /// This is async void, so the caller does not wait for the property load.
        /// LoadItemProperties catches and logs its own errors.
        /// </summary>
        protected override async void OnActivate()
        {
            base.OnActivate();

            // Removing the handler before adding it keeps a repeated activation from subscribing
            // twice. Removing a handler that was never attached does nothing.
            _queryDefinitionList.CollectionChanged -= _queryDefinitionList_CollectionChanged;
            _queryDefinitionList.CollectionChanged += _queryDefinitionList_CollectionChanged;

            // Items that were already in the list before activation raise no CollectionChanged
            // event, so they are hooked up here.
            foreach (var queryDefinition in _queryDefinitionList)
            {
                queryDefinition.PropertyChanged -= _queryDefinitionList_PropertyChanged;
                queryDefinition.PropertyChanged += _queryDefinitionList_PropertyChanged;
            }

            if (_queryDefinitionType == QueryDefinitionType.Item)
            {
                await LoadItemProperties();
            }
        }

        /// <summary>
        /// On Add only NewItems is set, on Remove only OldItems, and on Replace both are set, so
        /// added items start reporting edits and removed items stop.
        /// </summary>
        private void _queryDefinitionList_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (QueryDefinition newItem in e.NewItems)
                {
                    newItem.PropertyChanged -= _queryDefinitionList_PropertyChanged;
                    newItem.PropertyChanged += _queryDefinitionList_PropertyChanged;
                }
            }

            if (e.OldItems != null)
            {
                foreach (QueryDefinition oldItem in e.OldItems)
                {
                    oldItem.PropertyChanged -= _queryDefinitionList_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Any property change on any item marks the list as dirty, without comparing old and new
        /// values.
        /// </summary>
        private void _queryDefinitionList_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            CanSave = true;
        }

        /// <summary>
        /// Detaching keeps the items from calling back into this view model while it is inactive.
        /// </summary>
        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);

            _queryDefinitionList.CollectionChanged -= _queryDefinitionList_CollectionChanged;
            foreach (var queryDefinition in _queryDefinitionList)
            {
                queryDefinition.PropertyChanged -= _queryDefinitionList_PropertyChanged;
            }
        }

        /// <summary>
        /// Adding the item raises CollectionChanged, which subscribes to it. CanSave is set here
        /// directly because the add alone raises no item PropertyChanged.
        /// </summary>
        public void NewQueryDefinition()
        {
            try
            {
                RunOnDispatcher(() =>
                {
                    QueryDefinitionList.Add(QueryDefinition.NewItemQueryDefinition());
                    CanSave = true;
                });
            }
            catch (Exception ex)
            {
                Logger.LogMessage("Error adding new Query Definition", ErrorLevel.Error, ex);
            }
        }

        /// <summary>
        /// If the item is not in the list, Remove returns false, but CanSave is still set.
        /// </summary>
        public void DeleteFieldMapping(QueryDefinition queryDefinition)
        {
            try
            {
                RunOnDispatcher(() =>
                {
                    QueryDefinitionList.Remove(queryDefinition);
                    CanSave = true;
                });
            }
            catch (Exception ex)
            {
                Logger.LogMessage("Error removing Query Definition", ErrorLevel.Error, ex);
            }
        }

        /// <summary>
        /// The dialog result is true, and the caller takes the edited QueryDefinitionList from this
        /// instance.
        /// </summary>
        public void SaveOrUpdate()
        {
            try
            {
                CanSave = false;
                TryClose(true);
            }
            catch (Exception ex)
            {
                Logger.LogMessage("Error saving query definitions.", ErrorLevel.Error, ex);
            }
        }

        protected virtual async Task LoadItemProperties()
        {
            Logger.LogMessage("Loading all properties for Item", ErrorLevel.Info);
            try
            {
                // Public static, non-readonly string literals, including inherited ones, are the
                // constants of ItemSearchProperties. Each raw value passes through AsSubstringName
                // and is sorted. The query is deferred, so it is enumerated only inside the
                // dispatcher call below.
                var itemProps = typeof(ItemSearchProperties).GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)
                      .Where(field => field.IsLiteral && (!field.IsInitOnly) && field.FieldType == typeof(string))
                      .Select(x => ((string)x.GetRawConstantValue()).AsSubstringName()).OrderBy(x => x);

                // The query selects extended property summaries whose TemplateType is Item, and
                // TakeAll asks for every match instead of one page.
                var query = QueryBuilder<ExtendedPropertySummaryDto>.NewQuery(t => t.TemplateType, (Torrimex.Client.Model.Enums.TemplateFor?)Torrimex.Client.Model.Enums.TemplateFor.Item).TakeAll().Build();

                var extendedProperties = await _extendedPropertyRepo.QueryExtendedProperties(query.AsRestQuery());

                // Each extended property is listed as "ItemExtProp." plus its name, sorted by the
                // full string.
                var extProps = extendedProperties.Items.Select(x => $"ItemExtProp.{x.Name}").OrderBy(x => x).ToList() ?? Enumerable.Empty<string>();

                RunOnDispatcher(() =>
                {
                    // The sorted constant names come first, then the sorted extended names.
                    // Replacing the whole collection goes through the setter, which notifies the
                    // view.
                    EntityPropertyList = itemProps.Concat(extProps).ToObservableCollection();
                });
            }
            catch (Exception ex)
            {
                // After a failure, EntityPropertyList keeps whatever it held before.
                Logger.LogMessage("Error loading item properties", ErrorLevel.Error, ex);
            }

        }

    }
}
