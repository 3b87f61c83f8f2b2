#region using
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Xml;
using Core;
using DotwGateway;
using HotelBookingEngine;
using HotelSources;
using Xunit;
#endregion
// DOTW keeps its gateway address, room limit and credentials in static fields.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
namespace BackEnd.Tests
{
    /// <summary>
    /// Starts the gateway stand-in on a free loopback port, points DOTW at it and sets the
    /// appSettings that Book and the cancel flow read.
    /// </summary>
    public class GatewayFixture : IDisposable
    {
        private readonly GatewayServer server;

        public GatewayFixture()
        {
            // Binding a TcpListener to port 0 makes the system pick a free port, which is then
            // read from LocalEndpoint. The probe is stopped before HttpListener is given that
            // port, so only the gateway holds it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string prefix = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            server = new GatewayServer(prefix);
            server.Start();
            DOTW.HotelActionURL = prefix + "gatewayV4.dotw";
            ConfigurationManager.AppSettings["IsBookingLive"] = "1";
            ConfigurationManager.AppSettings["IsSaveBookingLogs"] = "1";
        }

        public void Dispose()
        {
            // Closing the listener ends the Listen loop, because GetContextAsync fails once
            // IsListening is false.
            server.Dispose();
        }
    }

    public class DotwTests : IClassFixture<GatewayFixture>
    {
        private static readonly DateTime CheckIn = DateTime.Today.AddDays(30);
        /// <summary>
        /// Deadline is sent as Agent.PrePaymentDeadline. The expected free-cancellation dates are
        /// that many days earlier than the rate's own, e.g. check-in minus 7 minus 2, which is 21
        /// days from today.
        /// </summary>
        private const int Nights = 3, Deadline = 2;
        private readonly IHotel hotel = new DOTW();

        #region Jobs
        [Fact]
        public void SearchOneCityPricesTheMappedHotelsOnTheirCheapestRate()
        {
            List<HotelStay> stays = Search(SearchRQ(NewTrace()));

            // 30008 is mapped nowhere; 30002 sells at its minimum selling price, 100 a night
            // rather than its 90.
            Assert.Equal(new Dictionary<string, decimal> { { "1001|30001", 80m * Nights }, { "1002|30002", 100m * Nights }, { "1003|30003", 70m * Nights } }, Totals(stays));
            BasicPropertyInfoType kensington = stays.Single(s => s.BasicPropertyInfo.HotelCode == "1001|30001").BasicPropertyInfo;
            Assert.Equal("Kensington Park Hotel", kensington.HotelName);
            Assert.Equal("RO,BB,HB", kensington.Meals);
            // With CheckIn 30 days out this is today plus 21, written dd/MM/yyyy.
            Assert.Equal("Free CXL until " + CheckIn.AddDays(-7 - Deadline).ToString("dd/MM/yyyy"), kensington.CnxPolicy);
        }

        [Fact]
        public void SearchSeveralCitiesReturnsTheHotelsOfEach()
        {
            List<HotelStay> stays = Search(SearchRQ(NewTrace(), "364,365"));

            // Sorted so that the order in which the adapter returns the hotels does not matter.
            Assert.Equal(new[] { "1001|30001", "1002|30002", "1003|30003" }, stays.Select(s => s.BasicPropertyInfo.HotelCode).OrderBy(c => c));
        }

        [Fact]
        public void SearchOneHotelReturnsThatHotelAlone()
        {
            // HotelRQ sets HotelId 1001 and DOTWHC 30001, the two halves of the expected code
            // 1001|30001.
            HotelStay stay = Assert.Single(Search(HotelRQ(NewTrace())));

            Assert.Equal("1001|30001", stay.BasicPropertyInfo.HotelCode);
        }

        [Fact]
        public void MealFilteredSearchRereadsTheCachedAnswer()
        {
            string trace = NewTrace();
            // The first search with this trace fills what the filtered search then reads again.
            Search(SearchRQ(trace, "364,365"));

            List<HotelStay> stays = Search(SearchRQ(trace, "364,365", mealType: "BB"));

            // With the BB filter the codes gain a |BB suffix and the totals are the breakfast
            // rates: 95 × 3 = 285 and 85 × 3 = 255. Hotel 30002 drops out.
            Assert.Equal(new Dictionary<string, decimal> { { "1001|30001|BB", 95m * Nights }, { "1003|30003|BB", 85m * Nights } }, Totals(stays));
            Assert.All(stays, s => Assert.Equal("BB", s.BasicPropertyInfo.Meals));
        }

