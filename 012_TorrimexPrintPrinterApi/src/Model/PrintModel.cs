/*
 * Describes one print job: what to print (SKU summary, order, template, properties), which printer
 * to use and how many copies. A running count of copies printed is guarded by a lock, so it can be
 * read and bumped from more than one thread. Clone produces a separate job with a new Id that
 * reuses the same settings.
 */
using Torrimex.Client.Model.Dto.Orders;
using Torrimex.Client.Model.Dto.Skus;
using Torrimex.Print.PrinterApi.Enums;
using Melvetor.Squid.Lite.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Torrimex.Print.PrinterApi.Model
{
    public class PrintModel
    {
        /// <summary>
        /// Guards only _currentPrintQuantity; the other properties are not locked.
        /// </summary>
        private object _locker = new object();
        private int _currentPrintQuantity;

        public int CurrentPrintQuantity
        {
            get
            {
                lock (_locker)
                {
                    return _currentPrintQuantity;
                }
            }
            set
            {
                lock (_locker)
                {
                    _currentPrintQuantity = value;
                }
            }
        }

        /// <summary>
        /// The read and the increment happen under one lock, so concurrent callers each get a
        /// distinct new value; for example, two calls starting from 0 return 1 and 2.
        /// </summary>
        public int IncrementCurrentPrintQuantity()
        {
            lock (_locker)
            {
                return ++_currentPrintQuantity;
            }
        }


        /// <summary>
        /// Defaults to a single copy when not set.
        /// </summary>
        public int PrintQuantity { get; set; } = 1;

        public Guid Id { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public PrintModelType PrintType { get; set; }

        public Guid? OrderId { get; set; }

        public SkuSummaryDto SkuSummary { get; set; }

        public bool UseInnerSku { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string Printer { get; set; }

        public TemplateWithImage PrintTemplate { get; set; }

        public string ExistingItemTag { get; set; }

        public int PrintBatchLabelCount { get; set; }
        
        public IList<SubstringPropertyModel> PrintProperties { get; set; }

        public IList<UnusedPropertyModel> UnusedPropertyList { get; set; }
        public IList<string> SerializedList { get; set; }

        public PrintModel()
        {
            PrintType = PrintModelType.PrintSkuTag;
            PrintProperties = new List<SubstringPropertyModel>();
            UnusedPropertyList = new List<UnusedPropertyModel>();
            SerializedList = new List<string>();
        }


        /// <summary>
        /// SkuSummary and PrintTemplate are assigned by reference, not cloned, so the clone shares
        /// those objects. The current print count is carried over.
        /// </summary>
        public PrintModel Clone()
        {
            var clone = new PrintModel()
            {
                Id = Guid.NewGuid(),

                OrderId = this.OrderId,
                PrintType = this.PrintType,
                SkuSummary = this.SkuSummary,
                UseInnerSku = this.UseInnerSku,
                Name = this.Name,
                Description = this.Description,
                Printer = this.Printer,
                PrintTemplate = this.PrintTemplate,
                PrintQuantity = this.PrintQuantity,
                CurrentPrintQuantity = this.CurrentPrintQuantity,
                ExistingItemTag = this.ExistingItemTag,
                PrintBatchLabelCount = this.PrintBatchLabelCount
            };
            // Each list is snapshotted with ToList before copying. Property models get their own
            // Clone, so edits to the clone's properties leave this job's untouched. Throws if any
            // of these lists was set to null.
            PrintProperties.ToList().ForEach(x => clone.PrintProperties.Add(x.Clone()));
            UnusedPropertyList.ToList().ForEach(x => clone.UnusedPropertyList.Add(x.Clone()));
            SerializedList.ToList().ForEach(x => clone.SerializedList.Add(x));

            return clone;
        }
    }


    public class PrintProperty
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
