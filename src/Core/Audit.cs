#region using
using System;
using System.IO;
using System.Xml.Linq;
#endregion
namespace Core
{
    public enum EventType { Search, Room, PreBook, Book, Cancel }

    /// <summary>
    /// The serialized answer that replaces a supplier's when a call fails.
    /// </summary>
    public class ErrorRS
    {
        public string TraceId { get; set; }
        public string Message { get; set; }
    }

    /// <summary>
    /// Keeps the supplier exchanges, cached answers and logs as files under a Logs folder beside
    /// the running program. A key is a relative path: "DOTW/Search/RS_T1" is the file
    /// Logs/DOTW/Search/RS_T1.xml. One lock serialises every file access, since the search
    /// batches log from parallel threads.
    /// </summary>
    public static class Audit
    {
        private static readonly object FileLock = new object();

        private static string LogsFolder
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Logs"); }
        }

        private static string KeyPath(string key, string folder)
        {
            return Path.Combine(LogsFolder, folder ?? string.Empty, key.Replace('/', Path.DirectorySeparatorChar) + ".xml");
        }

        /// <summary>
        /// Writes xml under the key, replacing what was there; folder, when given, is a sub folder
        /// of Logs that the key lies in.
        /// </summary>
        public static void SaveXml(string key, string xml, string folder)
        {
            string path = KeyPath(key, folder);
            lock (FileLock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, xml ?? string.Empty);
            }
        }

        public static bool IsExist(string key)
        {
            lock (FileLock)
                return File.Exists(KeyPath(key, string.Empty));
        }

        /// <summary>
        /// The text saved under the key, or "" when nothing is.
        /// </summary>
        public static string FetchHotelXml(string key, string folder)
        {
            string path = KeyPath(key, folder);
            lock (FileLock)
                return File.Exists(path) ? File.ReadAllText(path) : string.Empty;
        }

        /// <summary>
        /// Appends one record to the trace's log, Logs/Trace/&lt;traceId&gt;_Log.xml.
        /// </summary>
        public static void Add(string traceId, string eventType, string message, string detail, string supplier, bool success, string request = "", string response = "", int supplierCount = 0, int parseCount = 0)
        {
            Append(traceId + "_Log", Record(eventType, message, detail, supplier, success,
                new XAttribute("SupplierCount", supplierCount), new XAttribute("ParseCount", parseCount),
                new XElement("Request", request), new XElement("Response", response)));
        }

        /// <summary>
        /// Appends one record to the trace's booking log, Logs/Trace/&lt;traceId&gt;_BookingLog.xml.
        /// </summary>
        public static void HotelBookingLog(string traceId, string eventType, string message, string detail, string supplier, bool success)
        {
            Append(traceId + "_BookingLog", Record(eventType, message, detail, supplier, success));
        }

        private static XElement Record(string eventType, string message, string detail, string supplier, bool success, params object[] more)
        {
            return new XElement("Record",
                new XAttribute("Time", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")),
                new XAttribute("EventType", eventType ?? string.Empty),
                new XAttribute("Supplier", supplier ?? string.Empty),
                new XAttribute("Success", success),
                new XElement("Message", message),
                new XElement("Detail", detail),
                more);
        }

        private static void Append(string name, XElement record)
        {
            string path = KeyPath("Trace/" + name, string.Empty);
            lock (FileLock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.AppendAllText(path, record.ToString() + Environment.NewLine);
            }
        }

        /// <summary>
        /// Keeps one record per FileBookingId, Logs/Bookings/&lt;fileBookingId&gt;.xml; a later
        /// call for the same id replaces it.
        /// </summary>
        public static void InsertBookingDetail(string fileBookingId, string traceId, string supplier, string userName, string status, string supplierRQ, string supplierRS, string bookRQ, string bookRS, string source)
        {
            XElement booking = new XElement("BookingDetail",
                new XElement("FileBookingId", fileBookingId),
                new XElement("TraceId", traceId),
                new XElement("Supplier", supplier),
                new XElement("UserName", userName),
                new XElement("Status", status),
                new XElement("Source", source),
                new XElement("SupplierRQ", supplierRQ),
                new XElement("SupplierRS", supplierRS),
                new XElement("BookRQ", bookRQ),
                new XElement("BookRS", bookRS));
            SaveXml("Bookings/" + fileBookingId, booking.ToString(), string.Empty);
        }

        /// <summary>
        /// Copies every file whose name holds the trace id, from anywhere under Logs but
        /// Logs/Bookings, into Logs/Bookings/&lt;fileBookingId&gt;/, keeping its relative path.
        /// </summary>
        public static void CopyLogsByTraceId(string traceId, string fileBookingId, string supplier)
        {
            string bookings = Path.Combine(LogsFolder, "Bookings");
            string target = Path.Combine(bookings, fileBookingId);
            lock (FileLock)
            {
                foreach (string file in Directory.EnumerateFiles(LogsFolder, "*" + traceId + "*", SearchOption.AllDirectories))
                {
                    if (file.StartsWith(bookings + Path.DirectorySeparatorChar))
                        continue;
                    string copy = Path.Combine(target, Path.GetRelativePath(LogsFolder, file));
                    Directory.CreateDirectory(Path.GetDirectoryName(copy));
                    File.Copy(file, copy, true);
                }
            }
        }

        public static string SerializeError(string message, string traceId)
        {
            return Common.Serialize(new ErrorRS { TraceId = traceId, Message = message });
        }
    }
}