        [Fact]
        public void PriceGivesRoomTypesWithTheirCancellationPolicies()
        {
            string trace = NewTrace();
            HotelRoomRS rooms = Price(SearchRQ(trace));

            Assert.Equal("Kensington Park Hotel", rooms.HotelName);
            Assert.Equal(5, rooms.RoomTypes.Length);
            RoomsType free = rooms.RoomTypes.Single(r => r.RoomType == "Double Room" && r.BoardBasis == "Room Only");
            string[] code = free.RoomTypeCode.Split('|');
            // The hotel's DOTW code sits third from the end of the pipe-separated RoomTypeCode.
            Assert.Equal("30001", code[code.Length - 3]);
            Assert.Equal(80m * Nights, free.TotalPrice);
            DateTime freeUntil = CheckIn.AddDays(-7 - Deadline);
            Assert.Equal("Free CXL until " + freeUntil.ToString("dd/MM/yyyy"), free.CnxPolicy);
            CancelPenaltyType penalty = Assert.Single(free.CancelPolicies.CancelPenalties);
            Assert.Equal((freeUntil, 80m * Nights), (penalty.Start, penalty.AmountPercent.Amount));

            RoomsType nonRefundable = rooms.RoomTypes.Single(r => r.RoomType == "Deluxe Double");
            Assert.True(nonRefundable.NonRefundable);
            Assert.Equal("Non Refundable", nonRefundable.CnxPolicy);
            penalty = Assert.Single(nonRefundable.CancelPolicies.CancelPenalties);
            Assert.Equal((DateTime.Today, 120m * Nights), (penalty.Start, penalty.AmountPercent.Amount));
            // The agent's mapped credentials are the ones sent.
            Assert.Contains("<username>user</username>", Audit.FetchHotelXml("DOTW/Rooms/RQ_" + trace, ""));

            // 30003's half board lists no free rule and its 110 rate no board text; both are priced.
            RoomsType[] heathrow = Price(SearchRQ(NewTrace()), "1003|30003").RoomTypes;
            Assert.Equal(4, heathrow.Length);
            Assert.Equal("Free CXL until " + CheckIn.AddDays(-3 - Deadline).ToString("dd/MM/yyyy"), heathrow.Single(r => r.BoardBasis == "Half Board").CnxPolicy);
            Assert.Equal("", heathrow.Single(r => r.TotalPrice == 110m * Nights).BoardBasis);
        }

        [Fact]
        public void CheckRatesSavesTheBookingAndPricesItsItinerary()
        {
            string trace = NewTrace();

            // PricedCode prices with the same trace first, so CheckRates finds the room type code
            // it gave out.
            CheckRatesRS rates = Read<CheckRatesRS>(hotel.CheckRates(BookRQ(trace, PricedCode(trace))));

            Assert.Equal("Success", rates.Status);
            // 80 a night for 3 nights, with two decimals.
            Assert.Equal("240.00", rates.TotalAmount);

            // In another currency the penalties are converted like the total.
            trace = NewTrace();
            CheckRatesRQ euros = BookRQ(trace, PricedCode(trace));
            euros.GeneralInfo.RequestedCurrency = "EUR";
            euros.CurrencyConversion = SearchRQ(trace).CurrencyConversion;
            rates = Read<CheckRatesRS>(hotel.CheckRates(euros));
            // The search conversion factor is 1.25 from GBP, so 240 × 1.25 = 300.
            Assert.Equal("300.00", rates.TotalAmount);
            Assert.All(rates.CancelPolicies.CancelPenalties, p => Assert.Equal(300m, p.AmountPercent.Amount));
        }

