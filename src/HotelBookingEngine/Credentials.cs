#region using
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
#endregion
namespace HotelBookingEngine
{
    public static class Credentials
    {
        /// <summary>
        /// Fills the three from the agent's first mapping whose SupplierCode is supplierCode
        /// (ignoring case) and returns true; with no such mapping returns false, logging it under
        /// the trace when logMissing is set.
        /// </summary>
        public static bool getCredentials(List<AgentSupplierMapping> mappings, ref string userName, ref string password, ref string clientId, string traceId, string supplierCode, bool logMissing)
        {
            AgentSupplierMapping mapping = mappings?.FirstOrDefault(m => string.Equals(m.SupplierCode, supplierCode, StringComparison.OrdinalIgnoreCase));
            if (mapping == null)
            {
                if (logMissing)
                    Audit.Add(traceId, "Credentials", "no supplier mapping for " + supplierCode, string.Empty, supplierCode, false);
                return false;
            }
            userName = mapping.UserName;
            password = mapping.Password;
            clientId = mapping.ClientId;
            return true;
        }
    }
}
