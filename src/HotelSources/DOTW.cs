#region using
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using Core;
using HotelBookingEngine;
using System.Configuration;
#endregion
namespace HotelSources
{
    /// <summary>
    /// Besides the static credentials, instances carry per-call state in traceid, _searchRequest
    /// and ConversionRate. The public entry points set this state and the private builders and
    /// parsers read it, so calls on one instance must not overlap. ConversionRate is not reset
    /// between calls.
    /// </summary>
    public class DOTW : HotelBookingEngine.IHotel
    {
        #region variable decleration
        /// <summary>
        /// Holds the search request of the current Search or Price call. GetSearchRQ,
        /// GetSearchRQV2, GetPriceRQ, GetSearchRS, GetRoomRS and GetRoomCombination read the dates,
        /// rooms, nationality, currency table and agent settings from it. GetSearchRS and GetRoomRS
        /// also store static hotel data in its dsHotelData.
        /// </summary>
        private HotelBookingEngine.HotelSearchRQ _searchRequest;
        /// <summary>
        /// Trace id of the current call. It names every cached XML entry, for example
        /// "DOTW/Search/RS_" + traceid, and every audit row. Search_Filter, BookingItineraryRQ and
        /// BookingConfirm read cached entries back by this id, so it must still match the call that
        /// saved them.
        /// </summary>
        private string traceid = string.Empty;
        /// <summary>
        /// Multiplier from the GBP prices the gateway returns to the requested currency. It starts
        /// at 1 and keeps that value for GBP requests. For other currencies the parsers overwrite
        /// it with the CurrentConversionFactor of the first CurrencyConversion entry whose
        /// FromCurrency is GBP. Example: a 100.00 total with a factor of 1.25 is shown as 125.00.
        /// </summary>
        private decimal ConversionRate = 1;
        /// <summary>
        /// Fallback lookup table for hotel names. GetSearchRS selects the row whose HotelCode
        /// equals the supplier's hotelid and reads HotelName, Address, Description and HotelPicture
        /// from it. The field starts as an empty DataSet. The lookup sits inside a try, so a
        /// missing table is audited, and the hotel is then dropped if it still has no name.
        /// </summary>
        private DataSet TempHotelList = new DataSet();
        #endregion
        #region Public Property

