/*
 * Bundles a sequence of work orders with a count and an offline flag so they can be passed around
 * as one result.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using QuadaFen.Resources;
using QuadaFen.Util;
using QuadaFen.Models;
using QuadaFen.Views;

namespace QuadaFen.Services
{
    public class PageWorkOrderList
    {
        public IEnumerable<WorkOrder> WorkOrderList { get; set; }
        public int Amount { get; set; }
        public Boolean IsOffline { get; set; }
    }
}
