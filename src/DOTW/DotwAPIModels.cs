/*
 * Describes the XML of hotel availability and booking replies as classes that
 * System.Xml.Serialization's XmlSerializer fills from attributes and elements. The tree runs Hotel
 * to Rooms, Room, RoomType, RateBases and RateBasis. From each RateBasis it branches into
 * cancellation rules, per-night dates with prices and included meals, and occupancy limits. A
 * separate Result, Bookings and Booking chain holds booking codes. Every mapped value stays a
 * string, so numbers, flags and dates come through as raw text that the caller must parse.
 * CommonCancelPolicy carries no XML mapping and holds typed values instead.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace HotelSources
{
    /// <summary>
    /// Occupancy limits of a room type; every limit is kept as text, so an absent element leaves
    /// its property null rather than zero.
    /// </summary>
    [XmlRoot(ElementName = "roomInfo")]
    public class RoomInfo
    {
        [XmlElement(ElementName = "maxOccupancy")]
        public string MaxOccupancy { get; set; }
        [XmlElement(ElementName = "maxAdultWithChildren")]
        public string MaxAdultWithChildren { get; set; }
        [XmlElement(ElementName = "minChildAge")]
        public string MinChildAge { get; set; }
        [XmlElement(ElementName = "maxChildAge")]
        public string MaxChildAge { get; set; }
        [XmlElement(ElementName = "maxAdult")]
        public string MaxAdult { get; set; }
        [XmlElement(ElementName = "maxExtraBed")]
        public string MaxExtraBed { get; set; }
        [XmlElement(ElementName = "maxChildren")]
        public string MaxChildren { get; set; }
    }

    /// <summary>
    /// Only the count attribute of the specials element is mapped; any child content of that
    /// element is not read.
    /// </summary>
    [XmlRoot(ElementName = "specials")]
    public class Specials
    {
        [XmlAttribute(AttributeName = "count")]
        public string Count { get; set; }
    }

    /// <summary>
    /// Combines attributes with XmlText, so the element's inner text lands in Text while
    /// nonrefundable and the currency fields come from attributes of the same element.
    /// </summary>
    [XmlRoot(ElementName = "rateType")]
    public class RateType
    {
        [XmlAttribute(AttributeName = "nonrefundable")]
        public string Nonrefundable { get; set; }
        [XmlAttribute(AttributeName = "currencyid")]
        public string Currencyid { get; set; }
        [XmlAttribute(AttributeName = "currencyshort")]
        public string Currencyshort { get; set; }
        [XmlAttribute(AttributeName = "description")]
        public string Description { get; set; }
        [XmlText]
        public string Text { get; set; }
    }

    /// <summary>
    /// AmendCharge, CancelCharge, Charge, Total and Price each map only a formatted child element,
    /// so any other child of these elements is not captured here.
    /// </summary>
    [XmlRoot(ElementName = "amendCharge")]
    public class AmendCharge
    {
        [XmlElement(ElementName = "formatted")]
        public string Formatted { get; set; }
    }

    [XmlRoot(ElementName = "cancelCharge")]
    public class CancelCharge
    {
        [XmlElement(ElementName = "formatted")]
        public string Formatted { get; set; }
    }

    [XmlRoot(ElementName = "charge")]
    public class Charge
    {
        [XmlElement(ElementName = "formatted")]
        public string Formatted { get; set; }
    }

    /// <summary>
    /// One cancellation or amendment window of a rate; dates and charges stay text, and each charge
    /// object is null when its element is missing.
    /// </summary>
    [XmlRoot(ElementName = "rule")]
    public class Rule
    {
        [XmlElement(ElementName = "toDate")]
        public string ToDate { get; set; }
        [XmlElement(ElementName = "toDateDetails")]
        public string ToDateDetails { get; set; }
        [XmlElement(ElementName = "amendCharge")]
        public AmendCharge AmendCharge { get; set; }
        [XmlElement(ElementName = "cancelCharge")]
        public CancelCharge CancelCharge { get; set; }
        [XmlElement(ElementName = "charge")]
        public Charge Charge { get; set; }
        [XmlAttribute(AttributeName = "runno")]
        public string Runno { get; set; }
        [XmlElement(ElementName = "fromDate")]
        public string FromDate { get; set; }
        [XmlElement(ElementName = "fromDateDetails")]
        public string FromDateDetails { get; set; }
        [XmlElement(ElementName = "noShowPolicy")]
        public string NoShowPolicy { get; set; }
    }

    [XmlRoot(ElementName = "cancellationRules")]
    public class CancellationRules
    {
        /// <summary>
        /// XmlElement on a List maps repeated rule elements that sit directly inside
        /// cancellationRules, with no extra wrapper element.
        /// </summary>
        [XmlElement(ElementName = "rule")]
        public List<Rule> Rule { get; set; }
        /// <summary>
        /// Count is read from the attribute as written and is not checked against the number of
        /// rule elements collected.
        /// </summary>
        [XmlAttribute(AttributeName = "count")]
        public string Count { get; set; }
    }

    [XmlRoot(ElementName = "total")]
    public class Total
    {
        [XmlElement(ElementName = "formatted")]
        public string Formatted { get; set; }
    }

    [XmlRoot(ElementName = "price")]
    public class Price
    {
        [XmlElement(ElementName = "formatted")]
        public string Formatted { get; set; }
    }



    /// <summary>
    /// Meals included for one night; the repeated includedMeal elements sit directly under
    /// including.
    /// </summary>
    [XmlRoot(ElementName = "including")]
    public class Including
    {
        [XmlAttribute(AttributeName = "count")]
        public string Count { get; set; }
        [XmlElement(ElementName = "includedMeal")]
        public List<IncludedMeal> IncludedMeal { get; set; }
    }

    /// <summary>
    /// One night of a rate basis, with its price, free-stay and on-request markers, and any
    /// included meals.
    /// </summary>
    [XmlRoot(ElementName = "date")]
    public class Date
    {
        [XmlElement(ElementName = "price")]
        public Price Price { get; set; }
        [XmlElement(ElementName = "freeStay")]
        public string FreeStay { get; set; }
        [XmlElement(ElementName = "dayOnRequest")]
        public string DayOnRequest { get; set; }
        [XmlElement(ElementName = "including")]
        public Including Including { get; set; }
        [XmlAttribute(AttributeName = "runno")]
        public string Runno { get; set; }
        /// <summary>
        /// Datetime, Day and Wday are separate attributes kept as strings, and nothing here checks
        /// that they agree with one another.
        /// </summary>
        [XmlAttribute(AttributeName = "datetime")]
        public string Datetime { get; set; }
        [XmlAttribute(AttributeName = "day")]
        public string Day { get; set; }
        [XmlAttribute(AttributeName = "wday")]
        public string Wday { get; set; }
        [XmlElement(ElementName = "dayExtraBedOnRequest")]
        public string DayExtraBedOnRequest { get; set; }
    }

    /// <summary>
    /// Holds one Date entry per date element under dates, in document order.
    /// </summary>
    [XmlRoot(ElementName = "dates")]
    public class Dates
    {
        [XmlElement(ElementName = "date")]
        public List<Date> Date { get; set; }
        [XmlAttribute(AttributeName = "count")]
        public string Count { get; set; }
    }

    /// <summary>
    /// One bookable rate of a room type, mixing attributes such as roomtypecode, adults and id with
    /// many child elements in a single class.
    /// </summary>
    [XmlRoot(ElementName = "rateBasis")]
    public class RateBasis
    {
        [XmlAttribute(AttributeName = "roomtypecode")]
        public string Roomtypecode { get; set; }
        [XmlElement(ElementName = "name")]
        public string Name { get; set; }
        [XmlAttribute(AttributeName = "adults")]
        public string Adults { get; set; }
        [XmlAttribute(AttributeName = "children")]
        public string Children { get; set; }
        [XmlElement(ElementName = "status")]
        public string Status { get; set; }
        [XmlElement(ElementName = "passengerNamesRequiredForBooking")]
        public string PassengerNamesRequiredForBooking { get; set; }
        /// <summary>
        /// RateType, CancellationRules, Total, Dates and ValidForOccupancy are nested objects, so
        /// each is null when its element is absent, while the other fields are plain strings.
        /// </summary>
        [XmlElement(ElementName = "rateType")]
        public RateType RateType { get; set; }
        [XmlElement(ElementName = "allowsExtraMeals")]
        public string AllowsExtraMeals { get; set; }
        [XmlElement(ElementName = "allowsSpecialRequests")]
        public string AllowsSpecialRequests { get; set; }
        [XmlElement(ElementName = "allowsBeddingPreference")]
        public string AllowsBeddingPreference { get; set; }
        [XmlElement(ElementName = "allocationDetails")]
        public string AllocationDetails { get; set; }
        [XmlElement(ElementName = "minStay")]
        public string MinStay { get; set; }
        [XmlElement(ElementName = "dateApplyMinStay")]
        public string DateApplyMinStay { get; set; }
        /// <summary>
        /// Cancellation rules of this rate; each Rule inside carries its own window and charge.
        /// </summary>
        [XmlElement(ElementName = "cancellationRules")]
        public CancellationRules CancellationRules { get; set; }
        [XmlElement(ElementName = "withinCancellationDeadline")]
        public string WithinCancellationDeadline { get; set; }
        [XmlElement(ElementName = "tariffNotes")]
        public string TariffNotes { get; set; }
        [XmlElement(ElementName = "isBookable")]
        public string IsBookable { get; set; }
        [XmlElement(ElementName = "onRequest")]
        public string OnRequest { get; set; }
        [XmlElement(ElementName = "extraBedOnRequest")]
        public string ExtraBedOnRequest { get; set; }
        [XmlElement(ElementName = "total")]
        public Total Total { get; set; }
        /// <summary>
        /// Per-night breakdown of this rate, separate from the Total element.
        /// </summary>
        [XmlElement(ElementName = "dates")]
        public Dates Dates { get; set; }
        [XmlElement(ElementName = "leftToSell")]
        public string LeftToSell { get; set; }
        [XmlAttribute(AttributeName = "runno")]
        public string Runno { get; set; }
        [XmlAttribute(AttributeName = "id")]
        public string Id { get; set; }
        [XmlAttribute(AttributeName = "description")]
        public string Description { get; set; }
        /// <summary>
        /// Occupancy that the rate is valid for, held as a child element, while the requested
        /// adults and children of the rate are attributes.
        /// </summary>
        [XmlElement(ElementName = "validForOccupancy")]
        public ValidForOccupancy ValidForOccupancy { get; set; }
        [XmlElement(ElementName = "changedOccupancy")]
        public string ChangedOccupancy { get; set; }
    }

    /// <summary>
    /// MealType pairs a code attribute with the element's inner text, on the same pattern as
    /// RateType.
    /// </summary>
    [XmlRoot(ElementName = "mealType")]
    public class MealType
    {
        [XmlAttribute(AttributeName = "code")]
        public string Code { get; set; }
        [XmlText]
        public string Text { get; set; }
    }

    [XmlRoot(ElementName = "includedMeal")]
    public class IncludedMeal
    {
        [XmlElement(ElementName = "mealName")]
        public string MealName { get; set; }
        [XmlElement(ElementName = "mealType")]
        public MealType MealType { get; set; }
        [XmlAttribute(AttributeName = "runno")]
        public string Runno { get; set; }
    }

    /// <summary>
    /// Occupancy values are child elements here, not attributes; ChildrenAges stays one string and
    /// is not split.
    /// </summary>
    [XmlRoot(ElementName = "validForOccupancy")]
    public class ValidForOccupancy
    {
        [XmlElement(ElementName = "adults")]
        public string Adults { get; set; }
        [XmlElement(ElementName = "children")]
        public string Children { get; set; }
        [XmlElement(ElementName = "childrenAges")]
        public string ChildrenAges { get; set; }
        [XmlElement(ElementName = "extraBed")]
        public string ExtraBed { get; set; }
        [XmlElement(ElementName = "extraBedOccupant")]
        public string ExtraBedOccupant { get; set; }
    }

    /// <summary>
    /// Rate bases of one room type; each repeated rateBasis element adds one RateBasis to the list.
    /// </summary>
    [XmlRoot(ElementName = "rateBases")]
    public class RateBases
    {
        [XmlElement(ElementName = "rateBasis")]
        public List<RateBasis> RateBasis { get; set; }
        [XmlAttribute(AttributeName = "count")]
        public string Count { get; set; }
    }

    /// <summary>
    /// A room type of a hotel, holding its limits, specials and rate bases; Runno and Roomtypecode
    /// come from attributes.
    /// </summary>
    [XmlRoot(ElementName = "roomType")]
    public class RoomType
    {
        [XmlElement(ElementName = "name")]
        public string Name { get; set; }
        [XmlElement(ElementName = "twin")]
        public string Twin { get; set; }
        [XmlElement(ElementName = "roomInfo")]
        public RoomInfo RoomInfo { get; set; }
        [XmlElement(ElementName = "specials")]
        public Specials Specials { get; set; }
        [XmlElement(ElementName = "rateBases")]
        public RateBases RateBases { get; set; }
        [XmlAttribute(AttributeName = "runno")]
        public string Runno { get; set; }
        [XmlAttribute(AttributeName = "roomtypecode")]
        public string Roomtypecode { get; set; }
    }

    /// <summary>
    /// One requested room, whose attributes carry the occupancy asked for, with the room types
    /// offered for it in RoomType.
    /// </summary>
    [XmlRoot(ElementName = "room")]
    public class Room
    {
        [XmlElement(ElementName = "roomType")]
        public List<RoomType> RoomType { get; set; }
        [XmlElement(ElementName = "lookedForText")]
        public string LookedForText { get; set; }
        [XmlAttribute(AttributeName = "runno")]
        public string Runno { get; set; }
        [XmlAttribute(AttributeName = "count")]
        public string Count { get; set; }
        [XmlAttribute(AttributeName = "adults")]
        public string Adults { get; set; }
        [XmlAttribute(AttributeName = "children")]
        public string Children { get; set; }
        /// <summary>
        /// Childrenages is the raw attribute text, with no split into single ages.
        /// </summary>
        [XmlAttribute(AttributeName = "childrenages")]
        public string Childrenages { get; set; }
        [XmlAttribute(AttributeName = "extrabeds")]
        public string Extrabeds { get; set; }
    }

    /// <summary>
    /// Rooms of the hotel; one Room per room element, with its own count attribute.
    /// </summary>
    [XmlRoot(ElementName = "rooms")]
    public class Rooms
    {
        [XmlElement(ElementName = "room")]
        public List<Room> Room { get; set; }
        [XmlAttribute(AttributeName = "count")]
        public string Count { get; set; }
    }

    /// <summary>
    /// Only the count attribute is mapped, so the meal entries themselves are not read.
    /// </summary>
    [XmlRoot(ElementName = "extraMeals")]
    public class ExtraMeals
    {
        [XmlAttribute(AttributeName = "count")]
        public string Count { get; set; }
    }

    /// <summary>
    /// Top of the availability tree for one hotel; AllowBook stays text like the other flags.
    /// </summary>
    [XmlRoot(ElementName = "hotel")]
    public class Hotel
    {
        [XmlElement(ElementName = "allowBook")]
        public string AllowBook { get; set; }
        [XmlElement(ElementName = "rooms")]
        public Rooms Rooms { get; set; }
        [XmlElement(ElementName = "extraMeals")]
        public ExtraMeals ExtraMeals { get; set; }
        [XmlAttribute(AttributeName = "id")]
        public string Id { get; set; }
        [XmlAttribute(AttributeName = "name")]
        public string Name { get; set; }
    }

    /// <summary>
    /// Plain class with no XML attributes, holding typed values: Amount is decimal and Start and
    /// End are DateTime, unlike the string fields of the XML classes.
    /// </summary>
    public class CommonCancelPolicy
    {
        public decimal Amount { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        /// <summary>
        /// Room and TotalRooms are integers, so one instance can carry a room number together with
        /// the total number of rooms it refers to.
        /// </summary>
        public int Room { get; set; }
        public int TotalRooms { get; set; }
    }

    /// <summary>
    /// One booking entry with only its booking code mapped.
    /// </summary>
    [XmlRoot(ElementName = "booking")]
    public class Booking
    {
        [XmlElement(ElementName = "bookingCode")]
        public string BookingCode { get; set; }
    }

    /// <summary>
    /// Repeated booking elements inside bookings fill this list in document order.
    /// </summary>
    [XmlRoot(ElementName = "bookings")]
    public class Bookings
    {
        [XmlElement(ElementName = "booking")]
        public List<Booking> Booking { get; set; }
    }

    /// <summary>
    /// Root of a booking reply; it exposes only the bookings element, so any other child of result
    /// is not captured.
    /// </summary>
    [XmlRoot(ElementName = "result")]
    public class Result
    {
        [XmlElement(ElementName = "bookings")]
        public Bookings Bookings { get; set; }
    }
}