        /// <summary>
        /// These credential fields are static, so all instances share them. getCredentials
        /// overwrites them by ref with the agent's mapped credentials, which every request sends.
        /// </summary>
        public static string _userName = "DOTW_USERNAME";
        public static string _password = "DOTW_PASSWORD";
        public static string _ClientId = "DOTW_CLIENT_ID";
        /// <summary>
        /// Both GetSupplierRS overloads post to this address. Because the field is static and
        /// public, assigning it redirects the search, price, booking and cancel traffic of every
        /// instance.
        /// </summary>
        public static string HotelActionURL = "https://us.dotwconnect.com/gatewayV4.dotw";
        #endregion
        #region Search Methods
        /// <summary>
        /// Maximum room count for the single-city search branch and for Price. With the value 1, a
        /// request for two rooms gets no single-city search, and Price returns an empty string. The
        /// comma-separated multi-city branch does not check this limit, and GetRoomCombination
        /// itself builds combinations for up to four rooms.
        /// </summary>
        public static Int32 NumberOfRoomsAllow = 1;
        public DOTW()
        {

        }
        /// <summary>
        /// Adds this supplier's hotels to response.HotelStays. Credentials are loaded first. Then
        /// either a live supplier search runs, or Search_Filter re-parses the answer that an
        /// earlier call cached under the same trace id. No exception leaves the method: each one is
        /// written to the audit log, and the response keeps any hotels already added.
        /// </summary>
        public void Search(HotelBookingEngine.HotelSearchRQ pSearchRequest, ref HotelBookingEngine.HotelSearchRS response)
        {
            try
            {
                if (getCredentials(pSearchRequest.AgentSupplierMapping))
                {
                    int parseCount = 0, SupplierCount = 0;
                    
                    _searchRequest = pSearchRequest;
                    traceid = _searchRequest.TraceId;
                    // Chooses between a live search and the cache. A live search runs when no meal
                    // type is requested and nothing is cached for this trace id, and also whenever
                    // a specific hotel (HotelRef) is asked for. Example: a first call with
                    // MealType empty runs live; a repeat with MealType set and HotelRef null only
                    // re-parses; a repeat with MealType empty, a cache present and no HotelRef
                    // also re-parses.
                    if ((string.IsNullOrEmpty(_searchRequest.Request.MealType) && !Audit.IsExist("DOTW/Search/RS_" + traceid)) || _searchRequest.Request.HotelRef != null)
                    {

                        #region Request Response
                        try
                        {

                            // A comma in the city's supplier code means several supplier cities,
                            // and each one gets its own request, sent in parallel. Unlike the else
                            // branch, this path does not check the room count against
                            // NumberOfRoomsAllow.
                            if (pSearchRequest.Request.HotelCity.DOTWCode.Contains(","))
                            {
                                string ResponseXml = string.Empty;
                                string RequestXml = string.Empty;
                                var LstSearchRS = new List<string>();
                                // Hotels are first gathered in a separate response. They are
                                // merged into the caller's response only after every city answer
                                // has been parsed.
                                HotelSearchRS searchResponse = new HotelSearchRS();
                                searchResponse.HotelStays = new List<HotelStay>();
                                searchResponse.Filter = response.Filter;
                                Parallel.ForEach(pSearchRequest.Request.HotelCity.DOTWCode.Split(','), (CityCode) =>
                                {
                                    // Passing CityCode makes GetSearchRQ emit this single city
                                    // instead of the whole comma-separated list. Each thread
                                    // keeps its own answer; the shared lists are locked.
                                    string searchRQ = GetSearchRQ(CityCode), searchRS = string.Empty;

                                    // GetSupplierRS returns false on a transport exception or when
                                    // the answer contains <successful>FALSE</successful>. Such a
                                    // city is audited, saved under its own city-prefixed keys and
                                    // left out of the combined cache.
                                    if (GetSupplierRS(searchRQ, ref searchRS))
                                    {
                                        lock (LstSearchRS)
                                        {
                                            // RequestXml and LstSearchRS grow in the order the
                                            // calls complete, not in the order of the city codes.
                                            // The cached answers can therefore appear in any
                                            // order.
                                            RequestXml += searchRQ;
                                            LstSearchRS.Add(searchRS);
                                        }
                                    }
                                    else
                                    {
                                        Audit.SaveXml("DOTW/Search/RQ_" + CityCode + traceid, searchRQ, "");
                                        Audit.SaveXml("DOTW/Search/RS_" + CityCode + traceid, searchRS, "");
                                        Audit.Add(traceid, EventType.Search.ToString(), "supplier interation failed", string.Empty, "DOTW", false, searchRQ, searchRS, SupplierCount, parseCount);
                                    }
                                });
                                // The city answers are parsed after the loop, on one thread, since
                                // GetSearchRS changes the response lists, the meal filter and
                                // ConversionRate. The cache keeps one <HotelRS> child per city,
                                // the shape Search_Filter splits on.
                                GetSearchRS(LstSearchRS, ref searchResponse, ref SupplierCount, ref parseCount);
                                // GetSupplierRS has already removed the XML declaration from each
                                // answer. That is what lets the answers sit side by side as child
                                // elements inside one <HotelRS> root and load as one document
                                // later.
                                ResponseXml = "<HotelRS>" + String.Join(" ", LstSearchRS) + "</HotelRS>";
                                // The cache, the request log and the merge happen only when at
                                // least one hotel was parsed. With zero hotels nothing is saved
                                // under the plain trace-id keys, and the caller's list is
                                // unchanged.
                                if (searchResponse != null && searchResponse.HotelStays != null && searchResponse.HotelStays.Count > 0)
                                {
                                    Audit.SaveXml("DOTW/Search/RQ_" + traceid, "<HotelRequests>" + RequestXml + "</HotelRequests>", "");
                                    Audit.SaveXml("DOTW/Search/RS_" + traceid, ResponseXml, "");
                                    // Concat builds a new list, so hotels that other suppliers
                                    // already placed in response.HotelStays stay ahead of these.
                                    response.HotelStays = response.HotelStays.Concat(searchResponse.HotelStays.ToList()).ToList();
                                    Audit.Add(traceid, EventType.Search.ToString(), "successfull supplier interation", string.Empty, "DOTW", true, "<HotelRequests>" + RequestXml + "</HotelRequests>", ResponseXml, SupplierCount, parseCount);
                                }
                            }
                            else
                            {
                                // Single-city path. A request with more rooms than
                                // NumberOfRoomsAllow falls through with no supplier call and no
                                // audit entry.
                                if (pSearchRequest.Request.Rooms.Count() <= NumberOfRoomsAllow)
                                {
                                    #region hotel city wise search 
                                    List<string> hotelIds = null;
                                    //highest Priority if user passes specific hotel code
                                    if (_searchRequest.Request.HotelRef == null && string.IsNullOrEmpty(_searchRequest.Request.HotelRef?.HotelId))
                                    {
                                        // Without a specific hotel, the ids come from the static
                                        // mapping for the city. They are capped at the first 600,
                                        // which gives at most 12 batches of 50.
                                        hotelIds = HotelStaticData.GetHotelId("DOTW", _searchRequest.Request.HotelCity.GTCityId).Take(600).ToList();
                                    }
                                    else 
                                    {
                                        // With a specific hotel, the single supplier code in
                                        // DOTWHC becomes the only id. If DOTWHC is empty, hotelIds
                                        // stays null and no batch is built. The cache then
                                        // receives an empty request log and an empty
                                        // <HotelRS></HotelRS>.
                                        if (!string.IsNullOrEmpty(_searchRequest.Request.HotelCity.DOTWHC))
                                        {
                                            hotelIds = hotelIds != null ? hotelIds : new List<string>();
                                            hotelIds.Add(_searchRequest.Request.HotelCity.DOTWHC);
                                        }
                                    }
                                    
                                    List<Task> tasks = new List<Task>();
                                    int batchCount = 0;
                                    StringBuilder sbSearchRQ = new StringBuilder();
                                    if (hotelIds != null)
                                    {
                                        sbSearchRQ.Append("<HotelRQ>");
                                        // Runs one iteration per batch of 50, with batchCount
                                        // advancing by 50 as the Skip offset. Example: 120 ids
                                        // give Math.Ceiling(2.4) = 3 batches, covering ids 0-49,
                                        // 50-99 and 100-119.
                                        for (int i = 0; i < Math.Ceiling(hotelIds.Count / 50.0); i++)
                                        {
                                            var batchHotels = hotelIds.Skip(batchCount).Take(50).ToList();
                                            // GetSearchRQV2 reads its hotel ids from DOTWHC, so
                                            // each batch is written there before the request is
                                            // built. After the loop, DOTWHC holds the last batch
                                            // instead of its original value.
                                            _searchRequest.Request.HotelCity.DOTWHC = string.Join(",", batchHotels);
                                            string _searchRQ = GetSearchRQV2();
                                            sbSearchRQ.Append(_searchRQ);
                                            // _searchRQ is declared inside the loop, so each
                                            // lambda captures its own request string. The string
                                            // overload of GetSupplierRS returns the raw answer, or
                                            // an empty string on exception, so these tasks do not
                                            // fault.
                                            tasks.Add(Task.Factory.StartNew(() => GetSupplierRS(_searchRQ)));
                                            batchCount = batchCount + 50;
                                        }
                                        sbSearchRQ.Append("</HotelRQ>");
                                    }
                                    // StartNew with a Func<string> produces Task<string> objects
                                    // stored as Task, and the Cast recovers their typed results.
                                    // With no batches the array is empty and WaitAll returns at
                                    // once.
                                    var tasksArray = tasks.Cast<Task<string>>().ToArray();
                                    // Waits at most 7 seconds for all batches. Tasks still running
                                    // are neither cancelled nor awaited; their results are dropped
                                    // by the status check below.
                                    Task.WaitAll(tasksArray, TimeSpan.FromSeconds(7));

                                    var LstSearchRS = new List<string>();
                                    foreach (var task in tasksArray)
                                    {
                                        // Only batches that finished within the wait are parsed.
                                        // Each answer goes to GetSearchRS on its own, in batch
                                        // order, and is appended directly to the caller's
                                        // response.
                                        if (task.Status == TaskStatus.RanToCompletion)
                                        {
                                            string Result = task.Result;
                                            // An empty string comes from a failed call, and an
                                            // <ErrorRS marker from an error answer. Both are
                                            // skipped and left out of the cache.
                                            if (!string.IsNullOrEmpty(Result) && !Result.Contains("<ErrorRS"))
                                            {
                                                LstSearchRS.Add(Result);
                                                GetSearchRS(new List<string> { Result }, ref response, ref SupplierCount, ref parseCount);
                                            }
                                        }
                                    }
                                    #region Auditing
                                    // Unlike the multi-city path, this path writes the cache even
                                    // when no hotel was parsed. A later call on this trace id
                                    // without a meal type and without HotelRef will therefore take
                                    // the Search_Filter path.
                                    Audit.SaveXml("DOTW/Search/RQ_" + traceid, sbSearchRQ.ToString(), "");
                                    Audit.SaveXml("DOTW/Search/RS_" + traceid, "<HotelRS>" + String.Join(" ", LstSearchRS) + "</HotelRS>", "");
                                    #endregion
                                    tasks.Clear();

                                    #endregion
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Exceptions from either branch are audited here. Hotels already
                            // merged into response stay there.
                            Audit.Add(traceid, EventType.Search.ToString(), "error while generating search request: Exception- " + ex.Message, ex.ToString(), "DOTW", false);
                        }
                        #endregion
                    }
                    else
                        Search_Filter(ref response);
                }
                else
                    Audit.Add(traceid, EventType.Search.ToString(), "Credentials Not Found", string.Empty, "DOTW", false);
            }
            catch (Exception ex)
            {
                Audit.Add(traceid, EventType.Search.ToString(), ex.Message, ex.ToString(), "DOTW", false);
            }
        }
        /// <summary>
        /// Re-parses the search answer cached under this trace id instead of calling the supplier.
        /// It depends on Search having set traceid and _searchRequest just before, and on the cache
        /// having the &lt;HotelRS&gt; root that both Search branches write.
        /// </summary>
        public void Search_Filter(ref HotelBookingEngine.HotelSearchRS response)
        {
            try
            {
                string SearchRS = string.Empty;
                #region request response
                try
                {
                    int parseCount = 0, SupplierCount = 0;
                    // If nothing usable is cached, the Parse below throws. The inner catch then
                    // audits the error together with the serialized request, and response gains no
                    // hotels.
                    SearchRS = Audit.FetchHotelXml("DOTW/Search/RS_" + traceid, "");
                        
                    // Each child element of <HotelRS> is one full supplier answer. Example:
                    // <HotelRS><result>A</result> <result>B</result></HotelRS> yields two strings,
                    // and GetSearchRS parses each on its own. DisableFormatting keeps added
                    // indentation out of the strings.
                    var LstSearchRS = XDocument.Parse(SearchRS).Descendants("HotelRS").Elements().Select(e => e.ToString(SaveOptions.DisableFormatting)).ToList();
                        
                    GetSearchRS(LstSearchRS, ref response, ref SupplierCount, ref parseCount);

                }
                catch (Exception ex)
                {
                    Audit.Add(traceid, EventType.Search.ToString(), "exception while applying mealtype filter: Exception- " + ex.Message, ex.ToString(), "DOTW", false, Core.Common.Serialize(_searchRequest), "");
                }
                #endregion
            }
            catch (Exception ex)
            {
                Audit.Add(traceid, EventType.Search.ToString(), ex.Message, ex.ToString(), "DOTW", false);
            }
        }
        /// <summary>
        /// Getting Search RQ from DOTW
        /// </summary>
        /// <returns></returns>
        private string GetSearchRQ(string CityCode = "")
        {
            Request searchReqObj = _searchRequest.Request;
            string hotelIdList = string.Empty;
            // Outer spaces and leading or trailing commas are removed, so ",12,34," becomes
            // "12,34". Empty entries left in the middle, as in "12,,34", are skipped when the
            // values are written.
            if (!string.IsNullOrEmpty(searchReqObj.HotelCity.DOTWHC))
                hotelIdList = searchReqObj.HotelCity.DOTWHC.Trim().TrimStart(',').TrimEnd(',');

            string md5Password;
            // The password is never sent as typed. Its UTF-8 bytes are hashed with MD5 and written
            // as 32 lowercase hex characters. BitConverter returns pairs joined by dashes, such as
            // "0A-1B-...", so the dashes are removed before lowercasing. Every request builder in
            // the class repeats this step.
            using (MD5 md5Hash = MD5.Create())
            {
                byte[] passwordHash = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(_password));
                md5Password = BitConverter.ToString(passwordHash).Replace("-", "").ToLower();
            }

            StringBuilder hotelRQ = new StringBuilder();
            hotelRQ.Append("<?xml version='1.0' encoding='UTF-8'?>");
            hotelRQ.Append("<customer>");
            hotelRQ.Append("<username>" + _userName + "</username>");
            hotelRQ.Append("<password>" + md5Password + "</password>");
            hotelRQ.Append("<id>" + _ClientId + "</id>");
            hotelRQ.Append("<source>1</source>");
            hotelRQ.Append("<product>hotel</product>");
            hotelRQ.Append("<request command=\"searchhotels\">");
            hotelRQ.Append("<bookingDetails>");
            hotelRQ.Append("<fromDate>" + _searchRequest.Request.StayDateRange.Start.ToString("yyyy-MM-dd") + "</fromDate>");
            hotelRQ.Append("<toDate>" + _searchRequest.Request.StayDateRange.End.ToString("yyyy-MM-dd") + "</toDate>");
            // Prices are always requested in the currency that CurrencyCode maps "GBP" to (416 in
            // its table). Conversion to the requested currency happens later, through
            // ConversionRate.
            hotelRQ.Append("<currency>" + this.CurrencyCode("GBP").ToString() + "</currency>");
            hotelRQ.Append("<rooms no=\"" + (_searchRequest.Request.Rooms).Count().ToString() + "\">");
            int index = 0;
            foreach (RoomStayCandidatesType RoomStay in _searchRequest.Request.Rooms)
            {
                // runno is the zero-based room index. GetRoomCombination later matches each
                // returned rate to its room by the same runno: "0" for the first room, "1" for the
                // second, and so on.
                hotelRQ.Append("<room runno='" + index.ToString() + "'>");
                // The adult count is the Count of the guest entry whose PaxCode is "10".
                // FirstOrDefault is dereferenced directly, so every room must carry such an entry
                // or the builder throws.
                hotelRQ.Append("<adultsCode>" + RoomStay.GuestCounts.Where(a => a.PaxCode == "10").FirstOrDefault().Count + "</adultsCode>");
                // The child entry is the one whose PaxCode is "8". When it is absent, the request
                // declares no='0' and lists no ages.
                GuestCountType child = RoomStay.GuestCounts.Where(x => x.PaxCode == "8").FirstOrDefault();
                hotelRQ.Append("<children no='" + (child != null ? child.Count : "0") + "'>");
                if (child != null)
                {
                    // Ages are taken by position from the comma list in Age. Example: Count "2"
                    // with Age "5,9" writes runno 0 with age 5 and runno 1 with age 9. Age must
                    // hold at least Count entries.
                    for (int childAge = 0; childAge <= (Convert.ToInt32(child.Count) - 1); childAge++)
                    {
                        hotelRQ.Append("<child runno='" + childAge.ToString() + "'>" + child.Age.Split(',')[childAge] + "</child>");
                    }
                }
                hotelRQ.Append("</children>");
                // -1 asks for every rate basis. GetSearchRS then picks, for each room, the
                // cheapest basis that passes the meal filter.
                hotelRQ.Append("<rateBasis>-1</rateBasis>");
                // GetCountry turns a two-letter code into the numeric code the gateway expects.
                // Null becomes "uk", and unknown codes fall back to "88", the same value as "uk".
                hotelRQ.Append("<passengerNationality>" + this.GetCountry(_searchRequest.GeneralInfo.ClientNationality) + "</passengerNationality>");
                hotelRQ.Append("<passengerCountryOfResidence>" + this.GetCountry(_searchRequest.GeneralInfo.ClientCountry) + "</passengerCountryOfResidence>");
                hotelRQ.Append("</room>");
                index++;
            }
            hotelRQ.Append("</rooms>");
            hotelRQ.Append("</bookingDetails>");
            hotelRQ.Append("<return>");
            hotelRQ.Append("<filters xmlns:a=\"http://us.dotwconnect.com/xsd/atomicCondition\" xmlns:c=\"http://us.dotwconnect.com/xsd/complexCondition\">");
            // The hotel-id condition is emitted only when the id list is non-empty. Otherwise only
            // the city filter limits the search.
            if (!string.IsNullOrEmpty(hotelIdList))
            {
                hotelRQ.Append("<c:condition>");
                hotelRQ.Append("<a:condition>");
                hotelRQ.Append("<fieldName>hotelId</fieldName>");
                hotelRQ.Append("<fieldTest>equals</fieldTest>");
                hotelRQ.Append("<fieldValues>");
                for (int count = 0; count < hotelIdList.Split(',').Length; count++)
                {
                    if (!string.IsNullOrEmpty(hotelIdList.Split(',')[count]))
                        hotelRQ.Append("<fieldValue>" + hotelIdList.Split(',')[count] + "</fieldValue>");
                }
                hotelRQ.Append("</fieldValues>");
                hotelRQ.Append("</a:condition>");
                hotelRQ.Append("</c:condition>");
            }
            // A specific-hotel search (HotelRef set) sends no city and relies on the id filter
            // alone.
            if (searchReqObj.HotelRef == null)
                hotelRQ.Append("<city>" + (_searchRequest.Request.HotelCity.DOTWCode.Contains(",") ? CityCode : _searchRequest.Request.HotelCity.DOTWCode) + "</city>");
            hotelRQ.Append("</filters>");
            hotelRQ.Append("</return>");
            hotelRQ.Append("</request>");
            hotelRQ.Append("</customer>");
            return hotelRQ.ToString();
        }
        /// <summary>
        /// Builds a searchhotels request for the hotel ids currently held in DOTWHC, used for one
        /// batch of the single-city search. It emits no &lt;city&gt; filter; apart from that, the
        /// body matches GetSearchRQ.
        /// </summary>
        private string GetSearchRQV2()
        {
            Request searchReqObj = _searchRequest.Request;
            string hotelIdList = string.Empty;
            if (!string.IsNullOrEmpty(searchReqObj.HotelCity.DOTWHC))
                hotelIdList = searchReqObj.HotelCity.DOTWHC.Trim().TrimStart(',').TrimEnd(',');

            string md5Password;
            using (MD5 md5Hash = MD5.Create())
            {
                byte[] passwordHash = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(_password));
                md5Password = BitConverter.ToString(passwordHash).Replace("-", "").ToLower();
            }

            StringBuilder hotelRQ = new StringBuilder();
            hotelRQ.Append("<?xml version='1.0' encoding='UTF-8'?>");
            hotelRQ.Append("<customer>");
            hotelRQ.Append("<username>" + _userName + "</username>");
            hotelRQ.Append("<password>" + md5Password + "</password>");
            hotelRQ.Append("<id>" + _ClientId + "</id>");
            hotelRQ.Append("<source>1</source>");
            hotelRQ.Append("<product>hotel</product>");
            hotelRQ.Append("<request command=\"searchhotels\">");
            hotelRQ.Append("<bookingDetails>");
            hotelRQ.Append("<fromDate>" + _searchRequest.Request.StayDateRange.Start.ToString("yyyy-MM-dd") + "</fromDate>");
            hotelRQ.Append("<toDate>" + _searchRequest.Request.StayDateRange.End.ToString("yyyy-MM-dd") + "</toDate>");
            hotelRQ.Append("<currency>" + this.CurrencyCode("GBP").ToString() + "</currency>");
            hotelRQ.Append("<rooms no=\"" + (_searchRequest.Request.Rooms).Count().ToString() + "\">");
            int index = 0;
            foreach (RoomStayCandidatesType RoomStay in _searchRequest.Request.Rooms)
            {
                hotelRQ.Append("<room runno='" + index.ToString() + "'>");
                hotelRQ.Append("<adultsCode>" + RoomStay.GuestCounts.Where(a => a.PaxCode == "10").FirstOrDefault().Count + "</adultsCode>");
                GuestCountType child = RoomStay.GuestCounts.Where(x => x.PaxCode == "8").FirstOrDefault();
                hotelRQ.Append("<children no='" + (child != null ? child.Count : "0") + "'>");
                if (child != null)
                {
                    for (int childAge = 0; childAge <= (Convert.ToInt32(child.Count) - 1); childAge++)
                    {
                        hotelRQ.Append("<child runno='" + childAge.ToString() + "'>" + child.Age.Split(',')[childAge] + "</child>");
                    }
                }
                hotelRQ.Append("</children>");
                hotelRQ.Append("<rateBasis>-1</rateBasis>");
                hotelRQ.Append("<passengerNationality>" + this.GetCountry(_searchRequest.GeneralInfo.ClientNationality) + "</passengerNationality>");
                hotelRQ.Append("<passengerCountryOfResidence>" + this.GetCountry(_searchRequest.GeneralInfo.ClientCountry) + "</passengerCountryOfResidence>");
                hotelRQ.Append("</room>");
                index++;
            }
            hotelRQ.Append("</rooms>");
            hotelRQ.Append("</bookingDetails>");
            hotelRQ.Append("<return>");
            hotelRQ.Append("<filters xmlns:a=\"http://us.dotwconnect.com/xsd/atomicCondition\" xmlns:c=\"http://us.dotwconnect.com/xsd/complexCondition\">");
            if (!string.IsNullOrEmpty(hotelIdList))
            {
                hotelRQ.Append("<c:condition>");
                hotelRQ.Append("<a:condition>");
                hotelRQ.Append("<fieldName>hotelId</fieldName>");
                hotelRQ.Append("<fieldTest>equals</fieldTest>");
                hotelRQ.Append("<fieldValues>");
                for (int count = 0; count < hotelIdList.Split(',').Length; count++)
                {
                    if (!string.IsNullOrEmpty(hotelIdList.Split(',')[count]))
                        hotelRQ.Append("<fieldValue>" + hotelIdList.Split(',')[count] + "</fieldValue>");
                }
                hotelRQ.Append("</fieldValues>");
                hotelRQ.Append("</a:condition>");
                hotelRQ.Append("</c:condition>");
            }
            hotelRQ.Append("</filters>");
            hotelRQ.Append("</return>");
            hotelRQ.Append("</request>");
            hotelRQ.Append("</customer>");
            return hotelRQ.ToString();
        }
        /// <summary>
        /// Parses each answer string in LstSearchRS into HotelStay entries appended to
        /// response.HotelStays. For each hotel, every requested room takes its cheapest rate that
        /// passes the meal filter, the room prices are summed, and a hotel with any unpriced room
        /// is dropped. SupplierCount gains every hotel returned and ParseCount every hotel kept. A
        /// single try covers the whole list, so an exception in one answer stops the answers after
        /// it.
        /// </summary>
        private void GetSearchRS(List<string> LstSearchRS, ref HotelBookingEngine.HotelSearchRS response, ref int SupplierCount, ref int ParseCount)
        {
            try
            {
                #region Serializing Request and Response 
                foreach (var SearchRS in LstSearchRS)
                {
                    #region dt hotel from static map 
                    // Static hotel data for the city is fetched once and kept on _searchRequest.
                    // Later answers, later batches and Search_Filter calls on the same request
                    // reuse it.
                    if (_searchRequest.dsHotelData == null)
                    {

                        HotelStaticData _hoteldata = new HotelStaticData();
                        _hoteldata.GTCityId = _searchRequest.Request.HotelCity.GTCityId;
                        _searchRequest.dsHotelData = _hoteldata.GetHotelDetailCityWise();                        
                    }
                    // Maps supplier hotel ids to static rows and is rebuilt for every answer. The
                    // DOTW column may hold several comma-separated ids; they are trimmed, and the
                    // first row to claim an id keeps it. Example: row A "101, 102" followed by row
                    // B "102" gives 101 to A and 102 to A.
                    var hoteldataMap = new Dictionary<string, DataRow>();

                    var dataTable = _searchRequest.dsHotelData.Tables[0];

                    const string mapField = "DOTW";
                    foreach (DataRow row in dataTable.Rows)
                    {
                        var mapValue = row[mapField]?.ToString();

                        if (string.IsNullOrWhiteSpace(mapValue))
                            continue;

                        var ids = mapValue
                                  .Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                                  .Select(k => k.Trim())
                                  .ToList();

                        foreach (var id in ids)
                        {
                            if (!hoteldataMap.ContainsKey(id))
                                hoteldataMap[id] = row;
                        }
                    }
                    #endregion
                    #region Temp Data
                    Dictionary<string, DataRow> hotelTempMap = null;
                    if (TempHotelList?.Tables.Count > 0)
                    {
                        hotelTempMap = TempHotelList.Tables[0]
                            .AsEnumerable()
                            .GroupBy(r => r.Field<string>("HotelCode"))
                            .ToDictionary(g => g.Key, g => g.First());
                    }
                    #endregion
                    #region meal type filtering
                    var mealSet = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

                    if (!string.IsNullOrEmpty(response.Filter.Meals))
                    {
                        foreach (var m in response.Filter.Meals.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                            mealSet.Add(m.Trim());

                    }
                    var mealTypeSet = default(HashSet<string>);
                    if (!string.IsNullOrEmpty(_searchRequest.Request.MealType))
                    {
                        mealTypeSet = new HashSet<string>(
                        _searchRequest.Request.MealType.ToUpper().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries),
                        StringComparer.OrdinalIgnoreCase
                        );
                    }
                    #endregion

                    // An answer without //result/hotels is skipped, and nothing is counted for it.
                    XmlDocument searchResponseRS = new XmlDocument();
                    searchResponseRS.LoadXml(SearchRS);
                    var hotelListNode = searchResponseRS.SelectSingleNode("//result/hotels");
                    if (hotelListNode != null)
                    {
                        #region used linq
                        List<string> LstCommandHotels = new List<string>();
                        XmlNodeList commandHotels = searchResponseRS.SelectNodes("//result/hotels/hotel");
                        if (_searchRequest.dsHotelData == null)
                        {
                            HotelStaticData _hoteldata = new HotelStaticData();
                            _hoteldata.CountryCode = _searchRequest.Request.HotelCity.CountryCode;
                            _searchRequest.dsHotelData = _hoteldata.GetHotelDetail();
                        }
                        // SupplierCount counts hotels before any filtering, so it is never below
                        // ParseCount. Both feed the audit entry of the multi-city search.
                        SupplierCount = SupplierCount + commandHotels.Count;
                        // For any requested currency other than GBP, CurrencyConversion must
                        // contain a GBP entry. Its factor becomes ConversionRate for this call and
                        // later calls on the instance. For GBP the rate keeps its current value.
                        if (_searchRequest.GeneralInfo.RequestedCurrency.ToUpper() != "GBP")
                            ConversionRate = _searchRequest.CurrencyConversion.Where(x => x.FromCurrency == "GBP").FirstOrDefault().CurrentConversionFactor;
                        foreach (XmlNode hotelNode in commandHotels)
                        {



                            HotelStay hotelStay = new HotelStay();
                            hotelStay.SourceId = (int)HotelBookingEngine.HotelSource.DOTW;
                            //ADD MINIMAL INFO
                            hotelStay.BasicPropertyInfo = new BasicPropertyInfoType();
                            // The code starts as the supplier's hotelid. The stay is then handed
                            // by ref to GetCommonHotelInfo_V1, together with hoteldataMap and the
                            // "DOTW" column name.
                            hotelStay.BasicPropertyInfo.HotelCode = hotelNode.Attributes["hotelid"].InnerText;
                            HotelProperty.GetCommonHotelInfo_V1(hoteldataMap, ref response, ref hotelStay, mapField);
                            // After that call the code is read as pipe-separated, and a hotel
                            // whose first part is empty is skipped. Later, GetRoomRS reads part
                            // [0] as the static hotel id and GetPriceRQ reads part [1] as the
                            // supplier productId.
                            if (string.IsNullOrEmpty(hotelStay.BasicPropertyInfo.HotelCode.Split('|')[0]))
                                continue;
                            // With a meal filter, the meal list is appended as another part.
                            // Example: "55|1234" with MealType "BB" becomes "55|1234|BB", and
                            // GetRoomRS reads the third part back to filter rates by meal.
                            hotelStay.BasicPropertyInfo.HotelCode = hotelStay.BasicPropertyInfo.HotelCode + (!string.IsNullOrEmpty(_searchRequest.Request.MealType) ? "|" + _searchRequest.Request.MealType : "");

                            // When no name was filled in, TempHotelList is tried. The code is then
                            // reset to "0|" plus the supplier id, which drops any meal part, and
                            // the hotel is skipped if still unnamed.
                            if (string.IsNullOrEmpty(hotelStay.BasicPropertyInfo.HotelName))
                            {
                                try
                                {
                                    DataRow row = TempHotelList.Tables[0].Select("HotelCode='" + hotelNode.Attributes["hotelid"].InnerText + "'").FirstOrDefault();
                                    if (row != null)
                                    {

                                        hotelStay.BasicPropertyInfo.HotelName = Convert.ToString(row["HotelName"]);
                                        if (row["Address"] != DBNull.Value)
                                        {
                                            hotelStay.BasicPropertyInfo.Address = new AddressType();
                                            hotelStay.BasicPropertyInfo.Address.AddressLines = new string[1];
                                            hotelStay.BasicPropertyInfo.Address.AddressLines[0] = Convert.ToString(row["Address"]);
                                        }

                                        if (row["Description"] != DBNull.Value)
                                            hotelStay.BasicPropertyInfo.HotelDescription = Convert.ToString(row["Description"]);
                                        if (row["HotelPicture"] != DBNull.Value)
                                            hotelStay.BasicPropertyInfo.HotelPictures = Convert.ToString(row["HotelPicture"]);
                                    }

                                }
                                catch (Exception ex)
                                {
                                    Audit.Add(_searchRequest.TraceId, "GetSearchRS", ex.Message, ex.ToString(), "DOTW", false);
                                }
                                hotelStay.BasicPropertyInfo.HotelCode = "0|" + hotelNode.Attributes["hotelid"].InnerText;

                                if (string.IsNullOrEmpty(hotelStay.BasicPropertyInfo.HotelName))
                                {
                                    continue;
                                }
                            }

                            //contine if hotelname is blank
                            if (string.IsNullOrEmpty(hotelStay.BasicPropertyInfo.HotelName)) continue;

                            decimal totalprice = 0, hotelPrice = 0;
                            string mealtype = string.Empty, RoomMealtype = string.Empty;
                            // Holds one first-cancellation date per requested room. An entry is
                            // written only when the newly chosen rate has rules, so it stays
                            // DateTime.MinValue if none of that room's chosen rates had any. Min
                            // over the entries then picks the hotel's earliest date.
                            DateTime[] firstCancelDates = new DateTime[_searchRequest.Request.Rooms.Count()];
                            for (int i = 0; i <= _searchRequest.Request.Rooms.Count() - 1; i++)
                            {
                                // hotelPrice is reset for each room, so each room picks its own
                                // cheapest rate.
                                hotelPrice = 0;
                                // The i-th <room> of the hotel answers the i-th requested room, in
                                // the order the request wrote them.
                                XmlNode roomsNode = hotelNode.SelectNodes("rooms/room").Item(i);
                                foreach (XmlNode roomNode in roomsNode.SelectNodes("roomType"))
                                {
                                    foreach (XmlNode boardNode in roomNode.SelectNodes("rateBases/rateBasis"))
                                    {
                                        // getMealType turns the rate basis id into a label, and
                                        // GetMappedBoardBasis turns that label into the engine's
                                        // board code. MealType and the filter lists are compared
                                        // with that code.
                                        mealtype = MapHotelBoardBasis.GetMappedBoardBasis(getMealType(boardNode.Attributes["id"].InnerText));
                                        // A rate is considered only when no MealType is requested,
                                        // or when the mapped code equals one of the uppercased,
                                        // comma-separated MealType values.
                                        if (string.IsNullOrEmpty(_searchRequest.Request.MealType) || _searchRequest.Request.MealType.ToUpper().Split(',').Contains(mealtype))
                                        {
                                            if (response.Filter.Meals == null || !response.Filter.Meals.Contains(mealtype))
                                            {
                                                // Only codes that IsMasterBoardBasis accepts are
                                                // offered in the response-wide meal filter. The
                                                // hotel's own Meals list takes every code seen.
                                                if (MapHotelBoardBasis.IsMasterBoardBasis(mealtype))
                                                {
                                                    response.Filter.Meals += (!string.IsNullOrEmpty(response.Filter.Meals) ? "," : "") + mealtype;
                                                }
                                            }
                                            if (hotelStay.BasicPropertyInfo.Meals == null || !hotelStay.BasicPropertyInfo.Meals.Contains(mealtype))
                                            {
                                                hotelStay.BasicPropertyInfo.Meals += (!string.IsNullOrEmpty(hotelStay.BasicPropertyInfo.Meals) ? "," : "") + mealtype;
                                            }
                                            string totalSelling = string.Empty;
                                            // The selling price is the greater of
                                            // totalMinimumSelling and total. Example: total 90.00
                                            // with totalMinimumSelling 95.00 gives 95.00, while
                                            // total 90.00 with totalMinimumSelling 85.00 gives
                                            // 90.00. The total node must exist, because its text
                                            // is converted in the comparison.
                                            if (boardNode.SelectSingleNode("totalMinimumSelling") != null && Convert.ToDecimal(boardNode.SelectSingleNode("totalMinimumSelling").InnerText) > Convert.ToDecimal(boardNode.SelectSingleNode("total").InnerText))
                                                totalSelling = boardNode.SelectSingleNode("totalMinimumSelling").InnerText;
                                            else
                                                totalSelling = boardNode.SelectSingleNode("total").InnerText;

                                            // hotelPrice 0 means no rate has been chosen yet for
                                            // this room. The first qualifying rate is therefore
                                            // always taken, and later rates replace it only when
                                            // cheaper. Example: rates of 120, 95 and 110 leave 95.
                                            if (hotelPrice == 0 || hotelPrice > Convert.ToDecimal(totalSelling))
                                            {
                                                RoomMealtype = MapHotelBoardBasis.GetMappedBoardBasis(getMealType(boardNode.Attributes["id"].InnerText));
                                                hotelPrice = Math.Round(Convert.ToDecimal(totalSelling), 2);
                                                // The recorded cancellation date belongs to the
                                                // cheapest rate: the first rule's fromDate, else its
                                                // toDate, else the current time.
                                                XmlNodeList boardcancelpolicy = boardNode.SelectNodes("cancellationRules/rule");
                                                if (boardcancelpolicy != null && boardcancelpolicy.Count > 0)
                                                {
                                                    if (boardcancelpolicy[0]["fromDate"] != null)
                                                        firstCancelDates[i] = Convert.ToDateTime(boardcancelpolicy[0]["fromDate"].InnerText);
                                                    else if (boardcancelpolicy[0]["fromDate"] == null && boardcancelpolicy[0]["toDate"] != null)
                                                        firstCancelDates[i] = Convert.ToDateTime(boardcancelpolicy[0]["toDate"].InnerText);
                                                    else
                                                        firstCancelDates[i] = DateTime.Now;
                                                }
                                            }
                                        }
                                    }
                                }
                                // A requested room with no qualifying rate zeroes the whole total
                                // and stops the room loop, so the hotel is not added.
                                if (hotelPrice == 0)
                                {
                                    totalprice = 0;
                                    break;
                                }
                                // Example: cheapest rates of 80.00 for room 0 and 95.00 for room 1
                                // give a totalprice of 175.00 in GBP.
                                totalprice = totalprice + hotelPrice;
                            }
                            if (totalprice > 0)
                            {
                                // BedType collects the meal code of the cheapest rate of the last
                                // room processed, because RoomMealtype is overwritten for each
                                // room.
                                if (hotelStay.BasicPropertyInfo.BedType == null || !hotelStay.BasicPropertyInfo.BedType.Contains(RoomMealtype))
                                {
                                    hotelStay.BasicPropertyInfo.BedType += (!string.IsNullOrEmpty(hotelStay.BasicPropertyInfo.BedType) ? "," : "") + RoomMealtype;
                                }

                                // Example: 175.00 with a ConversionRate of 1.10 gives a
                                // TotalAmount of 192.50.
                                hotelStay.TotalAmount = Math.Round(totalprice * ConversionRate, 2);
                                // CancelPolicy.getCnxPolicy turns the earliest first-cancellation
                                // date across the rooms, together with the agent's
                                // PrePaymentDeadline, into the hotel's cancellation text.
                                hotelStay.BasicPropertyInfo.CnxPolicy = CancelPolicy.getCnxPolicy(firstCancelDates.Min(d => d), _searchRequest.Agent.PrePaymentDeadline);
                                ParseCount = ParseCount + 1;
                                response.HotelStays.Add(hotelStay);
                            }
                        }
                        #endregion
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                Audit.Add(traceid, EventType.Search.ToString(), ex.Message, ex.ToString(), "DOTW", false);
            }
        }
        #endregion
        #region Room Method
        /// <summary>
        /// Getting Rooms Price
        /// </summary>
        /// <param name="pSearchRequest"></param>
        /// <returns></returns>
        public string Price(HotelBookingEngine.HotelSearchRQ pSearchRequest, string HotelId)
        {
            string responseString = string.Empty;
            if (getCredentials(pSearchRequest.AgentSupplierMapping) && pSearchRequest.Request.Rooms.Count() <= NumberOfRoomsAllow)
            {
                #region request and response parameters
                string priceRQ = string.Empty;
                string priceRS = string.Empty;
                // _searchRequest and traceid are set before GetPriceRQ and GetRoomRS run, because
                // both methods read them.
                _searchRequest = pSearchRequest;
                traceid = _searchRequest.TraceId;
                try
                {
                    priceRQ = GetPriceRQ(HotelId);
                    Audit.SaveXml("DOTW/Rooms/RQ_" + traceid, priceRQ, "");
                }
                catch (Exception ex)
                {
                    Audit.Add(traceid, EventType.Room.ToString(), "error while generating search request: Exception- " + ex.Message, ex.ToString(), "DOTW", false);
                }
                if (GetSupplierRS(priceRQ, ref priceRS))
                {
                    try
                    {
                        Audit.SaveXml("DOTW/Rooms/RS_" + traceid, priceRS, "");
                        responseString = GetRoomRS(priceRS, HotelId);
                        // The parsed, serialized result is cached too, under a key that ends with
                        // the source name.
                        Audit.SaveXml("Rooms/ParseRS_" + traceid + "_" + HotelSource.DOTW.ToString(), responseString, "");
                        Audit.Add(traceid, EventType.Room.ToString(), "successfull supplier interation", string.Empty, "DOTW", true, priceRQ, priceRS);
                    }
                    catch (Exception ex)
                    {
                        Audit.Add(traceid, EventType.Room.ToString(), "exception while parsing response: Exception- " + ex.Message, ex.ToString(), "DOTW", false, priceRQ, "");
                    }
                }
                else
                    Audit.Add(traceid, EventType.Room.ToString(), "exception while supplier interation", string.Empty, "DOTW", false, priceRQ, priceRS);
                #endregion
            }
            else
                Audit.Add(traceid, EventType.Room.ToString(), "Credentials Not Found", string.Empty, "DOTW", false);
            return responseString;
        }

        /// <summary>
        /// Fetching Request of Rooms
        /// </summary>
        /// <returns></returns>
        private string GetPriceRQ(string HotelId)
        {
            string md5Password;
            using (MD5 md5Hash = MD5.Create())
            {
                byte[] passwordHash = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(_password));
                md5Password = BitConverter.ToString(passwordHash).Replace("-", "").ToLower();
            }

            StringBuilder hotelPriceRQ = new StringBuilder();
            hotelPriceRQ.Append("<?xml version='1.0' encoding='UTF-8'?>");
            hotelPriceRQ.Append("<customer>");
            hotelPriceRQ.Append("<username>" + _userName + "</username>");
            hotelPriceRQ.Append("<password>" + md5Password + "</password>");
            hotelPriceRQ.Append("<id>" + _ClientId + "</id>");
            hotelPriceRQ.Append("<source>1</source>");
            hotelPriceRQ.Append("<product>hotel</product>");
            hotelPriceRQ.Append("<request command='getrooms'>");
            hotelPriceRQ.Append("<bookingDetails>");
            hotelPriceRQ.Append("<fromDate>" + _searchRequest.Request.StayDateRange.Start.ToString("yyyy-MM-dd") + "</fromDate>");
            hotelPriceRQ.Append("<toDate>" + _searchRequest.Request.StayDateRange.End.ToString("yyyy-MM-dd") + "</toDate>");
            hotelPriceRQ.Append("<currency>" + this.CurrencyCode("GBP").ToString() + "</currency>");
            hotelPriceRQ.Append("<rooms no=\"" + (_searchRequest.Request.Rooms).Count().ToString() + "\">");
            int index = 0;
            foreach (RoomStayCandidatesType RoomStay in _searchRequest.Request.Rooms)
            {
                hotelPriceRQ.Append("<room runno='" + index.ToString() + "'>");
                hotelPriceRQ.Append("<adultsCode>" + RoomStay.GuestCounts.Where(a => a.PaxCode == "10").FirstOrDefault().Count + "</adultsCode>");
                GuestCountType child = RoomStay.GuestCounts.Where(x => x.PaxCode == "8").FirstOrDefault();
                hotelPriceRQ.Append("<children no='" + (child != null ? child.Count : "0") + "'>");
                if (child != null)
                {
                    for (int childAge = 0; childAge <= (Convert.ToInt32(child.Count) - 1); childAge++)
                    {
                        hotelPriceRQ.Append("<child runno='" + childAge.ToString() + "'>" + child.Age.Split(',')[childAge] + "</child>");
                    }
                }
                hotelPriceRQ.Append("</children>");
                hotelPriceRQ.Append("<rateBasis>-1</rateBasis>");
                hotelPriceRQ.Append("<passengerNationality>" + this.GetCountry(_searchRequest.GeneralInfo.ClientNationality) + "</passengerNationality>");
                hotelPriceRQ.Append("<passengerCountryOfResidence>" + this.GetCountry(_searchRequest.GeneralInfo.ClientCountry) + "</passengerCountryOfResidence>");
                hotelPriceRQ.Append("</room>");
                index++;
            }
            hotelPriceRQ.Append("</rooms>");
            hotelPriceRQ.Append("<productId>" + SecurityElement.Escape(HotelId.Split('|')[1]) + "</productId>");
            hotelPriceRQ.Append("</bookingDetails>");
            hotelPriceRQ.Append("</request>");
            hotelPriceRQ.Append("</customer>");
            return hotelPriceRQ.ToString();
        }
        /// <summary>
        /// Fetching Rooms from Response String of Rates
        /// </summary>
        /// <param name="pPriceRS"></param>
        /// <param name="hotelId"></param>
        /// <returns></returns>
        private string GetRoomRS(string pPriceRS, string hotelId)
        {
            string responseSerResult = string.Empty;
            
            try
            {
                #region serialization variables
                string[] arrHotelId = hotelId.Split('|');
                string meal = string.Empty;
                // An optional third part carries the meal filter chosen at search time.
                // "55|1234|BB" gives meal "BB"; "55|1234" gives an empty meal, which keeps all
                // rates.
                if (hotelId.Split('|').Count() > 2)
                {
                    meal = !string.IsNullOrEmpty(hotelId.Split('|')[2]) ? hotelId.Split('|')[2] : "";
                }
                string OtherAmenities = string.Empty;
                HotelRoomRS roomDetails = new HotelRoomRS();
                XmlDocument searchResponse = new XmlDocument();
                searchResponse.LoadXml(pPriceRS);
                roomDetails.EchoToken = _searchRequest.EchoToken;
                roomDetails.TransactionIdentifier = traceid;
                roomDetails.TimeStamp = DateTime.Now;
                roomDetails.SourceId = Convert.ToInt32(HotelBookingEngine.HotelSource.DOTW);
                Request searchReqObj = _searchRequest.Request;
                XmlNode hotelNode = searchResponse.SelectSingleNode("result/hotel");
                BasicAmenity HotelAmenities = new BasicAmenity();
                if (hotelNode != null)
                {
                    // Same rule as in GetSearchRS: for a non-GBP request, the GBP conversion
                    // factor is loaded before GetRoomCombination converts any amount.
                    if (_searchRequest.GeneralInfo.RequestedCurrency.ToUpper() != "GBP")
                        ConversionRate = _searchRequest.CurrencyConversion.Where(x => x.FromCurrency == "GBP").FirstOrDefault().CurrentConversionFactor;
                    XmlNodeList commandHotels = searchResponse.SelectNodes("result/hotel");
                    foreach (XmlNode hotel in commandHotels)
                    {
                        // Only the hotel that matches the requested supplier id is built. If
                        // several matched, the serialization of the last one would be returned.
                        if (hotel.Attributes["id"].InnerText == arrHotelId[1])
                        {
                            if (hotel.InnerText != null && hotel.Attributes["id"] != null)
                                roomDetails.HotelCode = hotel.Attributes["id"].InnerText;

                            #region ds from static map
                            HotelStaticData _staticData = new HotelStaticData();
                            _staticData.GTHotelId = arrHotelId[0];
                            // Replaces the data set stored on _searchRequest with data for this
                            // single hotel, keyed by part [0] of hotelId.
                            _searchRequest.dsHotelData = _staticData.GetHotelDetailByGTHotelId();
                            if (_searchRequest.dsHotelData != null)
                                HotelProperty.GetHotelData(ref roomDetails, _searchRequest.dsHotelData, ref HotelAmenities, ref OtherAmenities);
                            #endregion

                            // When static data gave no name, the temporary hotel list for the
                            // source is searched by supplier id. A missing row makes the [0] index
                            // throw, and that exception is audited. A hotel still unnamed is
                            // skipped, which leaves the result empty.
                            if (string.IsNullOrEmpty(roomDetails.HotelName))
                            {
                                var hotelDataSet = new DataSet();
                                if (!(hotelDataSet != null && hotelDataSet.Tables.Count != 0 && hotelDataSet.Tables[0].Rows.Count > 0))
                                {
                                    _staticData = new HotelStaticData();
                                    _staticData.HotelSource = HotelSource.DOTW;
                                    hotelDataSet = _staticData.GetTempHotelList();
                                }

                                try
                                {
                                    DataRow row = hotelDataSet.Tables[0].Select("HotelCode='" + arrHotelId[1] + "'")[0];
                                    if (row != null)
                                    {
                                        roomDetails.HotelName = Convert.ToString(row["HotelName"]);
                                        if (row["Address"] != DBNull.Value)
                                            roomDetails.Address = Convert.ToString(row["Address"]);
                                        if (row["Description"] != DBNull.Value)
                                            roomDetails.HotelDescription = Convert.ToString(row["Description"]);
                                        if (row["CheckInTime"] != DBNull.Value) roomDetails.CheckInTime = Convert.ToString(row["CheckInTime"]);
                                        if (row["CheckOutTime"] != DBNull.Value) roomDetails.CheckOutTime = Convert.ToString(row["CheckOutTime"]);
                                        if (row["HotelPicture"] != DBNull.Value)
                                        {
                                            roomDetails.Images = new HotelBookingEngine.Image[1];
                                            roomDetails.Images[0] = new HotelBookingEngine.Image();
                                            roomDetails.Images[0].Url = Convert.ToString(row["HotelPicture"]);
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Audit.Add(_searchRequest.TraceId, "GetSearchRS", ex.Message, ex.ToString(), "DOTW", false);
                                }

                                if (string.IsNullOrEmpty(roomDetails.HotelName))
                                {
                                    continue;
                                }
                            }
                            XmlNode hotelName = hotel.Attributes["name"];
                            if (hotelName != null && string.IsNullOrEmpty(roomDetails.HotelName))
                                roomDetails.HotelName = hotelName.InnerText;
                            // City details, GTCityId and CountryCode are taken from the request's
                            // HotelCity, not from the supplier answer.
                            HotelProperty.GetCityInfo(ref roomDetails, searchReqObj.HotelCity);
                            roomDetails.GTCityId = _searchRequest.Request.HotelCity.GTCityId;
                            roomDetails.CountryCode = _searchRequest.Request.HotelCity.CountryCode;
                            // meal filters the rates, and the source id is written into each
                            // RoomTypeCode.
                            roomDetails.RoomTypes = GetRoomCombination(hotel, arrHotelId[1], ref HotelAmenities, ref OtherAmenities, meal, roomDetails.SourceId).ToArray();
                            responseSerResult = Core.Common.Serialize(roomDetails);
                        }
                    }
                }
                else
                    responseSerResult = Core.Audit.SerializeError("No Record Found", traceid);
                #endregion

            }
            catch (Exception ex)
            {
                Audit.Add(traceid, EventType.Room.ToString(), ex.Message, ex.ToString(), "DOTW", false);
            }
            return responseSerResult;
        }
        /// <summary>
        /// Fetching all Rooms of the requested hotel from Response String of Rates
        /// </summary>
        /// <param name="pPriceRS"></param>
        /// <param name="hotelId"></param>
        /// <param name="pSearchRequest"></param>
        /// <returns></returns>
        private string GetRoomsAll(string pPriceRS, string hotelId, HotelBookingEngine.HotelSearchRQ pSearchRequest)
        {
            string responseSerResult = string.Empty;
            try
            {
                string meal = string.Empty;
                if (hotelId.Split('|').Count() > 2)
                {
                    meal = !string.IsNullOrEmpty(hotelId.Split('|')[2]) ? hotelId.Split('|')[2] : "";
                }
                HotelRoomRS roomDetails = new HotelRoomRS();
                XmlDocument searchResponse = new XmlDocument();
                searchResponse.LoadXml(pPriceRS);
                XmlNode hotelNode = searchResponse.SelectSingleNode("result/hotel");
                BasicAmenity HotelAmenities = new BasicAmenity();
                string OtherAmenities = string.Empty;
                if (hotelNode != null)
                {
                    if (_searchRequest.GeneralInfo.RequestedCurrency.ToUpper() != "GBP")
                        ConversionRate = _searchRequest.CurrencyConversion.Where(x => x.FromCurrency == "GBP").FirstOrDefault().CurrentConversionFactor;
                    foreach (XmlNode hotel in searchResponse.SelectNodes("result/hotel"))
                    {
                        string requestedHotelCode = pSearchRequest.Request.HotelCity.DOTWHC.TrimStart(',').TrimEnd(',');
                        if (hotel.Attributes["id"].InnerText == requestedHotelCode)
                        {
                            roomDetails.RoomTypes = GetRoomCombination(hotel, requestedHotelCode, ref HotelAmenities, ref OtherAmenities, meal, roomDetails.SourceId).ToArray();
                            responseSerResult = Core.Common.Serialize(roomDetails);
                        }
                    }
                }
                else
                    responseSerResult = Core.Audit.SerializeError("No Record Found", traceid);
            }
            catch (Exception ex)
            {
                Audit.Add(traceid, EventType.Room.ToString(), ex.Message, ex.ToString(), "DOTW", false);
            }
            return responseSerResult;
        }
        /// <summary>
        /// Fetching Rooms Combination by avoiding repetetion of rooms while displaying
        /// </summary>
        /// <param name="hotel"></param>
        /// <param name="hotelId"></param>
        /// <returns></returns>
        private List<RoomsType> GetRoomCombination(XmlNode hotel, string hotelId, ref BasicAmenity RoomAmenities, ref string OtherAmenities, string meal, int SourceId)
        {
            #region temporary variables
            List<RoomsType> Roomtypes = new List<RoomsType>();
            #endregion
            SerializeDeserialize<Hotel> serial = new SerializeDeserialize<Hotel>();
            // Deserialization runs outside the try, so a malformed hotel node throws to GetRoomRS,
            // which audits it and returns an empty string.
            Hotel xmlresult = serial.DeserializeData(hotel.OuterXml);

            try
            {
                List<RateBasis> HotelRooms = new List<RateBasis>();
                #region Gettting Total RoomList
                {
                    foreach (Room room in xmlresult.Rooms.Room)
                    {
                        foreach (RoomType rt in room.RoomType)
                        {
                            foreach (RateBasis RB in rt.RateBases.RateBasis)
                            {
                                // Each copy combines room-level fields (Adults, Children, Runno)
                                // with the rate's own fields. Later steps can then filter by
                                // occupancy and room index on one flat list.
                                RateBasis ro = new RateBasis();
                                ro.Name = rt.Name;
                                ro.Runno = rt.Runno;
                                ro.Adults = room.Adults;
                                ro.Roomtypecode = rt.Roomtypecode;
                                ro.Children = room.Children;
                                ro.AllocationDetails = RB.AllocationDetails;
                                ro.AllowsBeddingPreference = RB.AllowsBeddingPreference;
                                ro.AllowsExtraMeals = RB.AllowsExtraMeals;
                                ro.AllowsSpecialRequests = RB.AllowsSpecialRequests;
                                ro.CancellationRules = RB.CancellationRules;
                                ro.ChangedOccupancy = RB.ChangedOccupancy;
                                ro.DateApplyMinStay = RB.DateApplyMinStay;
                                ro.Dates = RB.Dates;
                                ro.Description = RB.Description;
                                ro.ExtraBedOnRequest = RB.ExtraBedOnRequest;
                                ro.Id = RB.Id;
                                ro.IsBookable = RB.IsBookable;
                                ro.LeftToSell = RB.LeftToSell;
                                ro.MinStay = RB.MinStay;
                                ro.OnRequest = RB.OnRequest;
                                ro.PassengerNamesRequiredForBooking = RB.PassengerNamesRequiredForBooking;
                                ro.RateType = RB.RateType;
                                // Runno is assigned twice, and this second assignment wins, so the
                                // copy carries the room's runno rather than the room type's.
                                ro.Runno = room.Runno;
                                ro.Status = RB.Status;
                                ro.TariffNotes = RB.TariffNotes;
                                ro.Total = RB.Total;
                                ro.ValidForOccupancy = RB.ValidForOccupancy;
                                ro.WithinCancellationDeadline = RB.WithinCancellationDeadline;

                                // Non-refundable rates are marked with Status "CheckRates".
                                if (RB.RateType.Nonrefundable != null && RB.RateType.Nonrefundable == "yes")
                                {
                                    ro.RateType.Nonrefundable = "yes";
                                    ro.Status = "CheckRates";
                                }
                                // With a meal filter, a rate is kept when its mapped board code
                                // occurs in the uppercased meal string. Contains is a substring
                                // test, so a meal string listing two codes keeps rates that map to
                                // either one.
                                if (!string.IsNullOrEmpty(meal))
                                {
                                    string mealtype = MapHotelBoardBasis.GetMappedBoardBasis(getMealType(RB.Id));
                                    if (meal.ToUpper().Contains(mealtype))
                                        HotelRooms.Add(ro);
                                }
                                else
                                {
                                    HotelRooms.Add(ro);
                                }
                            }
                        }
                    }
                }
                #endregion
                #region Sorting Room Together
                var TotalRooms = _searchRequest.Request.Rooms;
                // Sorts ascending by Total.Formatted. Every rate must carry a formatted total that
                // converts to decimal, or the sort throws.
                HotelRooms = HotelRooms.AsEnumerable()
                                             .OrderBy(o => Convert.ToDecimal(o.Total.Formatted))
                                             .ToList();
                List<List<RateBasis>> SeparateRoomList = new List<List<RateBasis>>();
                foreach (RoomStayCandidatesType RoomStay in TotalRooms)
                {
                    // A requested room's candidates are the rates whose Adults equal
                    // GuestCounts[0].Count and whose Children equal GuestCounts[1].Count, or 0
                    // when the room has only one guest entry. This assumes the adult entry comes
                    // first. Example: 2 adults and 1 child keep the rates with Adults 2 and
                    // Children 1.
                    List<RateBasis> row = HotelRooms
                                             .OrderBy(o => Convert.ToDecimal(o.Total.Formatted))
                                             .ToList().Where(y => Convert.ToInt32(y.Adults) == Convert.ToInt32(RoomStay.GuestCounts[0].Count) && Convert.ToInt32(y.Children) == Convert.ToInt32(RoomStay.GuestCounts.Length == 2 ? RoomStay.GuestCounts[1].Count : "0")).ToList();
                    SeparateRoomList.Add(row);
                }
                // For one to four rooms, the candidates are combined as a cross product, each room
                // limited to rates with its own runno. Example: two rooms with 3 and 2 candidates
                // give 6 combinations, ordered by the first room's price and then by the second's.
                if (TotalRooms.Length == 1)
                {
                    SeparateRoomList = (
                                    from dt1 in SeparateRoomList[0].Where(x => x.Runno == "0")
                                    select new List<RateBasis>
                                    {
                                        dt1
                                    }
                                    ).ToList();
                }
                if (TotalRooms.Length == 2)
                {
                    SeparateRoomList = (
                    from dt1 in SeparateRoomList[0].Where(x => x.Runno == "0")
                    from dt2 in SeparateRoomList[1].Where(x => x.Runno == "1")
                    select new List<RateBasis>
                    {
                        dt1,
                        dt2
                    }
                    ).ToList();
                }
                if (TotalRooms.Length == 3)
                {
                    SeparateRoomList = (
                                        from dt1 in SeparateRoomList[0].Where(x => x.Runno == "0")
                                        from dt2 in SeparateRoomList[1].Where(x => x.Runno == "1")
                                        from dt3 in SeparateRoomList[2].Where(x => x.Runno == "2")
                                        select new List<RateBasis>
                                        {
                                            dt1,
                                            dt2,
                                            dt3
                                        }
                                        ).ToList();
                }
                if (TotalRooms.Length == 4)
                {
                    var SeparateRoomListMax = (
                    from dt1 in SeparateRoomList[0].Where(x => x.Runno == "0")
                    from dt2 in SeparateRoomList[1].Where(x => x.Runno == "1")
                    from dt3 in SeparateRoomList[2].Where(x => x.Runno == "2")
                    from dt4 in SeparateRoomList[3].Where(x => x.Runno == "3")
                    select new List<RateBasis>
                    {
                        dt1,
                        dt2,
                        dt3,
                        dt4
                    }
                    ).ToList();
                    // Four rooms can produce very many combinations (10 candidates per room would
                    // give 10,000), so only the first 1,200 are kept.
                    int index = 0;
                    SeparateRoomList.Clear();
                    foreach (var item in SeparateRoomListMax)
                    {
                        if (index < 1200)
                        {
                            SeparateRoomList.Add(item);
                            index++;
                        }

                    }
                }
                
                SeparateRoomList =  SeparateRoomList.Distinct().ToList();
                #endregion
                foreach (var TotalRoomList in SeparateRoomList)
                {
                    #region Validating Bulk Of Rooms
                    // Combinations that mix room names, board descriptions or
                    // WithinCancellationDeadline values are discarded. A single-room combination
                    // always passes.
                    bool sameRoomCombination = IsSameRoomCombination(TotalRoomList);
                    if (!sameRoomCombination)
                    {
                        continue;
                    }
                    #endregion
                    #region Storing Bulk Of Rooms
                    RoomsType roomtype = new RoomsType();
                    int roomno = 0;
                    var cancelClass = new List<CommonCancelPolicy>();
                    
                    foreach (var Rooms in TotalRoomList)
                    {
                        // RoomType joins the room names with '^', and BoardBasis joins the
                        // descriptions with ','. Both are split again later to build the display
                        // text.
                        roomtype.RoomType += (string.IsNullOrEmpty(roomtype.RoomType) ? "" : "^") + Rooms.Name;
                        if (!string.IsNullOrEmpty(Rooms.TariffNotes)) roomtype.AdditionalDetails += Rooms.TariffNotes + "<br/>";
                        if (!string.IsNullOrEmpty(Rooms.Description))
                            roomtype.BoardBasis += (string.IsNullOrEmpty(roomtype.BoardBasis) ? "" : ",") + Rooms.Description;
                        if (!string.IsNullOrEmpty(Rooms.Total.Formatted))
                        {
                            // TotalPrice is the GBP sum of the rooms' formatted totals, each
                            // rounded to two places. It is converted only after being encoded into
                            // the code.
                            roomtype.TotalPrice = roomtype.TotalPrice + Math.Round(Convert.ToDecimal(Rooms.Total.Formatted), 2);
                        }
                        if (Rooms.RateType.Nonrefundable != null && Rooms.RateType.Nonrefundable == "yes")
                        {
                            roomtype.NonRefundable = true;
                            roomtype.Status = "CheckRates";
                        }
                        // For each room the code holds runno|rate basis id|room type
                        // code|allocationDetails|changedOccupancy|withinCancellationDeadline, and
                        // rooms are joined with '^'. CheckRatesRQ and GetBookingRQ split by '^'
                        // per room and read parts [1] to [4]. A missing optional value leaves an
                        // empty part, so the positions stay fixed.
                        roomtype.RoomTypeCode = roomtype.RoomTypeCode + ((!string.IsNullOrEmpty(roomtype.RoomTypeCode)) ? "^" : "") + (Rooms.Runno) + "|" + (Rooms.Id) + "|" + (Rooms.Roomtypecode) + "|" + Rooms.AllocationDetails + "|" + (Rooms.ChangedOccupancy != null ? Rooms.ChangedOccupancy : "") + "|" + (Rooms.WithinCancellationDeadline != null ? Rooms.WithinCancellationDeadline : "");

                        #region CancelPolicy

                        CancelPenaltiesType CancelPolicies = new CancelPenaltiesType();
                        List<CancelPenaltyType> cancelpolicylist = new List<CancelPenaltyType>();

                        // No-show rules are ignored. Every other rule becomes one window in
                        // cancelClass, tagged with its room index.
                        foreach (Rule cancelrule in Rooms.CancellationRules.Rule)
                        {
                            if (cancelrule.NoShowPolicy != null && cancelrule.NoShowPolicy.ToLower() == "true")
                            {
                            }
                            else
                            {
                                CancelPenaltyType cancelPenalty = new CancelPenaltyType();
                                cancelPenalty.AmountPercent = new AmountPercentType();

                                CommonCancelPolicy cancelpolicy = new CommonCancelPolicy();
                               
                                
                                // A rule with a charge keeps that amount, and a rule without one
                                // charges the room's whole total. Both amounts are converted with
                                // ConversionRate for cancelClass.
                                if (cancelrule.Charge != null)
                                {
                                    cancelPenalty.AmountPercent.BasisType = AmountPercentTypeBasisType.FlatValue;
                                    cancelPenalty.AmountPercent.Amount = Math.Round(Convert.ToDecimal(cancelrule.Charge.Formatted), 2);
                                    cancelpolicy.Amount = Math.Round(Convert.ToDecimal(cancelrule.Charge.Formatted) * ConversionRate, 2);
                                }
                                else
                                {
                                    cancelPenalty.AmountPercent.NmbrOfNights = _searchRequest.Request.StayDateRange.End.Subtract(_searchRequest.Request.StayDateRange.Start).Days;
                                    cancelpolicy.Amount = Math.Round(Convert.ToDecimal(Rooms.Total.Formatted) * ConversionRate, 2);
                                }
                                    
                                // The window start is the rule's fromDate moved earlier by
                                // PrePaymentDeadline days, but never before today; without a
                                // fromDate it is today. Example: with a deadline of 2, a fromDate
                                // of today+10 gives today+8, and a fromDate of today+1 gives
                                // today.
                                cancelpolicy.Start = cancelrule.FromDate == null ? DateTime.Now.Date : ((Convert.ToDateTime(cancelrule.FromDate).AddDays(-_searchRequest.Agent.PrePaymentDeadline) > DateTime.Now.Date) ? Convert.ToDateTime(cancelrule.FromDate).AddDays(-_searchRequest.Agent.PrePaymentDeadline) : DateTime.Now.Date);
                                // The window end is toDate minus the deadline days, or the stay
                                // start minus the deadline when there is no toDate. Example: a
                                // deadline of 2 and a toDate of today+15 give today+13.
                                cancelpolicy.End = cancelrule.ToDate != null ? Convert.ToDateTime(cancelrule.ToDate).AddDays(-_searchRequest.Agent.PrePaymentDeadline) : _searchRequest.Request.StayDateRange.Start.AddDays(-_searchRequest.Agent.PrePaymentDeadline);
                                // A window that would start and end on the same day, unless that
                                // day is today, is widened by one day. Example: a start and end
                                // both on today+5 move the end to today+6.
                                if (cancelpolicy.End != DateTime.Now.Date && cancelpolicy.End.ToString("dd/MM/yyyy") == cancelpolicy.Start.ToString("dd/MM/yyyy"))
                                {
                                    cancelpolicy.End = cancelpolicy.End.AddDays(1);
                                }

                                // The room index is recorded with each window, and roomno advances
                                // once per room in the combination.
                                cancelpolicy.Room = roomno;
                                cancelClass.Add(cancelpolicy);
                                DateTime Cancelpolicy = _searchRequest.Request.StayDateRange.Start;
                                if (int.Parse(Rooms.CancellationRules.Count) > 0 && cancelrule.FromDate == null)
                                    Cancelpolicy = Convert.ToDateTime(cancelrule.FromDate == null ? cancelrule.ToDate : cancelrule.FromDate);
                                CancelPolicy.getCancelPolicyDeadLine(ref cancelPenalty, _searchRequest.Agent, cancelrule.FromDate == null ? DateTime.Now : Convert.ToDateTime(cancelrule.FromDate), cancelrule.ToDate == null ? _searchRequest.Request.StayDateRange.Start : Convert.ToDateTime(cancelrule.ToDate), traceid, "DOTW", ref cancelpolicylist);
                            }

                        }
                        // When no penalties were produced, the room falls back to the default
                        // policy keyed on the stay end.
                        if (cancelpolicylist != null && cancelpolicylist.Count > 0)
                            CancelPolicies.CancelPenalties = cancelpolicylist.ToArray();
                        else
                            CancelPolicy.getDefaultCancelPolicy(ref CancelPolicies, _searchRequest.Request.StayDateRange.End);

                        if (roomtype.CancelPolicies != null && roomtype.CancelPolicies.CancelPenalties.Length > 0)
                            roomtype.CancelPolicies.CancelPenalties = CancelPolicies.CancelPenalties.ToArray();
                        else
                            roomtype.CancelPolicies = CancelPolicies;

                        #endregion
                        roomno++;

                    }
                    if (_searchRequest.Request.Rooms.Count() >= 1)
                    {
                        // Example: a BoardBasis of "Breakfast,Breakfast" passes the All test, so
                        // FilterMealType is mapped from "BREAKFAST". Mixed boards leave
                        // FilterMealType unset.
                        var LstRooms = roomtype.RoomType.Split('^').ToList();
                        roomtype.BoardBasis = roomtype.BoardBasis ?? string.Empty;
                        var LstMeal = roomtype.BoardBasis.Split(',').ToList();
                        
                        if (LstMeal.All(x => x.Contains(roomtype.BoardBasis.Split(',')[0])))
                            roomtype.FilterMealType = MapHotelBoardBasis.GetMappedBoardBasis(roomtype.BoardBasis.Split(',')[0].ToUpper());

                        // GetHotelRoomInfo then condenses the room names and boards into display
                        // text.
                        roomtype.RoomType = HotelRoomsInfo.GetHotelRoomInfo(LstRooms);
                        roomtype.BoardBasis = HotelRoomsInfo.GetHotelRoomInfo(LstMeal);
                    }
                    roomtype.RoomAmenities = RoomAmenities;
                    roomtype.OtherFacilities = OtherAmenities;

                    // Windows that have already started (start on or before today) and charge
                    // something make the offer non-refundable below.
                    var cancelClassList = cancelClass.Where(o => o.Start.Date <= DateTime.Now.Date && o.Amount != 0).ToList();

                    // Every distinct start/end pair across all rooms is a candidate window for the
                    // combined policy. Duplicate pairs collapse, so a window shared by several
                    // rooms is evaluated once.
                    var DateList = new List<string>();
                    for (var i = 0; i < cancelClass.Count(); i++)
                    {
                        var date = cancelClass[i].Start.Date.ToString() + "_" + cancelClass[i].End.Date.ToString();
                        DateList.Add(date);
                    }
                    DateList = DateList.Distinct().ToList();
                    var cancelPolicylatest = new List<CancelPenaltyType>();
                    for (int i = 0; i < DateList.Count(); i++)
                    {
                        // A candidate window is kept only when the number of rules covering it
                        // (starting no later and ending no earlier) equals the room count. Its
                        // amount is the sum of those rules. Example: two rooms, each with a window
                        // from today+3 to today+10 charging 50 and 70, give one combined window of
                        // 120.
                        var resultCancellation = cancelClass.Where(o => o.Start.Date <= Convert.ToDateTime(DateList[i].Split('_')[0]).Date && o.End.Date >= Convert.ToDateTime(DateList[i].Split('_')[1]).Date).ToList();

                        if (TotalRooms.Length == resultCancellation.Count)
                        {
                            CancelPenaltyType cancelpolicydetails = new CancelPenaltyType();
                            AmountPercentType amountpercent = new AmountPercentType();
                            amountpercent.Amount = resultCancellation.Sum(o => o.Amount);
                            amountpercent.BasisType = AmountPercentTypeBasisType.FlatValue;
                            cancelpolicydetails.AmountPercent = amountpercent;

                            cancelpolicydetails.Start = Convert.ToDateTime(DateList[i].Split('_')[0]).Date;
                            // The end is pulled back one day so adjacent windows do not overlap.
                            // The exception is an end equal to the stay start minus the deadline,
                            // which is the end used for rules without a toDate.
                            cancelpolicydetails.End = _searchRequest.Request.StayDateRange.Start.AddDays(-_searchRequest.Agent.PrePaymentDeadline) == Convert.ToDateTime(DateList[i].Split('_')[1]).Date ? Convert.ToDateTime(DateList[i].Split('_')[1]).Date : Convert.ToDateTime(DateList[i].Split('_')[1]).Date.AddDays(-1);
                            if (cancelpolicydetails.End != DateTime.Now.Date && cancelpolicydetails.End.ToString("dd/MM/yyyy") == cancelpolicydetails.Start.ToString("dd/MM/yyyy"))
                            {
                                cancelpolicydetails.End = cancelpolicydetails.End.AddDays(1);
                            }

                           
                            cancelPolicylatest.Add(cancelpolicydetails);
                        }
                    }
                    // Windows are ordered by start, and any window that ended before today is
                    // dropped.
                    cancelPolicylatest = cancelPolicylatest.OrderBy(o => o.Start).ToList();
                    cancelPolicylatest = cancelPolicylatest.Where(o => o.End.Date >= DateTime.Now.Date).ToList();
                    // Fills gaps between windows. If one window ends on day 5 and the next starts
                    // on day 9, a window for days 6-8 is inserted at the next window's amount; the
                    // list is re-sorted and the scan restarts until no gap remains. Overlapping
                    // windows are left as they are.
                    bool restartMatch = true;
                    while (restartMatch)
                    {
                        restartMatch = false;
                        for (int i = 0; i < cancelPolicylatest.Count(); i++)
                        {
                            if (i != cancelPolicylatest.Count() - 1 && (cancelPolicylatest[i].End.AddDays(1) != cancelPolicylatest[i + 1].Start))
                            {
                                if (cancelPolicylatest[i].End.AddDays(1) <= cancelPolicylatest[i + 1].Start)
                                {
                                    var gapPolicy = new CancelPenaltyType();
                                    gapPolicy.Start = cancelPolicylatest[i].End.Date.AddDays(1);
                                    gapPolicy.End = cancelPolicylatest[i + 1].Start.Date.AddDays(-1);
                                    var amountpercentnew = new AmountPercentType();
                                    amountpercentnew.Amount = cancelPolicylatest[i + 1].AmountPercent.Amount;
                                    amountpercentnew.BasisType = AmountPercentTypeBasisType.FlatValue;
                                    gapPolicy.AmountPercent = amountpercentnew;
                                    cancelPolicylatest.Add(gapPolicy);
                                    cancelPolicylatest = cancelPolicylatest.OrderBy(o => o.Start).ToList();
                                    restartMatch = true;
                                    break;
                                }
                            }
                        }
                    }

                    // Neighbouring windows with equal amounts are merged by extending the earlier
                    // window's end. Example: 120 for days 1-4 and 120 for days 5-9 become one
                    // window for days 1-9.
                    var cancelPolicylatestnew = new List<CancelPenaltyType>();
                    for (int i = 0; i < cancelPolicylatest.Count; i++)
                    {
                        if (i == 0)
                        {
                            cancelPolicylatestnew.Add(cancelPolicylatest[i]);
                        }
                        else
                        {
                            if (cancelPolicylatest[i].AmountPercent.Amount != cancelPolicylatest[i - 1].AmountPercent.Amount)
                            {
                                cancelPolicylatestnew.Add(cancelPolicylatest[i]);
                            }
                            else
                            {
                                cancelPolicylatestnew[cancelPolicylatestnew.Count - 1].End = cancelPolicylatest[i].End;
                            }
                        }
                    }
                    cancelPolicylatest.Clear();
                    cancelPolicylatest = cancelPolicylatestnew;
                    var LastCancel = DateTime.Now;
                    // Any charged window that has already started makes the offer non-refundable,
                    // and LastCancel becomes today.
                    if (cancelClassList.Count > 0)
                    {
                        roomtype.CnxPolicy = "Non Refundable";
                        LastCancel = DateTime.Now.Date;
                    }
                    else
                    {
                        // The free-cancellation date is the end of the first zero-amount window,
                        // or, when the rules list none, the start of the first charged window.
                        var Dates = cancelClass.Where(o => o.Amount == 0).Select(o => o.End).DefaultIfEmpty(cancelClass.Min(o => o.Start)).Distinct().ToList();
                        // LastCancel moves the shown date later by PrePaymentDeadline days, which
                        // undoes the shift applied when the windows were built. Example: with a
                        // deadline of 2 and a toDate of today+15, the text shows today+13 and
                        // LastCancel is today+15.
                        LastCancel = Dates[0];
                        LastCancel = LastCancel.AddDays(_searchRequest.Agent.PrePaymentDeadline).Date;
                        roomtype.CnxPolicy = "Free CXL until " + Dates[0].ToString("dd/MM/yyyy");
                    }
                        
                    // The code now ends with hotel id|source id|encoded info, so CheckRatesRQ and
                    // GetBookingRQ find the product id as the third part from the end. The encoded
                    // info holds the unconverted total, the rate's currency and LastCancel.
                    roomtype.RoomTypeCode = roomtype.RoomTypeCode + "|" + xmlresult.Id.ToString() + "|" + SourceId.ToString() + "|" + EncryptInfo(Convert.ToString(roomtype.TotalPrice), TotalRoomList[0].RateType.Currencyshort, LastCancel);
                    // The total is converted only at this point, so the encoded total above stays
                    // in the supplier's currency.
                    roomtype.TotalPrice = Math.Round(roomtype.TotalPrice * ConversionRate, 2);

                    CancelPenaltiesType finalCancelPolicies = new CancelPenaltiesType();
                    if (cancelPolicylatest != null && cancelPolicylatest.Count > 0)
                    {
                        // Zero-amount windows are left out of the final penalty list. With no
                        // windows at all, the default policy is used.
                        cancelPolicylatest = cancelPolicylatest.Where(o => o.AmountPercent.Amount != 0).ToList();
                        finalCancelPolicies.CancelPenalties = cancelPolicylatest.ToArray();
                    }
                    else
                        CancelPolicy.getDefaultCancelPolicy(ref finalCancelPolicies, _searchRequest.Request.StayDateRange.End);

                    // Every priced penalty is then set to the full converted offer price as a flat
                    // amount with zero percent, replacing the summed window amounts.
                    var pricedPenalties = finalCancelPolicies.CancelPenalties.Where(x => x.AmountPercent != null).ToList();
                    pricedPenalties.ForEach(x =>
                    {
                        x.AmountPercent.Amount = roomtype.TotalPrice;
                        x.AmountPercent.Percent = 0;
                        x.AmountPercent.BasisType = AmountPercentTypeBasisType.FlatValue;
                    });
                    if (roomtype.CancelPolicies != null && roomtype.CancelPolicies.CancelPenalties.Length > 0)
                        roomtype.CancelPolicies.CancelPenalties = finalCancelPolicies.CancelPenalties.ToArray();
                    else
                        roomtype.CancelPolicies = finalCancelPolicies;
                    Roomtypes.Add(roomtype);
                    #endregion
                }
            }
            catch (Exception ex)
            {
                Audit.Add(traceid, EventType.Room.ToString(), ex.Message, ex.ToString(), "DOTW", false);
            }
            return Roomtypes;
        }
        /// <summary>
        /// Returns true when the list is non-empty and every rate matches the first one's Name,
        /// Description and WithinCancellationDeadline by ordinal string equality. Null or empty
        /// gives false.
        /// </summary>
        private bool IsSameRoomCombination(
        List<RateBasis> rooms)
        {
            if (rooms == null || rooms.Count == 0)
                return false;

            var roomName = rooms[0].Name;
            var boardBasis = rooms[0].Description;
            var WithinCancellationDeadline = rooms[0].WithinCancellationDeadline;

            return rooms.All(r =>
                r.Name == roomName &&
                r.Description == boardBasis &&
                r.WithinCancellationDeadline == WithinCancellationDeadline
            );
        }
        #endregion
        #region Book Method
        /// <summary>
        /// Method to performing Check rates
        /// </summary>
        /// <param name="CheckRatesRequest"></param>
        /// <returns></returns>
        public string CheckRates(CheckRatesRQ CheckRatesRequest)
        {
            string responseString = string.Empty;
            string PreBookingRS = string.Empty;
            traceid = CheckRatesRequest.TraceId;
            if (getCredentials(CheckRatesRequest.AgentSupplierMapping))
            {
                string checkRatesRequest = string.Empty;
                try
                {
                    checkRatesRequest = CheckRatesRQ(CheckRatesRequest);
                    Audit.SaveXml("DOTW/Booking/CheckRates_RQ_" + traceid, checkRatesRequest, "");
                }
                catch (Exception ex)
                {
                    Audit.Add(traceid, EventType.PreBook.ToString(), "error while generating book request: Exception - " + ex.Message, ex.ToString(), "DOTW", false);
                }

                if (GetSupplierRS(checkRatesRequest, ref PreBookingRS))
                {
                    try
                    {
                        Audit.SaveXml("DOTW/Booking/CheckRates_RS_" + traceid, PreBookingRS, "");
                        // checkRatesRequest and PreBookingRS are reused for the second exchange,
                        // so the audit entries from here on show the itinerary request and answer.
                        checkRatesRequest = BookingItineraryRQ(CheckRatesRequest);
                        Audit.SaveXml("DOTW/Booking/BookItinerary_RQ_" + traceid, checkRatesRequest, "");
                        if (GetSupplierRS(checkRatesRequest, ref PreBookingRS))
                        {
                            Audit.SaveXml("DOTW/Booking/BookItinerary_RS_" + traceid, PreBookingRS, "");
                            responseString = CheckRatesRS(PreBookingRS, CheckRatesRequest);
                        }
                        Audit.Add(traceid, EventType.PreBook.ToString(), "successfully done supplier prebooking", string.Empty, "DOTW", true, checkRatesRequest, PreBookingRS);
                    }
                    catch (Exception ex)
                    {
                        Audit.Add(traceid, EventType.PreBook.ToString(), "exception while parsing prebooking response: Exception - " + ex.Message, ex.ToString(), "DOTW", false, checkRatesRequest, "");
                    }
                }
                else
                {
                    Audit.Add(traceid, EventType.PreBook.ToString(), "exception while supplier booking interation", string.Empty, "DOTW", false, checkRatesRequest, PreBookingRS);
                }
            }
            else
            {
                Audit.Add(traceid, EventType.PreBook.ToString(), "Credentials Not Found", string.Empty, "DOTW", false);
            }


            return responseString;
        }
        /// <summary>
        /// Method of fetching Request to check rates
        /// </summary>
        /// <param name="CheckRequest"></param>
        /// <returns></returns>
        private string CheckRatesRQ(CheckRatesRQ CheckRequest)
        {
            string md5Password;
            using (MD5 md5Hash = MD5.Create())
            {
                byte[] passwordHash = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(_password));
                md5Password = BitConverter.ToString(passwordHash).Replace("-", "").ToLower();
            }

            StringBuilder checkRatesRQ = new StringBuilder();
            // Unlike the search and room builders, this builder writes no XML declaration.
            checkRatesRQ.Append("<customer>");
            checkRatesRQ.Append("<username>" + _userName + "</username>");
            checkRatesRQ.Append("<password>" + md5Password + "</password>");
            checkRatesRQ.Append("<id>" + _ClientId + "</id>");
            checkRatesRQ.Append("<source>1</source>");
            checkRatesRQ.Append("<product>hotel</product>");
            checkRatesRQ.Append("<request command='savebooking'>");
            checkRatesRQ.Append("<bookingDetails>");
            checkRatesRQ.Append("<fromDate>" + CheckRequest.StayDateRange.Start.ToString("yyyy-MM-dd") + "</fromDate>");
            checkRatesRQ.Append("<toDate>" + CheckRequest.StayDateRange.End.ToString("yyyy-MM-dd") + "</toDate>");
            checkRatesRQ.Append("<currency>" + this.CurrencyCode("GBP").ToString() + "</currency>");
            // The product id is the third '|' part from the end of the whole code. Example:
            // "0|11|22|AL||no|1234|5|enc" splits into 9 parts, and part 6 is 1234.
            checkRatesRQ.Append("<productId>" + SecurityElement.Escape(CheckRequest.Accommodation.RoomTypeCode.Split('|')[CheckRequest.Accommodation.RoomTypeCode.Split('|').Length - 3]) + "</productId>");
            string extraInfo = string.Empty;
            checkRatesRQ.Append("<rooms no='" + CheckRequest.Rooms.Count() + "'>");
            for (int count = 0; count <= CheckRequest.Rooms.Length - 1; count++)
            {
                // Part [4] of the room's '^' segment is the changed-occupancy text. When it is
                // non-empty it overrides the occupancy sent to the supplier, while actualAdults
                // and actualChildren keep the real guests.
                extraInfo = CheckRequest.Accommodation.RoomTypeCode.Split('^')[count].Split('|')[4];
                checkRatesRQ.Append("<room runno='" + count + "'>");
                checkRatesRQ.Append("<roomTypeCode>" + SecurityElement.Escape(CheckRequest.Accommodation.RoomTypeCode.Split('^')[count].Split('|')[2]) + "</roomTypeCode>");
                checkRatesRQ.Append("<selectedRateBasis>" + SecurityElement.Escape(CheckRequest.Accommodation.RoomTypeCode.Split('^')[count].Split('|')[1]) + "</selectedRateBasis>");
                checkRatesRQ.Append("<allocationDetails>" + SecurityElement.Escape(CheckRequest.Accommodation.RoomTypeCode.Split('^')[count].Split('|')[3]) + "</allocationDetails>");
                // Only the first character of the changed-occupancy text is read as adultsCode, so
                // that count must be a single digit. Example: "3,2,4_7,1" sends 3 adults, 2
                // children aged 4 and 7, and extraBed 1.
                checkRatesRQ.Append("<adultsCode>" + (extraInfo != "" ? Convert.ToInt32(extraInfo.Substring(0, 1)) : CheckRequest.Rooms[count].TotalAdult) + "</adultsCode>");
                checkRatesRQ.Append("<actualAdults>" + CheckRequest.Rooms[count].TotalAdult.ToString() + "</actualAdults>");
                // With changed occupancy, the child count and ages come from its second and third
                // comma fields, with ages separated by '_'. A count of "" or "0" writes no child
                // elements.
                if (extraInfo != "")
                {
                    checkRatesRQ.Append("<children no='" + SecurityElement.Escape(extraInfo.Split(',')[1]) + "'>");
                    if (extraInfo.Split(',')[1] != "" && extraInfo.Split(',')[1] != "0")
                    {
                        for (int childAge = 0; childAge <= (Convert.ToInt32(extraInfo.Split(',')[1]) - 1); childAge++)
                        {
                            checkRatesRQ.Append("<child runno='" + childAge.ToString() + "'>" + SecurityElement.Escape(extraInfo.Split(',')[2].Split('_')[childAge]) + "</child>");
                        }
                    }
                    checkRatesRQ.Append("</children>");
                }
                else
                {
                    // Without changed occupancy, the children come from the booking request
                    // itself.
                    checkRatesRQ.Append("<children no='" + CheckRequest.Rooms[count].TotalChild.ToString() + "'>");
                    if (CheckRequest.Rooms[count].Childs != null && CheckRequest.Rooms[count].TotalChild > 0)
                    {
                        for (int child = 0; child <= CheckRequest.Rooms[count].Childs.Length - 1; child++)
                        {
                            checkRatesRQ.Append("<child runno='" + child.ToString() + "'>" + CheckRequest.Rooms[count].Childs[child].Age + "</child>");
                        }
                    }
                    checkRatesRQ.Append("</children>");
                }
                // actualChildren always lists the real children, whatever occupancy was sent
                // above.
                checkRatesRQ.Append("<actualChildren no='" + CheckRequest.Rooms[count].TotalChild.ToString() + "'>");
                if (CheckRequest.Rooms[count].Childs != null && CheckRequest.Rooms[count].TotalChild > 0)
                {
                    for (int child = 0; child <= CheckRequest.Rooms[count].Childs.Length - 1; child++)
                    {
                        checkRatesRQ.Append("<actualChild runno='" + child.ToString() + "'>" + CheckRequest.Rooms[count].Childs[child].Age + "</actualChild>");
                    }
                }
                checkRatesRQ.Append("</actualChildren>");
                if (extraInfo != "")
                {
                    // extraBed is sent only with changed occupancy, taken from its fourth comma
                    // field.
                    checkRatesRQ.Append("<extraBed>" + SecurityElement.Escape(extraInfo.Split(',')[3]) + "</extraBed>");
                }

                checkRatesRQ.Append("<passengerNationality>" + this.GetCountry(CheckRequest.GeneralInfo.ClientNationality) + "</passengerNationality>");
                checkRatesRQ.Append("<passengerCountryOfResidence>" + this.GetCountry(CheckRequest.GeneralInfo.ClientCountry) + "</passengerCountryOfResidence>");
                checkRatesRQ.Append("<passengersDetails>");
                // The first adult is marked as leading. Names have their spaces removed and are
                // XML-escaped, so "Mary Ann" is sent as "MaryAnn".
                for (int adtcount = 0; adtcount <= CheckRequest.Rooms[count].Adults.Length - 1; adtcount++)
                {
                    if (adtcount == 0)
                    {
                        checkRatesRQ.Append("<passenger leading='yes'>");
                        // getsalution maps a title such as "Mr." to a numeric code, and to "0" for
                        // unknown titles.
                        checkRatesRQ.Append("<salutation>" + getsalution(CheckRequest.Rooms[count].Adults[adtcount].Title) + "</salutation>");
                        checkRatesRQ.Append("<firstName>" + SecurityElement.Escape(CheckRequest.Rooms[count].Adults[adtcount].FirstName.Replace(" ", "")) + "</firstName>");
                        checkRatesRQ.Append("<lastName>" + SecurityElement.Escape(CheckRequest.Rooms[count].Adults[adtcount].LastName.Replace(" ", "")) + "</lastName>");
                        checkRatesRQ.Append("</passenger>");
                    }
                    else
                    {
                        checkRatesRQ.Append("<passenger>");
                        checkRatesRQ.Append("<salutation>" + getsalution(CheckRequest.Rooms[count].Adults[adtcount].Title) + "</salutation>");
                        checkRatesRQ.Append("<firstName>" + SecurityElement.Escape(CheckRequest.Rooms[count].Adults[adtcount].FirstName.Replace(" ", "")) + "</firstName>");
                        checkRatesRQ.Append("<lastName>" + SecurityElement.Escape(CheckRequest.Rooms[count].Adults[adtcount].LastName.Replace(" ", "")) + "</lastName>");
                        checkRatesRQ.Append("</passenger>");
                    }
                }
                // Children follow the adults in passengersDetails, each with a salutation code of
                // its own.
                if (CheckRequest.Rooms[count].Childs != null && CheckRequest.Rooms[count].Childs.Length > 0)
                {
                    for (int childcount = 0; childcount <= CheckRequest.Rooms[count].Childs.Length - 1; childcount++)
                    {
                        checkRatesRQ.Append("<passenger>");
                        checkRatesRQ.Append("<salutation>" + getsalution(CheckRequest.Rooms[count].Childs[childcount].Title) + "</salutation>");
                        checkRatesRQ.Append("<firstName>" + SecurityElement.Escape(CheckRequest.Rooms[count].Childs[childcount].FirstName.Replace(" ", "")) + "</firstName>");
                        checkRatesRQ.Append("<lastName>" + SecurityElement.Escape(CheckRequest.Rooms[count].Childs[childcount].LastName.Replace(" ", "")) + "</lastName>");
                        checkRatesRQ.Append("</passenger>");
                    }
                }
                checkRatesRQ.Append("</passengersDetails>");
                // No special requests and no bedding preference are ever sent.
                checkRatesRQ.Append("<specialRequests count='0'>");
                checkRatesRQ.Append("</specialRequests>");
                checkRatesRQ.Append("<beddingPreference>0</beddingPreference>");
                checkRatesRQ.Append("</room>");
            }

            checkRatesRQ.Append("</rooms>");
            checkRatesRQ.Append("</bookingDetails>");
            checkRatesRQ.Append("</request>");
            checkRatesRQ.Append("</customer>");
            return checkRatesRQ.ToString();
        }
        /// <summary>
        /// Method of fetching Response of check rates
        /// </summary>
        /// <param name="PreBookingRS"></param>
        /// <param name="CheckRatesRequest"></param>
        /// <returns></returns>
        private string CheckRatesRS(string PreBookingRS, CheckRatesRQ CheckRatesRequest)
        {
            string responseSerResult = string.Empty;
            try
            {
                XmlDocument bookingRes = new XmlDocument();
                bookingRes.LoadXml(PreBookingRS);
                CheckRatesRS response = new CheckRatesRS();
                XmlNode result = bookingRes.SelectSingleNode("result");
                response.TraceId = traceid;
                response.Status = "Fail";
                if (result.SelectSingleNode("successful").InnerText == "TRUE")
                {
                    try
                    {
                        XmlNodeList productsnode = result.SelectNodes("product");
                        if (productsnode != null && productsnode.Count > 0)
                        {
                            if (CheckRatesRequest.GeneralInfo.RequestedCurrency.ToUpper() != "GBP")
                                ConversionRate = CheckRatesRequest.CurrencyConversion.Where(x => x.FromCurrency == "GBP").FirstOrDefault().CurrentConversionFactor;

                            decimal total = 0;
                            foreach (XmlNode product in productsnode)
                            {
                                // Example: products priced 60.00 and 40.50 give a total of 100.50,
                                // and with a ConversionRate of 1.20 the TotalAmount is 120.60.
                                total += Convert.ToDecimal(product.SelectSingleNode("servicePrice/formatted").InnerText);

                                CancelPenaltiesType CancelPolicies = new CancelPenaltiesType();
                                XmlNodeList cancelpolicy = product.SelectNodes("cancellationRules/rule");
                                List<CancelPenaltyType> cancelpolicylist = null;
                                if (cancelpolicy != null && cancelpolicy.Count > 0)
                                {
                                    cancelpolicylist = new List<CancelPenaltyType>();
                                    foreach (XmlNode cancelrule in cancelpolicy)
                                    {
                                        // No-show rules are skipped; every other rule is passed to
                                        // getCancelPolicyDeadLine.
                                        if (cancelrule.SelectSingleNode("noShowPolicy") != null && cancelrule.SelectSingleNode("noShowPolicy").InnerText.ToLower() == "true")
                                        {
                                        }
                                        else
                                        {
                                            CancelPenaltyType cancelPenalty = new CancelPenaltyType();
                                            cancelPenalty.AmountPercent = new AmountPercentType();
                                            result = cancelrule.SelectSingleNode("charge");
                                            if (result != null)
                                            {
                                                cancelPenalty.AmountPercent.BasisType = AmountPercentTypeBasisType.FlatValue;
                                                cancelPenalty.AmountPercent.Amount = Math.Round(Convert.ToDecimal(result["formatted"].InnerText), 2);
                                            }
                                            // A rule with a toDate spans its fromDate (or now) to
                                            // the toDate. A rule with only a fromDate runs to the
                                            // stay end. A rule with neither date produces no
                                            // penalty.
                                            if (cancelrule["toDate"] != null)
                                            {
                                                CancelPolicy.getCancelPolicyDeadLine(ref cancelPenalty, CheckRatesRequest.Agent, cancelrule["fromDate"] != null ? Convert.ToDateTime(cancelrule["fromDate"].InnerText) : DateTime.Now, Convert.ToDateTime(cancelrule["toDate"].InnerText), traceid, "DOTW", ref cancelpolicylist);
                                                cancelPenalty.AmountPercent.NmbrOfNights = CheckRatesRequest.StayDateRange.End.Subtract(CheckRatesRequest.StayDateRange.Start).Days;
                                            }
                                            else if (cancelrule["fromDate"] != null)
                                            {
                                                CancelPolicy.getCancelPolicyDeadLine(ref cancelPenalty, CheckRatesRequest.Agent, Convert.ToDateTime(cancelrule["fromDate"].InnerText), cancelrule["toDate"] != null ? Convert.ToDateTime(cancelrule["toDate"].InnerText) : CheckRatesRequest.StayDateRange.End, traceid, "DOTW", ref cancelpolicylist);
                                                cancelPenalty.AmountPercent.NmbrOfNights = CheckRatesRequest.StayDateRange.End.Subtract(CheckRatesRequest.StayDateRange.Start).Days;
                                            }
                                        }
                                    }

                                }
                                // cancelpolicylist stays null when the product has no rules, which
                                // selects the default policy keyed on the stay end.
                                if (cancelpolicylist != null && cancelpolicylist.Count > 0)
                                    CancelPolicies.CancelPenalties = cancelpolicylist.ToArray();
                                else
                                    CancelPolicy.getDefaultCancelPolicy(ref CancelPolicies, CheckRatesRequest.StayDateRange.End);

                                // Every penalty amount is replaced by the GBP running total,
                                // converted like TotalAmount.
                                CancelPolicies.CancelPenalties.ToList().Where(x => x.AmountPercent != null).ToList().ForEach(x => x.AmountPercent.Amount = Math.Round(total * ConversionRate, 2));
                                // response.CancelPolicies is overwritten for each product, so the
                                // last product's policy is returned.
                                response.CancelPolicies = CancelPolicies;
                            }
                            response.TotalAmount = Convert.ToString(Math.Round(total * ConversionRate, 2));
                            response.Status = "Success";
                        }
                    }
                    catch (Exception ex)
                    {
                        // An inner failure puts the exception message in Status but still returns
                        // the serialized response.
                        response.Status = ex.Message;
                        Audit.Add(traceid, EventType.PreBook.ToString(), ex.Message, ex.ToString(), "DOTW", false);
                    }
                }
                responseSerResult = Core.Common.Serialize(response);
            }
            catch (Exception ex)
            {
                responseSerResult = ex.Message;
                Audit.Add(traceid, EventType.PreBook.ToString(), ex.Message, ex.ToString(), "DOTW", false);
            }


            return responseSerResult;
        }
        /// <summary>
        /// Method of fetching checking rates of booking itenerary
        /// </summary>
        /// <param name="CheckRequest"></param>
        /// <returns></returns>
        private string BookingItineraryRQ(CheckRatesRQ CheckRequest)
        {
            string md5Password;
            using (MD5 md5Hash = MD5.Create())
            {
                byte[] passwordHash = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(_password));
                md5Password = BitConverter.ToString(passwordHash).Replace("-", "").ToLower();
            }

            XmlDocument hotelBookingRes = new XmlDocument();
            hotelBookingRes.LoadXml(Audit.FetchHotelXml("DOTW/Booking/CheckRates_RS_" + traceid, ""));
            StringBuilder bookItinerary = new StringBuilder();
            bookItinerary.Append("<customer>");
            bookItinerary.Append("<username>" + _userName + "</username>");
            bookItinerary.Append("<password>" + md5Password + "</password>");
            bookItinerary.Append("<id>" + _ClientId + "</id>");
            bookItinerary.Append("<source>1</source>");
            bookItinerary.Append("<request command='bookitinerary'>");
            bookItinerary.Append("<bookingDetails>");
            bookItinerary.Append("<bookingType>1</bookingType>");
            bookItinerary.Append("<bookingCode>" + hotelBookingRes.SelectSingleNode("result/returnedCode").InnerText + "</bookingCode>");
            bookItinerary.Append("<confirm>no</confirm>");
            bookItinerary.Append("<sendCommunicationTo>" + SecurityElement.Escape(CheckRequest.EmailId) + "</sendCommunicationTo>");
            bookItinerary.Append("</bookingDetails>");
            bookItinerary.Append("</request>");
            bookItinerary.Append("</customer>");
            return bookItinerary.ToString();
        }
        /// <summary>
        /// Method of fetching comfirmation of booking
        /// </summary>
        /// <param name="BookRequest"></param>
        /// <returns></returns>
        private string BookingConfirm(HotelBookingEngine.HotelBookRQ BookRequest)
        {
            string md5Password;
            using (MD5 md5Hash = MD5.Create())
            {
                byte[] passwordHash = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(_password));
                md5Password = BitConverter.ToString(passwordHash).Replace("-", "").ToLower();
            }

            XmlDocument hotelBookingRes = new XmlDocument();
            hotelBookingRes.LoadXml(Audit.FetchHotelXml("DOTW/Booking/CheckRates_RS_" + traceid, ""));
            XmlDocument bookingRes = new XmlDocument();
            bookingRes.LoadXml(Audit.FetchHotelXml("DOTW/Booking/BookItinerary_RS_" + traceid, ""));
            StringBuilder bookItinerary = new StringBuilder();
            bookItinerary.Append("<customer>");
            bookItinerary.Append("<username>" + _userName + "</username>");
            bookItinerary.Append("<password>" + md5Password + "</password>");
            bookItinerary.Append("<id>" + _ClientId + "</id>");
            bookItinerary.Append("<source>1</source>");
            bookItinerary.Append("<request command='bookitinerary'>");
            bookItinerary.Append("<bookingDetails>");
            bookItinerary.Append("<bookingType>2</bookingType>");
            bookItinerary.Append("<bookingCode>" + hotelBookingRes.SelectSingleNode("result/returnedCode").InnerText + "</bookingCode>");
            bookItinerary.Append("<confirm>yes</confirm>");
            bookItinerary.Append("<sendCommunicationTo>" + SecurityElement.Escape(BookRequest.EmailId) + "</sendCommunicationTo>");
            bookItinerary.Append("<testPricesAndAllocation>");
            foreach (XmlNode productsnode in bookingRes.SelectNodes("result/product"))
            {
                bookItinerary.Append("<service referencenumber='" + SecurityElement.Escape(productsnode.Attributes["code"].InnerText) + "'>");
                bookItinerary.Append("<testPrice>" + SecurityElement.Escape(productsnode.SelectSingleNode("servicePrice/formatted").InnerText) + "</testPrice>");
                bookItinerary.Append("<allocationDetails>" + SecurityElement.Escape(productsnode.SelectSingleNode("allocationDetails").InnerText) + "</allocationDetails>");
                bookItinerary.Append("</service>");
            }
            bookItinerary.Append("</testPricesAndAllocation>");
            bookItinerary.Append("</bookingDetails>");
            bookItinerary.Append("</request>");
            bookItinerary.Append("</customer>");
            return bookItinerary.ToString();
        }

