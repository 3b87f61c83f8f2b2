#region using
using System;
using System.Collections.Generic;
using System.Data;
#endregion
namespace HotelBookingEngine
{
    /// <summary>
    /// Fills hotel names, addresses, pictures and city from the static hotel data.
    /// </summary>
    public static class HotelProperty
    {
        /// <summary>
        /// Looks the supplier id in BasicPropertyInfo.HotelCode up in the map of supplier ids to
        /// static rows. Found, HotelCode becomes "&lt;GTHotelId&gt;|&lt;supplier id&gt;" and the
        /// name, address, description and picture come from the row; not found, HotelCode becomes
        /// "|&lt;supplier id&gt;", which marks the hotel as unmapped.
        /// </summary>
        public static void GetCommonHotelInfo_V1(Dictionary<string, DataRow> hotelDataMap, ref HotelSearchRS response, ref HotelStay hotelStay, string mapField)
        {
            BasicPropertyInfoType info = hotelStay.BasicPropertyInfo;
            DataRow row;
            if (!hotelDataMap.TryGetValue(info.HotelCode, out row))
            {
                info.HotelCode = "|" + info.HotelCode;
                return;
            }
            info.HotelCode = Convert.ToString(row["GTHotelId"]) + "|" + info.HotelCode;
            info.HotelName = Convert.ToString(row["HotelName"]);
            info.Address = new AddressType { AddressLines = new[] { Convert.ToString(row["Address"]) } };
            info.HotelDescription = Convert.ToString(row["Description"]);
            info.HotelPictures = Convert.ToString(row["HotelPicture"]);
        }

        /// <summary>
        /// Copies the first hotel row of the data set, if there is one, into the room answer;
        /// the row's facilities go to otherAmenities.
        /// </summary>
        public static void GetHotelData(ref HotelRoomRS roomDetails, DataSet hotelData, ref BasicAmenity amenities, ref string otherAmenities)
        {
            if (hotelData.Tables.Count == 0 || hotelData.Tables[0].Rows.Count == 0)
                return;
            DataRow row = hotelData.Tables[0].Rows[0];
            roomDetails.HotelName = Convert.ToString(row["HotelName"]);
            roomDetails.Address = Convert.ToString(row["Address"]);
            roomDetails.HotelDescription = Convert.ToString(row["Description"]);
            roomDetails.Images = new[] { new Image { Url = Convert.ToString(row["HotelPicture"]) } };
            otherAmenities = Convert.ToString(row["Facilities"]);
        }

        public static void GetCityInfo(ref HotelRoomRS roomDetails, HotelCityType hotelCity)
        {
            roomDetails.CityName = hotelCity.CityName;
        }
    }
}
