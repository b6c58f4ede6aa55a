/*
 * Records what was printed for one SKU of an order: the print model used, the print batch, and
 * each tag number with the batch number and print batch id it came from. TagNumbers starts empty.
 */
using Torrimex.Client.Model.Dto.Skus;
using Torrimex.Print.PrinterApi.Enums;
using Seagull.BarTender.Print;
using System;
using System.Collections.Generic;

namespace Torrimex.Print.PrinterApi.Model
{
    public class PrintedOrderItem
    {
        public PrintModel Model { get; set; }
        public Guid OrderId { get; set; }
        public Guid SkuId { get; set; }
        public List<TagNumberBatch> TagNumbers { get; set; }        
        public Guid PrintBatchId { get; set; }


        public PrintedOrderItem()
        {
            TagNumbers = new List<TagNumberBatch>();
        }

    }

    public class TagNumberBatch
    {
        public string TagNumber { get; set; }
        public int BatchNumber { get; set; }
        public Guid PrintBatchId { get; set; }
    }
}