        /// <summary>
        /// Method of Performing Booking
        /// </summary>
        /// <param name="BookRequest"></param>
        /// <returns></returns>
        public string Book(HotelBookingEngine.HotelBookRQ BookRequest)
        {
            string book = string.Empty;
            bool status = false;
            
            
            if (getCredentials(BookRequest.AgentSupplierMapping))
            {
                string bookingRS = string.Empty;
                string bookingRQ = string.Empty;
                traceid = BookRequest.TraceId;
                try
                {
                    // Whether an itinerary answer is cached for this trace id decides which
                    // request is built.
                    if (!string.IsNullOrEmpty(Audit.FetchHotelXml("DOTW/Booking/BookItinerary_RS_" + traceid, "")))
                    {
                        bookingRQ = BookingConfirm(BookRequest);
                        Audit.SaveXml("DOTW/Booking/RQ_" + traceid, bookingRQ, "");
                    }
                    else
                    {
                        bookingRQ = GetBookingRQ(BookRequest);

                        Audit.SaveXml("DOTW/Booking/RQ_" + traceid, bookingRQ, "");
                    }
                }
                catch (Exception ex)
                {
                    Audit.HotelBookingLog(traceid, Core.EventType.Book.ToString(), "error while generating book request: Exception- " + ex.Message, ex.ToString(), "DOTW", false);
                }

                // The supplier is called only when a request was built and the IsBookingLive app
                // setting is exactly "1". Otherwise the short-circuit skips the call, and the else
                // branch logs the request as a failure.
                if (bookingRQ != string.Empty && Convert.ToString(ConfigurationManager.AppSettings["IsBookingLive"]) == "1" && GetSupplierRS(bookingRQ, ref bookingRS))
                {
                    try
                    {
                        // GetBookingRS reports success through status, which is stored with the
                        // booking detail.
                        book = GetBookingRS(bookingRS, BookRequest, ref status);
                        Audit.Add(traceid, EventType.Book.ToString(), "successfull supplier interation", string.Empty, "DOTW", true, bookingRQ, bookingRS);
                        Audit.InsertBookingDetail(BookRequest.FileBookingId, BookRequest.TraceId, "DOTW", BookRequest.Agent.UserName, status.ToString(), bookingRQ, bookingRS, Core.Common.Serialize(BookRequest), book, "DOTW");
                    }
                    catch (Exception ex)
                    {
                        Audit.Add(traceid, EventType.Book.ToString(), "exception while parsing response: Exception- " + ex.Message, ex.ToString(), "DOTW", false, bookingRQ, "");
                        Audit.HotelBookingLog(traceid, Core.EventType.Book.ToString(), "exception while parsing booking response: Exception- " + ex.Message, ex.ToString() + " | Request:-" + bookingRQ, "DOTW", false);
                    }
                }
                else
                {
                    Audit.Add(traceid, EventType.Book.ToString(), "exception while supplier booking interation", string.Empty, "DOTW", false, bookingRQ, bookingRS);
                    Audit.HotelBookingLog(traceid, Core.EventType.Book.ToString(), "exception while supplier booking interation", "Request:-" + bookingRQ + " Response:-" + bookingRS, "DOTW", false);
                }
                // The raw answer is cached even when it is empty. Logs are copied to the booking
                // file when IsSaveBookingLogs is "1".
                Audit.SaveXml("DOTW/Booking/RS_" + traceid, bookingRS, "");
                if (Convert.ToString(ConfigurationManager.AppSettings["IsSaveBookingLogs"]) == "1")
                    Audit.CopyLogsByTraceId(traceid, BookRequest.FileBookingId, "DOTW");
            }
            else
                Audit.HotelBookingLog(traceid, Core.EventType.Book.ToString(), "Credentials Not Found", "", "DOTW", false);
            return book;
        }
        /// <summary>
        /// Fetching Request of Booking
        /// </summary>
        /// <returns></returns>
        private string GetBookingRQ(HotelBookingEngine.HotelBookRQ BookRequest)
        {
            string md5Password;
            using (MD5 md5Hash = MD5.Create())
            {
                byte[] passwordHash = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(_password));
                md5Password = BitConverter.ToString(passwordHash).Replace("-", "").ToLower();
            }

