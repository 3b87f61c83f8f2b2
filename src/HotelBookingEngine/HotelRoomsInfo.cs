#region using
using System.Collections.Generic;
using System.Linq;
#endregion
namespace HotelBookingEngine
{
    public static class HotelRoomsInfo
    {
        /// <summary>
        /// Groups equal entries in first-seen order and writes a group of n &gt; 1 as
        /// "n x entry", joined by ", ": Deluxe, Deluxe, Suite gives "2 x Deluxe, Suite".
        /// </summary>
        public static string GetHotelRoomInfo(List<string> rooms)
        {
            return string.Join(", ", rooms.GroupBy(room => room).Select(group => group.Count() > 1 ? group.Count() + " x " + group.Key : group.Key));
        }
    }
}