        [Fact]
        public void BookConfirmsAfterCheckRatesOrDirectly()
        {
            string checkedTrace = NewTrace(), directTrace = NewTrace();
            string code = PricedCode(checkedTrace);
            hotel.CheckRates(BookRQ(checkedTrace, code));

            HotelBookRS afterCheckRates = Book(BookRQ(checkedTrace, code));
            HotelBookRS direct = Book(BookRQ(directTrace, PricedCode(directTrace)));

            Assert.Contains("bookitinerary", Audit.FetchHotelXml("DOTW/Booking/RQ_" + checkedTrace, ""));
            Assert.Contains("confirmbooking", Audit.FetchHotelXml("DOTW/Booking/RQ_" + directTrace, ""));
            Assert.All(new[] { afterCheckRates, direct }, booking =>
            {
                Assert.Equal("Success", booking.Status);
                Assert.Contains("Booking " + booking.SupplierRef + " confirmed", booking.ImportantInfo);
            });
        }

        [Fact]
        public void CancelQueriesThePenaltyThenConfirms()
        {
            string trace = NewTrace();
            HotelBookRS booking = Book(BookRQ(trace, PricedCode(trace)));

            HotelCancelRQRS cancelled = Read<HotelCancelRQRS>(hotel.CancelBookingRQRS(CancelRQ(trace, booking.SupplierRef)));

            Assert.Equal("Confirmed", cancelled.CancelStatus);
            Assert.StartsWith("CX", cancelled.CancelId);
        }

        [Fact]
        public void CodeLookupsMapToTheGatewayCodes()
        {
            DOTW dotw = new DOTW();
            XmlDocument nodes = new XmlDocument();
            nodes.LoadXml("<rate><min>100.00</min><total><formatted>90.00</formatted></total></rate>");

            // Each tuple pairs a known value with an unknown one. The test expects currency codes
            // to be read in any case, and unknown currencies to give 0.
            Assert.Equal((416, 0), (dotw.CurrencyCode("gbp"), dotw.CurrencyCode("XYZ")));
            // A null or unknown country falls back to the same code, 88.
            Assert.Equal(("6", "88", "88"), (dotw.GetCountry("AE"), dotw.GetCountry(null), dotw.GetCountry("xx")));
            Assert.Equal(("3", ""), (dotw.GetRating(561), dotw.GetRating(1)));
            Assert.Equal(("149", "0"), (dotw.getsalution("Mrs."), dotw.getsalution("Prof")));
            // An unknown meal code comes back unchanged.
            Assert.Equal(("Breakfast", "42"), (dotw.getMealType("1331"), dotw.getMealType("42")));
            // A minimum selling node wins over the formatted total. Without one, the total is
            // used.
            Assert.Equal((100m, 90m), (dotw.GetPrice(nodes.SelectSingleNode("rate/min"), nodes.SelectSingleNode("rate/total")), dotw.GetPrice(null, nodes.SelectSingleNode("rate/total"))));
        }
        #endregion

        #region Rules and error paths
        [Fact]
        public void NoMappingForTheSupplierPostsNothing()
        {
            HotelSearchRQ request = SearchRQ(NewTrace());
            // With no DOW mapping for the agent, every call is expected to give an empty result
            // rather than an error.
            request.AgentSupplierMapping = Mapping("XYZ");
            HotelCancelRQRS cancel = CancelRQ(request.TraceId, "BK1001");
            cancel.AgentSupplierMapping = request.AgentSupplierMapping;

            Assert.Empty(Search(request));
            Assert.Equal("", hotel.Price(request, "1001|30001"));
            Assert.Equal("", hotel.CancelBookingRQRS(cancel));
        }

        [Fact]
        public void OtherCurrenciesTakeTheGbpFactor()
        {
            string trace = NewTrace();

            // Search and Price both convert with the 1.25 factor: 80 × 3 × 1.25 = 300.
            Assert.Equal(80m * Nights * 1.25m, Assert.Single(Search(HotelRQ(trace, "EUR"))).TotalAmount);
            Assert.Equal(80m * Nights * 1.25m, Price(HotelRQ(trace, "EUR")).RoomTypes.Min(r => r.TotalPrice));
        }

        [Fact]
        public void PriceOfATempListHotelCarriesItsTimes()
        {
            // The 0 in front marks a hotel that has no mapped id, yet it is still priced and its
            // check-in and check-out times are read.
            HotelRoomRS rooms = Price(SearchRQ(NewTrace()), "0|30009");

            Assert.Equal(("Camden Lock Inn", "14:00", "11:00"), (rooms.HotelName, rooms.CheckInTime, rooms.CheckOutTime));
        }