            StringBuilder hotelBookingRQ = new StringBuilder();
            hotelBookingRQ.Append("<customer>");
            hotelBookingRQ.Append("<username>" + _userName + "</username>");
            hotelBookingRQ.Append("<password>" + md5Password + "</password>");
            hotelBookingRQ.Append("<id>" + _ClientId + "</id>");
            hotelBookingRQ.Append("<source>1</source>");
            hotelBookingRQ.Append("<product>hotel</product>");
            hotelBookingRQ.Append("<request command='confirmbooking'>");
            hotelBookingRQ.Append("<bookingDetails>");
            hotelBookingRQ.Append("<fromDate>" + BookRequest.StayDateRange.Start.ToString("yyyy-MM-dd") + "</fromDate>");
            hotelBookingRQ.Append("<toDate>" + BookRequest.StayDateRange.End.ToString("yyyy-MM-dd") + "</toDate>");
            hotelBookingRQ.Append("<currency>" + this.CurrencyCode("GBP").ToString() + "</currency>");
            hotelBookingRQ.Append("<productId>" + SecurityElement.Escape(BookRequest.Accommodation.RoomTypeCode.Split('|')[BookRequest.Accommodation.RoomTypeCode.Split('|').Length - 3]) + "</productId>");
            string extraInfo = string.Empty;
            hotelBookingRQ.Append("<rooms no='" + BookRequest.Rooms.Count() + "'>");
            for (int count = 0; count <= BookRequest.Rooms.Length - 1; count++)
            {
                extraInfo = BookRequest.Accommodation.RoomTypeCode.Split('^')[count].Split('|')[4];
                hotelBookingRQ.Append("<room runno='" + count + "'>");
                hotelBookingRQ.Append("<roomTypeCode>" + SecurityElement.Escape(BookRequest.Accommodation.RoomTypeCode.Split('^')[count].Split('|')[2]) + "</roomTypeCode>");
                hotelBookingRQ.Append("<selectedRateBasis>" + SecurityElement.Escape(BookRequest.Accommodation.RoomTypeCode.Split('^')[count].Split('|')[1]) + "</selectedRateBasis>");
                hotelBookingRQ.Append("<allocationDetails>" + SecurityElement.Escape(BookRequest.Accommodation.RoomTypeCode.Split('^')[count].Split('|')[3]) + "</allocationDetails>");
                hotelBookingRQ.Append("<adultsCode>" + (extraInfo != "" ? Convert.ToInt32(extraInfo.Substring(0, 1)) : BookRequest.Rooms[count].TotalAdult) + "</adultsCode>");
                hotelBookingRQ.Append("<actualAdults>" + BookRequest.Rooms[count].TotalAdult.ToString() + "</actualAdults>");
                if (extraInfo != "")
                {
                    hotelBookingRQ.Append("<children no='" + SecurityElement.Escape(extraInfo.Split(',')[1]) + "'>");
                    if (extraInfo.Split(',')[1] != "" && extraInfo.Split(',')[1] != "0")
                    {
                        for (int childAge = 0; childAge <= (Convert.ToInt32(extraInfo.Split(',')[1]) - 1); childAge++)
                        {
                            hotelBookingRQ.Append("<child runno='" + childAge.ToString() + "'>" + SecurityElement.Escape(extraInfo.Split(',')[2].Split('_')[childAge]) + "</child>");
                        }
                    }
                    hotelBookingRQ.Append("</children>");
                }
                else
                {
                    hotelBookingRQ.Append("<children no='" + BookRequest.Rooms[count].TotalChild.ToString() + "'>");
                    if (BookRequest.Rooms[count].Childs != null && BookRequest.Rooms[count].TotalChild > 0)
                    {
                        for (int child = 0; child <= BookRequest.Rooms[count].Childs.Length - 1; child++)
                        {
                            hotelBookingRQ.Append("<child runno='" + child.ToString() + "'>" + BookRequest.Rooms[count].Childs[child].Age + "</child>");
                        }
                    }
                    hotelBookingRQ.Append("</children>");
                }
                hotelBookingRQ.Append("<actualChildren no='" + BookRequest.Rooms[count].TotalChild.ToString() + "'>");
                if (BookRequest.Rooms[count].Childs != null && BookRequest.Rooms[count].TotalChild > 0)
                {
                    for (int child = 0; child <= BookRequest.Rooms[count].Childs.Length - 1; child++)
                    {
                        hotelBookingRQ.Append("<actualChild runno='" + child.ToString() + "'>" + BookRequest.Rooms[count].Childs[child].Age + "</actualChild>");
                    }
                }
                hotelBookingRQ.Append("</actualChildren>");
                if (extraInfo != "")
                {
                    hotelBookingRQ.Append("<extraBed>" + SecurityElement.Escape(extraInfo.Split(',')[3]) + "</extraBed>");
                }

                hotelBookingRQ.Append("<passengerNationality>" + this.GetCountry(BookRequest.GeneralInfo.ClientNationality) + "</passengerNationality>");
                hotelBookingRQ.Append("<passengerCountryOfResidence>" + this.GetCountry(BookRequest.GeneralInfo.ClientCountry) + "</passengerCountryOfResidence>");
                hotelBookingRQ.Append("<passengersDetails>");
                for (int adtcount = 0; adtcount <= BookRequest.Rooms[count].Adults.Length - 1; adtcount++)
                {
                    if (adtcount == 0)
                    {
                        hotelBookingRQ.Append("<passenger leading='yes'>");
                        hotelBookingRQ.Append("<salutation>" + getsalution(BookRequest.Rooms[count].Adults[adtcount].Title) + "</salutation>");
                        hotelBookingRQ.Append("<firstName>" + SecurityElement.Escape(BookRequest.Rooms[count].Adults[adtcount].FirstName.Replace(" ", "")) + "</firstName>");
                        hotelBookingRQ.Append("<lastName>" + SecurityElement.Escape(BookRequest.Rooms[count].Adults[adtcount].LastName.Replace(" ", "")) + "</lastName>");
                        hotelBookingRQ.Append("</passenger>");
                    }
                    else
                    {
                        hotelBookingRQ.Append("<passenger>");
                        hotelBookingRQ.Append("<salutation>" + getsalution(BookRequest.Rooms[count].Adults[adtcount].Title) + "</salutation>");
                        hotelBookingRQ.Append("<firstName>" + SecurityElement.Escape(BookRequest.Rooms[count].Adults[adtcount].FirstName.Replace(" ", "")) + "</firstName>");
                        hotelBookingRQ.Append("<lastName>" + SecurityElement.Escape(BookRequest.Rooms[count].Adults[adtcount].LastName.Replace(" ", "")) + "</lastName>");
                        hotelBookingRQ.Append("</passenger>");
                    }
                }
                if (BookRequest.Rooms[count].Childs != null && BookRequest.Rooms[count].Childs.Length > 0)
                {
                    for (int childcount = 0; childcount <= BookRequest.Rooms[count].Childs.Length - 1; childcount++)
                    {
                        hotelBookingRQ.Append("<passenger>");
                        hotelBookingRQ.Append("<salutation>" + getsalution(BookRequest.Rooms[count].Childs[childcount].Title) + "</salutation>");
                        hotelBookingRQ.Append("<firstName>" + SecurityElement.Escape(BookRequest.Rooms[count].Childs[childcount].FirstName.Replace(" ", "")) + "</firstName>");
                        hotelBookingRQ.Append("<lastName>" + SecurityElement.Escape(BookRequest.Rooms[count].Childs[childcount].LastName.Replace(" ", "")) + "</lastName>");
                        hotelBookingRQ.Append("</passenger>");
                    }
                }
                hotelBookingRQ.Append("</passengersDetails>");
                hotelBookingRQ.Append("<specialRequests count='0'>");
                hotelBookingRQ.Append("</specialRequests>");
                hotelBookingRQ.Append("<beddingPreference>0</beddingPreference>");
                hotelBookingRQ.Append("</room>");
            }

