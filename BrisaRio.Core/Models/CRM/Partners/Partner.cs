/*
 * Declares an empty internal Partner class with no members or behavior.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using BrisaRio.Core.Helper;

namespace BrisaRio.Core.Models.CRM.Partners
{
    class Partner
    {
    }
}
