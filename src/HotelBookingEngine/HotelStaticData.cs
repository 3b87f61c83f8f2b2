#region using
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
#endregion
namespace HotelBookingEngine
{
    /// <summary>
    /// The static hotel data, read once from HotelStaticData.xml beside the running program. Its
    /// Hotel rows map a GT hotel to each supplier's ids (one column per supplier, ids separated
    /// by commas); its TempHotel rows describe a supplier's hotels that no Hotel row maps yet.
    /// Set the member that a lookup names before calling it.
    /// </summary>
    public class HotelStaticData
    {
        private static readonly Lazy<DataSet> Data = new Lazy<DataSet>(() =>
        {
            DataSet data = new DataSet();
            data.ReadXml(Path.Combine(AppContext.BaseDirectory, "HotelStaticData.xml"));
            return data;
        });

        public string GTCityId { get; set; }
        public string CountryCode { get; set; }
        public string GTHotelId { get; set; }
        public HotelSource HotelSource { get; set; }

        /// <summary>
        /// The supplier's hotel ids of the city's Hotel rows, in row order.
        /// </summary>
        public static List<string> GetHotelId(string supplier, string gtCityId)
        {
            return Rows("Hotel", "GTCityId", gtCityId)
                .SelectMany(row => Convert.ToString(row[supplier]).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
                .ToList();
        }

        public DataSet GetHotelDetailCityWise()
        {
            return Select("Hotel", "GTCityId", GTCityId);
        }

        public DataSet GetHotelDetail()
        {
            return Select("Hotel", "CountryCode", CountryCode);
        }

        public DataSet GetHotelDetailByGTHotelId()
        {
            return Select("Hotel", "GTHotelId", GTHotelId);
        }

        public DataSet GetTempHotelList()
        {
            return Select("TempHotel", "HotelSource", HotelSource.ToString());
        }

        private static IEnumerable<DataRow> Rows(string table, string column, string value)
        {
            return Data.Value.Tables[table].AsEnumerable().Where(row => Convert.ToString(row[column]) == value);
        }

        /// <summary>
        /// A data set whose Tables[0] holds the table's rows whose column equals the value.
        /// </summary>
        private static DataSet Select(string table, string column, string value)
        {
            DataTable rows = Data.Value.Tables[table].Clone();
            foreach (DataRow row in Rows(table, column, value))
                rows.ImportRow(row);
            DataSet result = new DataSet();
            result.Tables.Add(rows);
            return result;
        }
    }
}