            hotelBookingRQ.Append("</rooms>");
            hotelBookingRQ.Append("</bookingDetails>");
            hotelBookingRQ.Append("</request>");
            hotelBookingRQ.Append("</customer>");
            return hotelBookingRQ.ToString();
        }

        /// <summary>
        /// Fetching Response of Booking
        /// </summary>
        /// <param name="BookRQ"></param>
        /// <returns></returns>
        private string GetBookingRS(string BookingRS, HotelBookingEngine.HotelBookRQ BookingRQ, ref bool status)
        {
            string responseString = string.Empty;
            try
            {
                XmlDocument bookingRes = new XmlDocument();
                if (!string.IsNullOrEmpty(BookingRS))
                    bookingRes.LoadXml(BookingRS.Replace("<?xml version=\"1.0\" encoding=\"UTF-8\"?>", ""));
                HotelBookingEngine.HotelBookRS response = new HotelBookingEngine.HotelBookRS();
                XmlNodeList bookingsnode = bookingRes.SelectNodes("result/bookings");
                response.FileBookingId = BookingRQ.FileBookingId;
                response.Status = "Fail";
                if (bookingsnode != null)
                {
                    try
                    {
                        SerializeDeserialize<Result> serial = new SerializeDeserialize<Result>();
                        Result xmlresult = serial.DeserializeData(bookingRes.OuterXml);
                        foreach (Booking bookdetail in xmlresult.Bookings.Booking)
                        {
                            // Booking codes are joined with '|'. Example: codes A1 and B2 give
                            // "A1|B2", which CancelBookingRQRS splits again to cancel each
                            // booking.
                            response.SupplierRef += !string.IsNullOrEmpty(response.SupplierRef) ? "|" + bookdetail.BookingCode : bookdetail.BookingCode;
                        }
                        status = bookingRes.SelectSingleNode("result/successful").InnerText == "TRUE";
                        response.Status = bookingRes.SelectSingleNode("result/successful").InnerText == "TRUE" ? "Success" : "OnRequest";
                        // ImportantInfo is the confirmation text with one exact <img> tag string
                        // removed.
                        response.ImportantInfo = bookingRes.SelectSingleNode("result/confirmationText").InnerText.Replace("<img src=\"http://xmldev.dotwconnect.com/images/logo.gif\">", "");
                    }
                    catch (Exception ex)
                    {
                        Audit.HotelBookingLog(traceid, Core.EventType.Book.ToString(), ex.Message, ex.ToString(), "DOTW", false);
                    }
                }
                responseString = Core.Common.Serialize(response);
            }
            catch (Exception ex)
            {
                Audit.HotelBookingLog(traceid, Core.EventType.Book.ToString(), ex.Message, ex.ToString(), "DOTW", false);
            }
            return responseString;
        }

