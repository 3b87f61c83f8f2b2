// Part of the DOTW gateway stand-in (see Program.cs): the commands and the inventory.
#region using
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
#endregion
namespace DotwGateway
{
    /// <summary>
    /// Answers each &lt;customer&gt; command by its &lt;request command='...'&gt;: searchhotels,
    /// getrooms, savebooking, bookitinerary, confirmbooking and cancelbooking. What it can't serve
    /// gets the gateway's error frame, with &lt;successful&gt;FALSE&lt;/successful&gt;.
    /// </summary>
    public class Gateway
    {
        private const string DateFormat = "yyyy-MM-dd HH:mm:ss";
        private readonly XElement inventory;
        private readonly object stateLock = new object();
        private readonly Dictionary<string, Itinerary> itineraries = new Dictionary<string, Itinerary>();
        private readonly Dictionary<string, Service> bookings = new Dictionary<string, Service>();
        private int lastCode = 1000;

        public Gateway(string inventoryPath)
        {
            inventory = XElement.Load(inventoryPath);
        }

        #region Commands
        public string Answer(string body)
        {
            try
            {
                XElement request = XElement.Parse(body).Element("request");
                XElement details = request.Element("bookingDetails");
                lock (stateLock)
                {
                    switch ((string)request.Attribute("command"))
                    {
                        case "searchhotels": return SearchHotels(details, request.Element("return")?.Element("filters"));
                        case "getrooms": return GetRooms(details);
                        case "savebooking": return SaveBooking(details);
                        case "bookitinerary": return BookItinerary(details);
                        case "confirmbooking": return Book(Services(details));
                        case "cancelbooking": return CancelBooking(details);
                        default: throw new GatewayException("Unknown command", (string)request.Attribute("command"));
                    }
                }
            }
            catch (GatewayException e)
            {
                return Error(e.Message, e.ExtraDetails);
            }
            catch (Exception e)
            {
                return Error("Request could not be read", e.Message);
            }
        }

        /// <summary>
        /// The hotels of filters/city and of the fieldValue ids, each filter applied when given,
        /// that have a fitting room type for every requested room; rates carry the bare total.
        /// </summary>
        private string SearchHotels(XElement details, XElement filters)
        {
            Stay stay = new Stay(details);
            string city = filters?.Element("city")?.Value;
            List<string> ids = filters?.Descendants("fieldValue").Select(v => v.Value).ToList() ?? new List<string>();
            List<XElement> hotels = inventory.Elements("hotel")
                .Where(h => (city == null || (string)h.Attribute("city") == city) && (ids.Count == 0 || ids.Contains((string)h.Attribute("id"))))
                .Where(h => stay.Rooms.All(room => Fitting(h, room).Any())).ToList();
            return Success("searchhotels", new XElement("hotels", new XAttribute("count", hotels.Count), hotels.Select(h =>
                new XElement("hotel", new XAttribute("hotelid", (string)h.Attribute("id")),
                    new XElement("rooms", stay.Rooms.Select((room, i) => new XElement("room", new XAttribute("runno", i),
                        Fitting(h, room).Select(rt => new XElement("roomType", new XAttribute("roomtypecode", (string)rt.Attribute("code")),
                            new XElement("rateBases", rt.Elements("rateBasis").Select(rate => new XElement("rateBasis", new XAttribute("id", (string)rate.Attribute("id")),
                                new XElement("total", Amount(Night(rate) * stay.Nights)),
                                rate.Attribute("minimumSelling") == null ? null : new XElement("totalMinimumSelling", Amount(Decimal(rate, "minimumSelling") * stay.Nights)),
                                CancellationRules(Rules(rate, stay), false)))))))))))));
        }

