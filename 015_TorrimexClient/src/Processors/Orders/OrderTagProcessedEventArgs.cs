/*
 * Empty event arguments that carry no data beyond the event itself.
 */
using System;

namespace Torrimex.Client.Processors.Orders
{
    public class OrderTagProcessedEventArgs : System.EventArgs
    {
        public OrderTagProcessedEventArgs()
        {
        }
    }
}