        #endregion
        #region Cancel Method
        /// <summary>
        /// Cancels every booking code in the '|'-separated SupplierRef with two calls per code. A
        /// cancelbooking with confirm no learns the penalty, and a second one with confirm yes
        /// repeats it back. CancelRequest is mutated for each code. The returned string is the
        /// serialized result of the last code whose first call succeeded and parsed without error.
        /// </summary>
        public string CancelBookingRQRS(HotelCancelRQRS CancelRequest)
        {
            string responseString = string.Empty, cancelResponseString = string.Empty;
            string cancelRequest = string.Empty;
            traceid = CancelRequest.TraceId;
            try
            {

                if (getCredentials(CancelRequest.AgentSupplierMapping))
                {
                    var SupplierRefList = CancelRequest.SupplierRef;
                    // Each code is handled on its own. A failed first call for one code is not
                    // audited and does not stop the others.
                    foreach (var SupplierRef in SupplierRefList.Split('|'))
                    {
                        // CancelId works as a flag for CancelRQ: "0" builds the confirm-no query,
                        // and "1" builds the confirm-yes request with the penalty.
                        CancelRequest.CancelId = "0";
                        CancelRequest.SupplierRef = SupplierRef;
                        cancelRequest = CancelRQ(CancelRequest);
                        Audit.SaveXml("DOTW/Cancel/RQ_" + SupplierRef + "_" + traceid, cancelRequest, "");
                        #region receving responses from DOTW

                        if (GetSupplierRS(cancelRequest, ref cancelResponseString))
                        {
                            try
                            {
                                Audit.SaveXml("DOTW/Cancel/RS_" + SupplierRef + "_" + traceid, cancelResponseString, "");
                                // When IsSaveBookingLogs is "1", logs are copied to the booking
                                // file after each code's first answer.
                                if (Convert.ToString(ConfigurationManager.AppSettings["IsSaveBookingLogs"]) == "1")
                                    Audit.CopyLogsByTraceId(traceid, CancelRequest.FileBookingId, "DOTW");
                                XmlDocument cancelResponse = new XmlDocument();
                                cancelResponse.LoadXml(cancelResponseString);
                                HotelBookingEngine.HotelCancelRQRS responseTemp = new HotelBookingEngine.HotelCancelRQRS();

                                responseTemp.CancelStatus = "Fail";
                                XmlNode service = cancelResponse.SelectSingleNode("result/services");

                                // A result/services node in the confirm-no answer is what triggers
                                // the confirming call. Without it the result stays "Fail".
                                if (service != null)
                                {
                                    CancelRequest.CancelId = "1";
                                    // The penalty is the first text child of
                                    // service/cancellationPenalty/charge, and it is sent back
                                    // unchanged as penaltyApplied.
                                    CancelRequest.CancellationCharge = service.SelectSingleNode("service/cancellationPenalty/charge").FirstChild.Value;
                                    cancelRequest = CancelRQ(CancelRequest);
                                    if (GetSupplierRS(cancelRequest, ref cancelResponseString))
                                    {
                                        cancelResponse.LoadXml(cancelResponseString);
                                        service = cancelResponse.SelectSingleNode("result/services");
                                        if (service != null)
                                        {
                                            // On success, the cancellation id is the service's
                                            // code attribute and the status is "Confirmed".
                                            responseTemp.CancelId = service.SelectSingleNode("service/@code").InnerText;
                                            responseTemp.CancelStatus = "Confirmed";
                                        }
                                    }
                                    else
                                    {
                                        // When the confirming call fails, the error text is read
                                        // from result/request/error/extraDetails of that answer.
                                        cancelResponse.LoadXml(cancelResponseString);
                                        responseTemp.ErrorMsg = cancelResponse.SelectSingleNode("result/request/error/extraDetails").InnerText;
                                    }
                                }
                                responseString = Core.Common.Serialize(responseTemp);
                            }
                            catch (Exception ex)
                            {
                                Audit.Add(traceid, EventType.Cancel.ToString(), ex.Message, ex.ToString(), "DOTW", false);
                            }
                        }
                        #endregion
                    }

                }
                else
                    Audit.Add(traceid, EventType.Cancel.ToString(), "Credentials Not Found", "", "DOTW", false);
            }
            catch (Exception ex)
            {
                responseString = ex.Message;
                Audit.Add(traceid, EventType.Cancel.ToString(), ex.Message, ex.ToString(), "DOTW", false);
            }
            return responseString;
        }
        /// <summary>
        /// Builds a cancelbooking request. A SupplierRef that contains "HTL" is read as
        /// '-'-separated with the booking code third, so "HTL-01-98765" gives 98765. Any other ref
        /// is sent whole.
        /// </summary>
        public string CancelRQ(HotelCancelRQRS CancelRequest)
        {
            string md5Password;
            #region request
            using (MD5 md5Hash = MD5.Create())
            {
                byte[] passwordHash = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(_password));
                md5Password = BitConverter.ToString(passwordHash).Replace("-", "").ToLower();
            }
            StringBuilder hotelCancelRQ = new StringBuilder();
            hotelCancelRQ.Append("<customer>");
            hotelCancelRQ.Append("<username>" + _userName + "</username>");
            hotelCancelRQ.Append("<password>" + md5Password + "</password>");
            hotelCancelRQ.Append("<id>" + _ClientId + "</id>");
            hotelCancelRQ.Append("<source>1</source>");
            hotelCancelRQ.Append("<request command='cancelbooking'>");
            hotelCancelRQ.Append("<bookingDetails>");
            hotelCancelRQ.Append("<bookingType>1</bookingType>");
            if (CancelRequest.SupplierRef.Contains("HTL"))
            {
                hotelCancelRQ.Append("<bookingCode>" + SecurityElement.Escape(CancelRequest.SupplierRef.Split('-')[2]) + "</bookingCode>");
            }
            else
            {
                hotelCancelRQ.Append("<bookingCode>" + SecurityElement.Escape(CancelRequest.SupplierRef) + "</bookingCode>");
            }
            hotelCancelRQ.Append("<confirm>" + (CancelRequest.CancelId == "0" ? "no" : "yes") + "</confirm>");
            if (CancelRequest.CancelId == "1")
            {
                hotelCancelRQ.Append("<testPricesAndAllocation>");
                // The reference number repeats the booking code chosen above, and penaltyApplied
                // repeats the charge read from the confirm-no answer.
                hotelCancelRQ.Append("<service referencenumber='" + SecurityElement.Escape(CancelRequest.SupplierRef.Contains("HTL") ? CancelRequest.SupplierRef.Split('-')[2] : CancelRequest.SupplierRef) + "'>");
                hotelCancelRQ.Append("<penaltyApplied>" + SecurityElement.Escape(CancelRequest.CancellationCharge) + "</penaltyApplied>");
                hotelCancelRQ.Append("</service>");
                hotelCancelRQ.Append("</testPricesAndAllocation>");
            }
            hotelCancelRQ.Append("</bookingDetails>");
            hotelCancelRQ.Append("</request>");
            hotelCancelRQ.Append("</customer>");
            #endregion
            return hotelCancelRQ.ToString();
        }
        #endregion
        #region Utility Methods

        /// <summary>
        /// Method of fetching response
        /// </summary>
        /// <returns></returns>
        private bool GetSupplierRS(string pRequest, ref string pResponse)
        {
            try
            {                                
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(HotelActionURL));
                request.ContentType = "text/xml;charset=utf-8";
                request.Method = "POST";
                request.Headers.Add(HttpRequestHeader.AcceptEncoding, "gzip, deflate");
                byte[] bytes = Encoding.UTF8.GetBytes(pRequest);
                using (Stream requestStream = request.GetRequestStream())
                {
                    requestStream.Write(bytes, 0, bytes.Length);
                    requestStream.Close();
                }

                using (HttpWebResponse rs = (HttpWebResponse)request.GetResponse())
                {
                    StreamReader sr;
                    // Only a gzip Content-Encoding is decompressed; any other answer is read as it
                    // arrives.
                    if (rs.Headers.Get("Content-Encoding") != null && rs.Headers.Get("Content-Encoding").ToLower() == "gzip")
                        sr = new StreamReader(new GZipStream(rs.GetResponseStream(), CompressionMode.Decompress));
                    else
                        sr = new StreamReader(rs.GetResponseStream());
                    // Removing the XML declaration lets Search wrap several answers in one root
                    // and lets callers load them. Only this exact double-quoted form is removed.
                    pResponse = sr.ReadToEnd().Replace("<?xml version=\"1.0\" encoding=\"UTF-8\"?>", "");
                    // The flag test is a case-sensitive substring match on the exact element text.
                    if (pResponse.Contains("<successful>FALSE</successful>"))
                        return false;
                }
            }
            catch (Exception ex)
            {
                // On exception, pResponse is replaced by a serialized error, so callers that audit
                // pResponse record that instead of a raw answer.
                pResponse = Core.Audit.SerializeError(ex.Message, traceid);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Method of fetching response
        /// </summary>
        /// <returns></returns>
        private string GetSupplierRS(string pRequest)
        {
            try
            {                
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(HotelActionURL));
                request.ContentType = "text/xml;charset=utf-8";
                request.Method = "POST";
                request.Headers.Add(HttpRequestHeader.AcceptEncoding, "gzip, deflate");
                byte[] bytes = Encoding.UTF8.GetBytes(pRequest);
                using (Stream requestStream = request.GetRequestStream())
                {
                    requestStream.Write(bytes, 0, bytes.Length);
                    requestStream.Close();
                }

                using (HttpWebResponse rs = (HttpWebResponse)request.GetResponse())
                {
                    StreamReader sr;
                    if (rs.Headers.Get("Content-Encoding") != null && rs.Headers.Get("Content-Encoding").ToLower() == "gzip")
                        sr = new StreamReader(new GZipStream(rs.GetResponseStream(), CompressionMode.Decompress));
                    else
                        sr = new StreamReader(rs.GetResponseStream());
                    return sr.ReadToEnd().Replace("<?xml version=\"1.0\" encoding=\"UTF-8\"?>", "");
                }
            }
            catch (Exception )
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Fetching Currency code in numberic format
        /// </summary>
        /// <param name="currency"></param>
        /// <returns></returns>
        public int CurrencyCode(string currency)
        {
            int Currencycode = 0;
            switch (currency.ToUpper())
            {
                case "AUD":
                    Currencycode = 373;
                    break;
                case "CAD":
                    Currencycode = 392;
                    break;
                case "AED":
                    Currencycode = 366;
                    break;
                case "THB":
                    Currencycode = 509;
                    break;
                case "SGD":
                    Currencycode = 497;
                    break;
                case "SAR":
                    Currencycode = 492;
                    break;
                case "QAR":
                    Currencycode = 487;
                    break;
                case "NZD":
                    Currencycode = 478;
                    break;
                case "JOD":
                    Currencycode = 439;
                    break;
                case "GBP":
                    Currencycode = 416;
                    break;
                case "EUR":
                    Currencycode = 413;
                    break;
                case "CHF":
                    Currencycode = 394;
                    break;
                case "USD":
                    Currencycode = 520;
                    break;

            }
            return Currencycode;
        }
        /// <summary>
        /// Fetching Country Code
        /// </summary>
        /// <param name="CountryName"></param>
        /// <returns></returns>
        public string GetCountry(string CountryName)
        {
            string Countrycode = "";
            if (CountryName == null)
                CountryName = "uk";
            // Matching is on the lowercased input, so "UK" and "uk" both give "88".
            switch (CountryName.ToLower())
            {
                case "af":
                    Countrycode = "26";
                    break;
                case "al":
                    Countrycode = "90";
                    break;
                case "dz":
                    Countrycode = "187";
                    break;
                case "ad":
                    Countrycode = "55";
                    break;
                case "ao":
                    Countrycode = "200";
                    break;
                case "ai":
                    Countrycode = "151";
                    break;
                case "ag":
                    Countrycode = "137";
                    break;
                case "ar":
                    Countrycode = "107";
                    break;
                case "am":
                    Countrycode = "153";
                    break;
                case "aw":
                    Countrycode = "138";
                    break;
                case "au":
                    Countrycode = "28";
                    break;
                case "at":
                    Countrycode = "56";
                    break;
                case "az":
                    Countrycode = "";
                    break;
                case "bs":
                    Countrycode = "108";
                    break;
                case "bh":
                    Countrycode = "1";
                    break;
                case "bd":
                    Countrycode = "19";
                    break;
                case "bb":
                    Countrycode = "139";
                    break;
                case "by":
                    Countrycode = "57";
                    break;
                case "be":
                    Countrycode = "58";
                    break;
                case "bz":
                    Countrycode = "136";
                    break;
                case "bj":
                    Countrycode = "201";
                    break;
                case "bm":
                    Countrycode = "103";
                    break;
                case "bt":
                    Countrycode = "27";
                    break;
                case "bo":
                    Countrycode = "124";
                    break;
                case "ba":
                    Countrycode = "";
                    break;
                case "bw":
                    Countrycode = "202";
                    break;
                case "br":
                    Countrycode = "109";
                    break;
                case "vg":
                    Countrycode = "148";
                    break;
                case "bn":
                    Countrycode = "166";
                    break;
                case "bg":
                    Countrycode = "60";
                    break;
                case "bf":
                    Countrycode = "203";
                    break;
                case "bi":
                    Countrycode = "204";
                    break;
                case "kh":
                    Countrycode = "167";
                    break;
                case "cm":
                    Countrycode = "206";
                    break;
                case "ca":
                    Countrycode = "100";
                    break;
                case "cv":
                    Countrycode = "205";
                    break;
                case "ky":
                    Countrycode = "149";
                    break;
                case "cf":
                    Countrycode = "207";
                    break;
                case "zz":
                    Countrycode = "";
                    break;
                case "cl":
                    Countrycode = "110";
                    break;
                case "cn":
                    Countrycode = "168";
                    break;
                case "co":
                    Countrycode = "111";
                    break;
                case "km":
                    Countrycode = "211";
                    break;
                case "ck":
                    Countrycode = "35";
                    break;
                case "cr":
                    Countrycode = "125";
                    break;
                case "hr":
                    Countrycode = "61";
                    break;
                case "cu":
                    Countrycode = "112";
                    break;
                case "cw":
                    Countrycode = "325";
                    break;
                case "cy":
                    Countrycode = "62";
                    break;
                case "cz":
                    Countrycode = "63";
                    break;
                case "dk":
                    Countrycode = "64";
                    break;
                case "dj":
                    Countrycode = "213";
                    break;
                case "do":
                    Countrycode = "143";
                    break;
                case "tl":
                    Countrycode = "";
                    break;
                case "ec":
                    Countrycode = "114";
                    break;
                case "eg":
                    Countrycode = "7";
                    break;
                case "sv":
                    Countrycode = "126";
                    break;
                case "gq":
                    Countrycode = "215";
                    break;
                case "er":
                    Countrycode = "214";
                    break;
                case "ee":
                    Countrycode = "155";
                    break;
                case "et":
                    Countrycode = "198";
                    break;
                case "fo":
                    Countrycode = "96";
                    break;
                case "fj":
                    Countrycode = "29";
                    break;
                case "fi":
                    Countrycode = "65";
                    break;
                case "fr":
                    Countrycode = "66";
                    break;
                case "gf":
                    Countrycode = "134";
                    break;
                case "pf":
                    Countrycode = "30";
                    break;
                case "ga":
                    Countrycode = "216";
                    break;
                case "gm":
                    Countrycode = "217";
                    break;
                case "ge":
                    Countrycode = "156";
                    break;
                case "de":
                    Countrycode = "67";
                    break;
                case "gh":
                    Countrycode = "218";
                    break;
                case "gi":
                    Countrycode = "68";
                    break;
                case "gr":
                    Countrycode = "69";
                    break;
                case "gl":
                    Countrycode = "105";
                    break;
                case "gd":
                    Countrycode = "141";
                    break;
                case "gp":
                    Countrycode = "135";
                    break;
                case "gu":
                    Countrycode = "46";
                    break;
                case "gt":
                    Countrycode = "127";
                    break;
                case "gn":
                    Countrycode = "219";
                    break;
                case "gw":
                    Countrycode = "220";
                    break;
                case "gy":
                    Countrycode = "145";
                    break;
                case "ht":
                    Countrycode = "130";
                    break;
                case "hn":
                    Countrycode = "115";
                    break;
                case "hk":
                    Countrycode = "169";
                    break;
                case "hu":
                    Countrycode = "70";
                    break;
                case "is":
                    Countrycode = "89";
                    break;
                case "in":
                    Countrycode = "20";
                    break;
                case "id":
                    Countrycode = "170";
                    break;
                case "ir":
                    Countrycode = "8";
                    break;
                case "iq":
                    Countrycode = "16";
                    break;
                case "ie":
                    Countrycode = "71";
                    break;
                case "il":
                    Countrycode = "17";
                    break;
                case "it":
                    Countrycode = "72";
                    break;
                case "ci":
                    Countrycode = "212";
                    break;
                case "jm":
                    Countrycode = "116";
                    break;
                case "jp":
                    Countrycode = "171";
                    break;
                case "jo":
                    Countrycode = "9";
                    break;
                case "kz":
                    Countrycode = "157";
                    break;
                case "ke":
                    Countrycode = "188";
                    break;
                case "xk":
                    Countrycode = "";
                    break;
                case "kw":
                    Countrycode = "2";
                    break;
                case "kg":
                    Countrycode = "158";
                    break;
                case "la":
                    Countrycode = "172";
                    break;
                case "lv":
                    Countrycode = "73";
                    break;
                case "lb":
                    Countrycode = "10";
                    break;
                case "ls":
                    Countrycode = "189";
                    break;
                case "lr":
                    Countrycode = "221";
                    break;
                case "ly":
                    Countrycode = "190";
                    break;
                case "li":
                    Countrycode = "92";
                    break;
                case "lt":
                    Countrycode = "74";
                    break;
                case "lu":
                    Countrycode = "75";
                    break;
                case "mo":
                    Countrycode = "185";
                    break;
                case "mg":
                    Countrycode = "199";
                    break;
                case "mw":
                    Countrycode = "222";
                    break;
                case "my":
                    Countrycode = "173";
                    break;
                case "mv":
                    Countrycode = "21";
                    break;
                case "mt":
                    Countrycode = "76";
                    break;
                case "mq":
                    Countrycode = "131";
                    break;
                case "mr":
                    Countrycode = "224";
                    break;
                case "mu":
                    Countrycode = "191";
                    break;
                case "mx":
                    Countrycode = "117";
                    break;
                case "fm":
                    Countrycode = "38";
                    break;
                case "md":
                    Countrycode = "159";
                    break;
                case "mc":
                    Countrycode = "97";
                    break;
                case "mn":
                    Countrycode = "184";
                    break;
                case "me":
                    Countrycode = "99";
                    break;
                case "ma":
                    Countrycode = "11";
                    break;
                case "mz":
                    Countrycode = "226";
                    break;
                case "mm":
                    Countrycode = "";
                    break;
                case "na":
                    Countrycode = "227";
                    break;
                case "np":
                    Countrycode = "23";
                    break;
                case "nl":
                    Countrycode = "77";
                    break;
                case "an":
                    Countrycode = "255";
                    break;
                case "nc":
                    Countrycode = "40";
                    break;
                case "nz":
                    Countrycode = "31";
                    break;
                case "ni":
                    Countrycode = "128";
                    break;
                case "ne":
                    Countrycode = "228";
                    break;
                case "ng":
                    Countrycode = "192";
                    break;
                case "nu":
                    Countrycode = "41";
                    break;
                case "kp":
                    Countrycode = "183";
                    break;
                case "mp":
                    Countrycode = "43";
                    break;
                case "no":
                    Countrycode = "78";
                    break;
                case "om":
                    Countrycode = "5";
                    break;
                case "pk":
                    Countrycode = "24";
                    break;
                case "pa":
                    Countrycode = "129";
                    break;
                case "pg":
                    Countrycode = "44";
                    break;
                case "py":
                    Countrycode = "118";
                    break;
                case "pe":
                    Countrycode = "119";
                    break;
                case "ph":
                    Countrycode = "174";
                    break;
                case "pl":
                    Countrycode = "79";
                    break;
                case "pt":
                    Countrycode = "80";
                    break;
                case "pr":
                    Countrycode = "133";
                    break;
                case "qa":
                    Countrycode = "3";
                    break;
                case "td":
                    Countrycode = "208";
                    break;
                case "ml":
                    Countrycode = "223";
                    break;
                case "pw":
                    Countrycode = "180";
                    break;
                case "sm":
                    Countrycode = "95";
                    break;
                case "  ":
                    Countrycode = "";
                    break;
                case "ro":
                    Countrycode = "81";
                    break;
                case "ru":
                    Countrycode = "160";
                    break;
                case "rw":
                    Countrycode = "299";
                    break;
                case "kn":
                    Countrycode = "144";
                    break;
                case "lc":
                    Countrycode = "";
                    break;
                case "vc":
                    Countrycode = "147";
                    break;
                case "ws":
                    Countrycode = "54";
                    break;
                case "st":
                    Countrycode = "230";
                    break;
                case "sa":
                    Countrycode = "4";
                    break;
                case "sn":
                    Countrycode = "231";
                    break;
                case "rs":
                    Countrycode = "98";
                    break;
                case "sc":
                    Countrycode = "193";
                    break;
                case "sl":
                    Countrycode = "232";
                    break;
                case "sg":
                    Countrycode = "175";
                    break;
                case "sk":
                    Countrycode = "82";
                    break;
                case "si":
                    Countrycode = "83";
                    break;
                case "sb":
                    Countrycode = "32";
                    break;
                case "za":
                    Countrycode = "194";
                    break;
                case "kr":
                    Countrycode = "176";
                    break;
                case "es":
                    Countrycode = "84";
                    break;
                case "lk":
                    Countrycode = "";
                    break;
                case "sd":
                    Countrycode = "12";
                    break;
                case "sr":
                    Countrycode = "146";
                    break;
                case "sz":
                    Countrycode = "234";
                    break;
                case "se":
                    Countrycode = "85";
                    break;
                case "ch":
                    Countrycode = "86";
                    break;
                case "sy":
                    Countrycode = "13";
                    break;
                case "tw":
                    Countrycode = "177";
                    break;
                case "tj":
                    Countrycode = "161";
                    break;
                case "tz":
                    Countrycode = "252";
                    break;
                case "th":
                    Countrycode = "178";
                    break;
                case "cd":
                    Countrycode = "";
                    break;
                case "mk":
                    Countrycode = "";
                    break;
                case "tg":
                    Countrycode = "235";
                    break;
                case "to":
                    Countrycode = "48";
                    break;
                case "tt":
                    Countrycode = "140";
                    break;
                case "tn":
                    Countrycode = "14";
                    break;
                case "tr":
                    Countrycode = "87";
                    break;
                case "tm":
                    Countrycode = "162";
                    break;
                case "tc":
                    Countrycode = "121";
                    break;
                case "ug":
                    Countrycode = "236";
                    break;
                case "ua":
                    Countrycode = "163";
                    break;
                case "ae":
                    Countrycode = "6";
                    break;
                case "uk":
                    Countrycode = "88";
                    break;
                case "uy":
                    Countrycode = "122";
                    break;
                case "vi":
                    Countrycode = "132";
                    break;
                case "us":
                    Countrycode = "102";
                    break;
                case "uz":
                    Countrycode = "164";
                    break;
                case "vu":
                    Countrycode = "50";
                    break;
                case "ve":
                    Countrycode = "123";
                    break;
                case "vn":
                    Countrycode = "179";
                    break;
                case "ye":
                    Countrycode = "15";
                    break;
                case "zm":
                    Countrycode = "196";
                    break;
                case "zw":
                    Countrycode = "197";
                    break;
                default:
                    Countrycode = "88";
                    break;
            }
            return Countrycode;
        }
        /// <summary>
        /// Fetching Rating code in numberic format
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string GetRating(int id)
        {
            switch (id)
            {
                case 559:
                    return "1";
                case 560:
                    return "2";
                case 561:
                    return "3";
                case 562:
                    return "4";
                case 563:
                    return "5";
                default:
                    return "";
            }
        }
        /// <summary>
        /// Fetching salutation code in numberic format
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public string getsalution(string code)
        {
            switch (code.ToLower().Replace(".", ""))
            {
                case "child":
                    return "14632";
                case "dr":
                    return "558";
                case "madam":
                    return "1671";
                case "messrs":
                    return "9234";
                case "miss":
                    return "15134";
                case "mr":
                    return "147";
                case "mrs":
                    return "149";
                case "ms":
                    return "148";
                case "sir":
                    return "1328";
                case "sir/madam":
                    return "3801";
                default:
                    return "0";
            }
        }
        /// <summary>
        /// Converting Meal Type 
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public string getMealType(string code)
        {
            switch (code)
            {
                case "-1":
                    return "Best Available";
                case "0":
                    return "Room Only";
                case "1":
                    return "All Rates";
                case "1331":
                    return "Breakfast";
                case "15064":
                    return "Do Not Use - Self Catering";
                case "1334":
                    return "Half Board";
                case "1335":
                    return "Full Board";
                case "1333":
                    return "All Inclusive";
                case "1336":
                    return "All Inclusive";
                default:
                    return code;
            }
        }
        /// <summary>
        /// Fetching Total Price getting compared minimum price node
        /// </summary>
        /// <param name="NodeMinPrice"></param>
        /// <param name="NodeTotal"></param>
        /// <returns></returns>
        public decimal GetPrice(XmlNode NodeMinPrice, XmlNode NodeTotal)
        {
            decimal price = 0;
            decimal Minprice = 0;
            decimal Total = 0;
            if (NodeMinPrice != null)
            {
                if (NodeMinPrice.SelectSingleNode("formatted") != null)
                    Minprice = Convert.ToDecimal(NodeMinPrice.SelectSingleNode("formatted").InnerText);
                else
                    Minprice = Convert.ToDecimal(NodeMinPrice.InnerText);
            }
            if (NodeTotal.SelectSingleNode("formatted") != null)
                Total = Convert.ToDecimal(NodeTotal.SelectSingleNode("formatted").InnerText);
            else
                Total = Convert.ToDecimal(NodeTotal.InnerText);
            if (Minprice != 0 && Minprice > Total)
                price = Math.Round(Minprice, 2);
            else
                price = Math.Round(Total, 2);
            return price;
        }

        #region Authentication
        /// <summary>
        /// Fetch Credentials
        /// </summary>
        private bool getCredentials(List<AgentSupplierMapping> AgentSupplierMapping)
        {
            return Credentials.getCredentials(AgentSupplierMapping, ref _userName, ref _password, ref _ClientId, traceid, "DOW", true);
        }
        #endregion

        #region Show Info
        /// <summary>
        /// Convert to Encoded string
        /// </summary>
        /// <param name="total"></param>
        /// <param name="currency"></param>
        /// <param name="Cancelpolicy"></param>
        /// <returns></returns>
        private string GetInfo(string total, string currency, XmlNodeList Cancelpolicy)
        {
            string str = string.Empty;
            str = total + "|" + currency;
            if (Cancelpolicy != null && Cancelpolicy.Count > 0)
            {
                if (Cancelpolicy[0]["fromDate"] != null)
                    str = str + "|" + Convert.ToDateTime(Cancelpolicy[0]["fromDate"].InnerText).ToString("yyyy-MM-dd");
                else if (Cancelpolicy[0]["toDate"] != null)
                    str = str + "|" + Convert.ToDateTime(Cancelpolicy[0]["toDate"].InnerText).ToString("yyyy-MM-dd");
            }
            else
                str = str + "|" + DateTime.Now.ToString("yyyy-MM-dd");
            return EncryptDecryptData.Encode(str);
        }
        /// <summary>
        /// Encoding String
        /// </summary>
        /// <param name="total"></param>
        /// <param name="currency"></param>
        /// <param name="cancellationRules"></param>
        /// <returns></returns>
        private string GetInfo(string total, string currency, CancellationRules cancellationRules)
        {
            string str = string.Empty;
            str = total + "|" + currency;
            if (cancellationRules != null)
            {
                if (cancellationRules.Rule[0].FromDate != null)
                    str = str + "|" + Convert.ToDateTime(cancellationRules.Rule[0].FromDate).ToString("yyyy-MM-dd");
                else if (cancellationRules.Rule[0].ToDate != null)
                    str = str + "|" + Convert.ToDateTime(cancellationRules.Rule[0].ToDate).ToString("yyyy-MM-dd");
            }
            else
                str = str + "|" + DateTime.Now.ToString("yyyy-MM-dd");
            return EncryptDecryptData.Encode(str);
        }
        /// <summary>
        /// Encrypt String
        /// </summary>
        /// <param name="total"></param>
        /// <param name="currency"></param>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        private string EncryptInfo(string total, string currency, DateTime dateTime)
        {
            string str = string.Empty;
            str = total + "|" + currency + "|" + dateTime.ToString("yyyy-MM-dd");
            return EncryptDecryptData.Encode(str);
        }
        #endregion
        #endregion
    }
}