        [Fact]
        public void TwoRoomsCombineOnlyEqualRatesAndBookAndCancelTogether()
        {
            // A static field shared by all tests. The finally block sets it back to 1 so that
            // other tests price single rooms.
            DOTW.NumberOfRoomsAllow = 2;
            try
            {
                string trace = NewTrace();
                HotelRoomRS rooms = Price(SearchRQ(trace, rooms: 2));

                // Each room has the same five rates; only equal names and boards combine.
                Assert.Equal(5, rooms.RoomTypes.Length);
                Assert.All(rooms.RoomTypes, r => Assert.Equal((true, true), (r.RoomType.StartsWith("2 x "), r.BoardBasis.StartsWith("2 x "))));
                RoomsType cheapest = rooms.RoomTypes.Single(r => r.RoomType == "2 x Double Room" && r.BoardBasis == "2 x Room Only");
                // Two rooms at 80 a night for 3 nights: 2 × 240 = 480.
                Assert.Equal(2 * 80m * Nights, cheapest.TotalPrice);

                HotelBookRS booking = Book(BookRQ(trace, cheapest.RoomTypeCode, 2));
                Assert.Equal(2, booking.SupplierRef.Split('|').Length);
                Assert.Equal("Confirmed", Read<HotelCancelRQRS>(hotel.CancelBookingRQRS(CancelRQ(trace, booking.SupplierRef))).CancelStatus);
                // Both references were cancelled, so the stand-in holds neither as open.
                Assert.Equal("", hotel.CancelBookingRQRS(CancelRQ(trace, booking.SupplierRef.Split('|')[0])));
            }
            finally
            {
                DOTW.NumberOfRoomsAllow = 1;
            }
        }

        [Fact]
        public void BookPostsNothingWhenBookingIsNotLive()
        {
            string trace = NewTrace();
            // The price is fetched while booking is still live. Only the Book call runs with
            // IsBookingLive set to 0.
            string code = PricedCode(trace);
            ConfigurationManager.AppSettings["IsBookingLive"] = "0";
            try
            {
                Assert.Equal("", hotel.Book(BookRQ(trace, code)));
            }
            finally
            {
                // Set back in finally, because the setting is static and other tests book.
                ConfigurationManager.AppSettings["IsBookingLive"] = "1";
            }
        }

        [Fact]
        public void CancelOfAnUnknownReferenceAnswersEmpty()
        {
            Assert.Equal("", hotel.CancelBookingRQRS(CancelRQ(NewTrace(), "BK1")));
        }

        [Fact]
        public void CancelRequestSendsTheBookingCodeOfAnHtlReference()
        {
            // Only builds the request text; nothing is posted.
            string request = new DOTW().CancelRQ(new HotelCancelRQRS { SupplierRef = "HTL-1-BK77", CancelId = "1", CancellationCharge = "12.00" });

            // The booking code is expected to be the last dash-separated part of an HTL reference.
            Assert.Contains("<bookingCode>BK77</bookingCode><confirm>yes</confirm>", request);
            Assert.Contains("<service referencenumber='BK77'><penaltyApplied>12.00</penaltyApplied>", request);
        }
        #endregion

        #region Requests
        private static List<AgentSupplierMapping> Mapping(string supplierCode = "DOW")
        {
            // DOW is the supplier code the adapter looks for. The test at 589 checks that this
            // UserName is the one sent.
            return new List<AgentSupplierMapping> { new AgentSupplierMapping { SupplierCode = supplierCode, UserName = "user", Password = "secret", ClientId = "1" } };
        }

        /// <summary>
        /// Builds one search request: each room holds two guests, the stay is CheckIn plus Nights,
        /// and GBP converts by a factor of 1.25. The defaults give one London search that every
        /// test can narrow.
        /// </summary>
        private static HotelSearchRQ SearchRQ(string traceId, string dotwCode = "364", int rooms = 1, string mealType = null, string currency = "GBP")
        {
            return new HotelSearchRQ
            {
                TraceId = traceId,
                Request = new Request
                {
                    MealType = mealType,
                    HotelCity = new HotelCityType { DOTWCode = dotwCode, GTCityId = "LON", CountryCode = "GB", CityName = "London" },
                    Rooms = Enumerable.Range(0, rooms).Select(i => new RoomStayCandidatesType { GuestCounts = new[] { new GuestCountType { PaxCode = "10", Count = "2" } } }).ToArray(),
                    StayDateRange = new StayDateRangeType { Start = CheckIn, End = CheckIn.AddDays(Nights) }
                },
                GeneralInfo = new GeneralInfoType { ClientNationality = "GB", ClientCountry = "GB", RequestedCurrency = currency },
                Agent = new AgentType { PrePaymentDeadline = Deadline, UserName = "agent" },
                CurrencyConversion = new List<CurrencyConversionType> { new CurrencyConversionType { FromCurrency = "GBP", CurrentConversionFactor = 1.25m } },
                AgentSupplierMapping = Mapping()
            };
        }