        private string GetRooms(XElement details)
        {
            Stay stay = new Stay(details);
            XElement hotel = Hotel(details.Element("productId")?.Value);
            List<XElement> rooms = new List<XElement>();
            foreach (var (room, i) in stay.Rooms.Select((room, i) => (room, i)))
            {
                List<XElement> roomTypes = Fitting(hotel, room).ToList();
                if (roomTypes.Count == 0)
                    throw new GatewayException("No availability", "no room type of hotel " + (string)hotel.Attribute("id") + " takes room " + i);
                rooms.Add(new XElement("room", new XAttribute("runno", i), new XAttribute("adults", room.Adults), new XAttribute("children", room.Ages.Count), new XAttribute("childrenages", string.Join(",", room.Ages)),
                    roomTypes.Select((rt, t) => new XElement("roomType", new XAttribute("runno", t), new XAttribute("roomtypecode", (string)rt.Attribute("code")),
                        new XElement("name", (string)rt.Attribute("name")),
                        new XElement("rateBases", new XAttribute("count", rt.Elements("rateBasis").Count()), rt.Elements("rateBasis").Select((rate, r) =>
                        {
                            List<CancelRule> rules = Rules(rate, stay);
                            return new XElement("rateBasis", new XAttribute("runno", r), new XAttribute("id", (string)rate.Attribute("id")), new XAttribute("description", (string)rate.Attribute("description")),
                                new XElement("rateType", new XAttribute("nonrefundable", NonRefundable(rate) ? "yes" : "no"), new XAttribute("currencyshort", "GBP"), "GBP rate"),
                                new XElement("total", new XElement("formatted", Amount(Night(rate) * stay.Nights))),
                                new XElement("allocationDetails", Token(hotel, rt, rate, stay)),
                                new XElement("withinCancellationDeadline", ChargeToday(rules) > 0 ? "yes" : "no"),
                                new XElement("tariffNotes", (string)rate.Attribute("description") + " for " + stay.Nights + " nights"),
                                CancellationRules(rules, true));
                        }))))));
            }
            return Success("getrooms", new XElement("hotel", new XAttribute("id", (string)hotel.Attribute("id")), new XAttribute("name", (string)hotel.Attribute("name")),
                new XElement("rooms", new XAttribute("count", rooms.Count), rooms)));
        }

        private string SaveBooking(XElement details)
        {
            Itinerary itinerary = new Itinerary { Code = NextCode("IT"), Services = Services(details) };
            itineraries[itinerary.Code] = itinerary;
            return Success(null, new XElement("returnedCode", itinerary.Code),
                new XElement("returnedServiceCodes", itinerary.Services.Select((s, i) => new XElement("returnedServiceCode", new XAttribute("runno", i), s.Code))));
        }

        /// <summary>
        /// confirm=no prices the itinerary's services; confirm=yes books them once every service
        /// is tested with its own price and allocation.
        /// </summary>
        private string BookItinerary(XElement details)
        {
            Itinerary itinerary;
            if (!itineraries.TryGetValue(details.Element("bookingCode")?.Value ?? string.Empty, out itinerary))
                throw new GatewayException("Unknown itinerary", details.Element("bookingCode")?.Value);
            if (details.Element("confirm")?.Value != "yes")
                return Success(null, itinerary.Services.Select(s => new XElement("product", new XAttribute("code", s.Code),
                    new XElement("servicePrice", new XElement("formatted", Amount(s.Total))),
                    new XElement("allocationDetails", s.Token),
                    CancellationRules(s.Rules, true))));
            if (itinerary.Booked)
                throw new GatewayException("Itinerary already booked", itinerary.Code);
            List<XElement> tests = details.Element("testPricesAndAllocation")?.Elements("service").ToList() ?? new List<XElement>();
            foreach (Service service in itinerary.Services)
            {
                XElement test = tests.FirstOrDefault(t => (string)t.Attribute("referencenumber") == service.Code);
                if (test == null || Decimal(test.Element("testPrice")?.Value) != service.Total || test.Element("allocationDetails")?.Value != service.Token)
                    throw new GatewayException("Price or allocation changed", "service " + service.Code + " is " + Amount(service.Total) + " GBP");
            }
            itinerary.Booked = true;
            return Book(itinerary.Services);
        }

        private string Book(List<Service> services)
        {
            foreach (Service service in services)
            {
                service.BookingCode = NextCode("BK");
                bookings[service.BookingCode] = service;
            }
            return Success(null, new XElement("bookings", services.Select(s => new XElement("booking", new XElement("bookingCode", s.BookingCode)))),
                new XElement("confirmationText", string.Join(" ", services.Select(s => "Booking " + s.BookingCode + " confirmed: " + (string)s.Hotel.Attribute("name") + ", "
                    + (string)s.RoomType.Attribute("name") + ", " + (string)s.Rate.Attribute("description") + ", " + s.Stay.From.ToString("yyyy-MM-dd") + " to " + s.Stay.To.ToString("yyyy-MM-dd") + ", " + Amount(s.Total) + " GBP."))));
        }

