#region using
using System;
using System.Collections.Generic;
#endregion
namespace HotelBookingEngine
{
    /// <summary>
    /// Turns a supplier's board name into the engine's board code.
    /// </summary>
    public static class MapHotelBoardBasis
    {
        private static readonly Dictionary<string, string> MasterBoardBasis = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "Room Only", "RO" },
            { "Breakfast", "BB" },
            { "Half Board", "HB" },
            { "Full Board", "FB" },
            { "All Inclusive", "AI" }
        };

        /// <summary>
        /// The code of a master board, ignoring case; any other name comes back upper-cased.
        /// </summary>
        public static string GetMappedBoardBasis(string boardName)
        {
            string code;
            return MasterBoardBasis.TryGetValue(boardName, out code) ? code : boardName.ToUpper();
        }

        public static bool IsMasterBoardBasis(string code)
        {
            return MasterBoardBasis.ContainsValue(code);
        }
    }
}
