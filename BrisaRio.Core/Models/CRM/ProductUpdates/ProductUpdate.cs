/*
 * Carries one product update record: name and version strings, an update URI and the
 * IsSilentUpdate flag, with no behavior of its own.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using BrisaRio.Core.Helper;

namespace BrisaRio.Core.Models.CRM.ProductUpdates
{
    public class ProductUpdate
    {
        public string ProductName { get; set; }
        public string ProductVersion { get; set; }
        public Uri UpdateURL { get; set; }
        public bool IsSilentUpdate { get; set; }
    }
}