        /// <summary>
        /// confirm=no quotes what cancelling costs today; confirm=yes cancels when penaltyApplied
        /// is that amount, answering the cancellation's reference as the service code.
        /// </summary>
        private string CancelBooking(XElement details)
        {
            Service booking;
            string code = details.Element("bookingCode")?.Value ?? string.Empty;
            if (!bookings.TryGetValue(code, out booking))
                throw new GatewayException("Unknown booking", code);
            if (booking.Cancelled)
                throw new GatewayException("Booking already cancelled", code);
            decimal charge = ChargeToday(booking.Rules);
            if (details.Element("confirm")?.Value == "yes")
            {
                string applied = details.Element("testPricesAndAllocation")?.Element("service")?.Element("penaltyApplied")?.Value;
                if (applied == null || Decimal(applied) != charge)
                    throw new GatewayException("Penalty changed", "cancelling " + code + " costs " + Amount(charge) + " GBP");
                booking.Cancelled = true;
                code = NextCode("CX");
            }
            return Success(null, new XElement("services", new XElement("service", new XAttribute("code", code),
                new XElement("cancellationPenalty", new XElement("charge", Amount(charge), new XElement("formatted", Amount(charge)))))));
        }
        #endregion

        #region Inventory
        private XElement Hotel(string id)
        {
            return inventory.Elements("hotel").FirstOrDefault(h => (string)h.Attribute("id") == id) ?? throw new GatewayException("Unknown hotel", id);
        }

        private static IEnumerable<XElement> Fitting(XElement hotel, Party room)
        {
            return hotel.Elements("roomType").Where(rt => room.Adults <= (int)rt.Attribute("adults") && room.Ages.Count <= (int)rt.Attribute("children"));
        }

        /// <summary>
        /// The rooms of savebooking and confirmbooking, each checked against the inventory and
        /// the allocation token that getrooms gave.
        /// </summary>
        private List<Service> Services(XElement details)
        {
            Stay stay = new Stay(details);
            XElement hotel = Hotel(details.Element("productId")?.Value);
            List<Service> services = new List<Service>();
            foreach (XElement room in details.Element("rooms").Elements("room"))
            {
                string code = room.Element("roomTypeCode")?.Value;
                XElement roomType = hotel.Elements("roomType").FirstOrDefault(rt => (string)rt.Attribute("code") == code) ?? throw new GatewayException("Unknown room type", code);
                XElement rate = roomType.Elements("rateBasis").FirstOrDefault(r => (string)r.Attribute("id") == room.Element("selectedRateBasis")?.Value) ?? throw new GatewayException("Unknown rate basis", room.Element("selectedRateBasis")?.Value);
                string token = Token(hotel, roomType, rate, stay);
                if (room.Element("allocationDetails")?.Value != token)
                    throw new GatewayException("Allocation does not match", room.Element("allocationDetails")?.Value);
                if (!Fitting(hotel, new Party(room)).Contains(roomType))
                    throw new GatewayException("Room type does not take the party", code);
                services.Add(new Service { Code = NextCode("SV"), Hotel = hotel, RoomType = roomType, Rate = rate, Stay = stay, Token = token, Total = Night(rate) * stay.Nights, Rules = Rules(rate, stay) });
            }
            return services;
        }

        /// <summary>
        /// A refundable rate is free until its free days before check-in, then costs one night
        /// until check-in, and the whole stay on no-show; a non-refundable rate costs the whole
        /// stay at once. A rate with freeRule="unlisted" leaves its free period out of the rules.
        /// </summary>
        private static List<CancelRule> Rules(XElement rate, Stay stay)
        {
            decimal night = Night(rate), total = night * stay.Nights;
            if (NonRefundable(rate))
                return new List<CancelRule> { new CancelRule { Charge = total } };
            DateTime freeUntil = stay.From.AddDays(-(int)rate.Attribute("freeDays"));
            List<CancelRule> rules = new List<CancelRule>
            {
                new CancelRule { To = freeUntil, Charge = 0 },
                new CancelRule { From = freeUntil, To = stay.From, Charge = night },
                new CancelRule { NoShow = true, Charge = total }
            };
            if ((string)rate.Attribute("freeRule") == "unlisted")
                rules.RemoveAt(0);
            return rules;
        }

        private static decimal ChargeToday(List<CancelRule> rules)
        {
            DateTime now = DateTime.Now;
            // Before the first listed rule starts, cancelling is free.
            CancelRule rule = rules.FirstOrDefault(r => !r.NoShow && now < (r.To ?? DateTime.MaxValue));
            return rule == null ? rules.Last().Charge : (rule.From ?? DateTime.MinValue) <= now ? rule.Charge : 0;
        }