        private static HotelSearchRQ HotelRQ(string traceId, string currency = "GBP")
        {
            HotelSearchRQ request = SearchRQ(traceId, currency: currency);
            request.Request.HotelRef = new HotelRefType { HotelId = "1001" };
            request.Request.HotelCity.DOTWHC = "30001";
            return request;
        }

        /// <summary>
        /// The number of rooms must match the number priced, as in the two-room test.
        /// </summary>
        private static HotelBookRQ BookRQ(string traceId, string roomTypeCode, int rooms = 1)
        {
            return new HotelBookRQ
            {
                TraceId = traceId,
                FileBookingId = "FB-" + traceId,
                AgentSupplierMapping = Mapping(),
                StayDateRange = new StayDateRangeType { Start = CheckIn, End = CheckIn.AddDays(Nights) },
                Accommodation = new AccommodationType { RoomTypeCode = roomTypeCode },
                Rooms = Enumerable.Range(0, rooms).Select(i => new BookRoomType
                {
                    TotalAdult = 2,
                    Adults = new[] { new GuestType { Title = "Mr", FirstName = "John", LastName = "Smith" }, new GuestType { Title = "Mrs", FirstName = "Jane", LastName = "Smith" } }
                }).ToArray(),
                GeneralInfo = new GeneralInfoType { ClientNationality = "GB", ClientCountry = "GB", RequestedCurrency = "GBP" },
                Agent = new AgentType { PrePaymentDeadline = Deadline, UserName = "agent" },
                EmailId = "john.smith@example.com"
            };
        }

        private static HotelCancelRQRS CancelRQ(string traceId, string supplierRef)
        {
            return new HotelCancelRQRS { TraceId = traceId, AgentSupplierMapping = Mapping(), SupplierRef = supplierRef, CancelId = "0", FileBookingId = "FB-" + traceId };
        }

        private static string NewTrace()
        {
            // A GUID without dashes, so that each test's cached answers and audit entries, which
            // are keyed by trace, are its own.
            return "T" + Guid.NewGuid().ToString("N");
        }

        private static T Read<T>(string xml)
        {
            return new SerializeDeserialize<T>().DeserializeData(xml);
        }

        private List<HotelStay> Search(HotelSearchRQ request)
        {
            // Search fills the list given to it by ref, so the list and filter must exist before
            // the call.
            HotelSearchRS response = new HotelSearchRS { HotelStays = new List<HotelStay>(), Filter = new FilterType() };
            hotel.Search(request, ref response);
            return response.HotelStays;
        }

        private static Dictionary<string, decimal> Totals(List<HotelStay> stays)
        {
            // ToDictionary throws on a repeated hotel code, so a duplicated hotel fails the test.
            return stays.ToDictionary(s => s.BasicPropertyInfo.HotelCode, s => s.TotalAmount);
        }

        private HotelRoomRS Price(HotelSearchRQ request, string hotelId = "1001|30001")
        {
            return Read<HotelRoomRS>(hotel.Price(request, hotelId));
        }

        /// <summary>
        /// The RoomTypeCode of the cheapest Double Room Room Only rate of hotel 30001.
        /// </summary>
        private string PricedCode(string traceId)
        {
            // Single throws when there is no such rate or more than one, which fails the calling
            // test early.
            return Price(SearchRQ(traceId)).RoomTypes.Single(r => r.RoomType == "Double Room" && r.BoardBasis == "Room Only").RoomTypeCode;
        }

        private HotelBookRS Book(HotelBookRQ request)
        {
            return Read<HotelBookRS>(hotel.Book(request));
        }
        #endregion
    }
}