        private static XElement CancellationRules(List<CancelRule> rules, bool formatted)
        {
            return new XElement("cancellationRules", new XAttribute("count", rules.Count), rules.Select((r, i) => new XElement("rule", new XAttribute("runno", i),
                r.From == null ? null : new XElement("fromDate", r.From.Value.ToString(DateFormat)),
                r.To == null ? null : new XElement("toDate", r.To.Value.ToString(DateFormat)),
                r.NoShow ? new XElement("noShowPolicy", "true") : null,
                new XElement("charge", formatted ? (object)new XElement("formatted", Amount(r.Charge)) : Amount(r.Charge)))));
        }

        private static string Token(XElement hotel, XElement roomType, XElement rate, Stay stay)
        {
            return string.Join("-", (string)hotel.Attribute("id"), (string)roomType.Attribute("code"), (string)rate.Attribute("id"), stay.From.ToString("yyyyMMdd"), stay.To.ToString("yyyyMMdd"));
        }

        private static decimal Night(XElement rate)
        {
            return Decimal(rate, "price");
        }

        private static bool NonRefundable(XElement rate)
        {
            return (string)rate.Attribute("nonRefundable") == "yes";
        }
        #endregion

        #region Frames
        private string NextCode(string prefix)
        {
            return prefix + (++lastCode);
        }

        private static string Success(string command, params object[] content)
        {
            return new XElement("result", command == null ? null : new XAttribute("command", command), content, new XElement("successful", "TRUE")).ToString(SaveOptions.DisableFormatting);
        }

        private static string Error(string details, string extraDetails)
        {
            return new XElement("result", new XElement("request",
                new XElement("error", new XElement("details", details), new XElement("extraDetails", extraDetails)),
                new XElement("successful", "FALSE"))).ToString(SaveOptions.DisableFormatting);
        }

        private static string Amount(decimal amount)
        {
            return amount.ToString("0.00", CultureInfo.InvariantCulture);
        }

        private static decimal Decimal(XElement element, string attribute)
        {
            return Decimal((string)element.Attribute(attribute));
        }

        private static decimal Decimal(string text)
        {
            return decimal.Parse(text, CultureInfo.InvariantCulture);
        }
        #endregion

        #region State
        private class GatewayException : Exception
        {
            public string ExtraDetails { get; }

            public GatewayException(string details, string extraDetails) : base(details)
            {
                ExtraDetails = extraDetails;
            }
        }

        /// <summary>
        /// One requested room: adultsCode and the children's ages.
        /// </summary>
        private class Party
        {
            public int Adults { get; }
            public List<string> Ages { get; }

            public Party(XElement room)
            {
                Adults = (int)room.Element("adultsCode");
                Ages = room.Element("children")?.Elements("child").Select(c => c.Value).ToList() ?? new List<string>();
            }
        }

        private class Stay
        {
            public DateTime From { get; }
            public DateTime To { get; }
            public int Nights { get; }
            public List<Party> Rooms { get; }

            public Stay(XElement details)
            {
                From = DateTime.ParseExact(details.Element("fromDate").Value, "yyyy-MM-dd", CultureInfo.InvariantCulture);
                To = DateTime.ParseExact(details.Element("toDate").Value, "yyyy-MM-dd", CultureInfo.InvariantCulture);
                Nights = (To - From).Days;
                Rooms = details.Element("rooms")?.Elements("room").Select(r => new Party(r)).ToList();
            }
        }

        private class CancelRule
        {
            public DateTime? From { get; set; }
            public DateTime? To { get; set; }
            public bool NoShow { get; set; }
            public decimal Charge { get; set; }
        }

        private class Service
        {
            public string Code { get; set; }
            public string BookingCode { get; set; }
            public XElement Hotel { get; set; }
            public XElement RoomType { get; set; }
            public XElement Rate { get; set; }
            public Stay Stay { get; set; }
            public string Token { get; set; }
            public decimal Total { get; set; }
            public List<CancelRule> Rules { get; set; }
            public bool Cancelled { get; set; }
        }

        private class Itinerary
        {
            public string Code { get; set; }
            public List<Service> Services { get; set; }
            public bool Booked { get; set; }
        }
        #endregion
    }
}
