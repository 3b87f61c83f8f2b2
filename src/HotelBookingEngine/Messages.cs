#region using
using System;
using System.Collections.Generic;
using System.Data;
#endregion
namespace HotelBookingEngine
{
    #region Common parts
    /// <summary>
    /// One supplier account of the agent; the adapter takes the first whose SupplierCode is its
    /// own.
    /// </summary>
    public class AgentSupplierMapping
    {
        public string SupplierCode { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string ClientId { get; set; }
    }

    /// <summary>
    /// Prices come from the supplier in FromCurrency and are multiplied by the factor into the
    /// requested currency.
    /// </summary>
    public class CurrencyConversionType
    {
        public string FromCurrency { get; set; }
        public decimal CurrentConversionFactor { get; set; }
    }

    public class GeneralInfoType
    {
        public string ClientNationality { get; set; }
        public string ClientCountry { get; set; }
        public string RequestedCurrency { get; set; }
    }

    public class AgentType
    {
        /// <summary>
        /// Days by which every cancellation deadline is brought forward for this agent.
        /// </summary>
        public int PrePaymentDeadline { get; set; }
        public string UserName { get; set; }
    }

    public class StayDateRangeType
    {
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
    }
    #endregion

    #region Search
    public class HotelSearchRQ
    {
        public string TraceId { get; set; }
        public string EchoToken { get; set; }
        public Request Request { get; set; }
        public GeneralInfoType GeneralInfo { get; set; }
        public AgentType Agent { get; set; }
        public List<CurrencyConversionType> CurrencyConversion { get; set; }
        public List<AgentSupplierMapping> AgentSupplierMapping { get; set; }
        /// <summary>
        /// Static hotel data of the searched city, loaded by the adapter on first use and kept
        /// with the request.
        /// </summary>
        public DataSet dsHotelData { get; set; }
    }

    public class Request
    {
        /// <summary>
        /// Comma-separated board codes (RO, BB, HB, FB, AI) that the search is filtered on.
        /// </summary>
        public string MealType { get; set; }
        public HotelRefType HotelRef { get; set; }
        public HotelCityType HotelCity { get; set; }
        public RoomStayCandidatesType[] Rooms { get; set; }
        public StayDateRangeType StayDateRange { get; set; }
    }

    public class HotelRefType
    {
        public string HotelId { get; set; }
    }

    public class HotelCityType
    {
        /// <summary>
        /// The supplier's city code; several are separated by commas.
        /// </summary>
        public string DOTWCode { get; set; }
        /// <summary>
        /// The supplier's hotel ids to search, separated by commas.
        /// </summary>
        public string DOTWHC { get; set; }
        public string GTCityId { get; set; }
        public string CountryCode { get; set; }
        public string CityName { get; set; }
    }

    public class RoomStayCandidatesType
    {
        public GuestCountType[] GuestCounts { get; set; }
    }

    /// <summary>
    /// PaxCode "10" counts adults and "8" children; Age holds the children's ages separated by
    /// commas.
    /// </summary>
    public class GuestCountType
    {
        public string PaxCode { get; set; }
        public string Count { get; set; }
        public string Age { get; set; }
    }

    public class HotelSearchRS
    {
        public List<HotelStay> HotelStays { get; set; }
        public FilterType Filter { get; set; }
    }

    public class FilterType
    {
        /// <summary>
        /// The board codes found over all hotels, separated by commas.
        /// </summary>
        public string Meals { get; set; }
    }

    public class HotelStay
    {
        public int SourceId { get; set; }
        public decimal TotalAmount { get; set; }
        public BasicPropertyInfoType BasicPropertyInfo { get; set; }
    }

    public class BasicPropertyInfoType
    {
        /// <summary>
        /// "&lt;static hotel id&gt;|&lt;supplier hotel id&gt;", with "|&lt;meal types&gt;" after a
        /// meal-filtered search; Price is called with it.
        /// </summary>
        public string HotelCode { get; set; }
        public string HotelName { get; set; }
        public AddressType Address { get; set; }
        public string HotelDescription { get; set; }
        public string HotelPictures { get; set; }
        public string Meals { get; set; }
        public string BedType { get; set; }
        public string CnxPolicy { get; set; }
    }

    public class AddressType
    {
        public string[] AddressLines { get; set; }
    }
    #endregion

    #region Rooms
    public class HotelRoomRS
    {
        public string EchoToken { get; set; }
        public string TransactionIdentifier { get; set; }
        public DateTime TimeStamp { get; set; }
        public int SourceId { get; set; }
        public string HotelCode { get; set; }
        public string HotelName { get; set; }
        public string Address { get; set; }
        public string HotelDescription { get; set; }
        public string CheckInTime { get; set; }
        public string CheckOutTime { get; set; }
        public Image[] Images { get; set; }
        public string GTCityId { get; set; }
        public string CountryCode { get; set; }
        public string CityName { get; set; }
        public RoomsType[] RoomTypes { get; set; }
    }

    public class Image
    {
        public string Url { get; set; }
    }

    /// <summary>
    /// The supplier sends no room amenity that the engine shows, so this stays empty.
    /// </summary>
    public class BasicAmenity
    {
    }

    /// <summary>
    /// One bookable combination: a rate for every requested room.
    /// </summary>
    public class RoomsType
    {
        public string RoomType { get; set; }
        public string AdditionalDetails { get; set; }
        public string BoardBasis { get; set; }
        public decimal TotalPrice { get; set; }
        public bool NonRefundable { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// What CheckRates and Book are given back, in Accommodation.RoomTypeCode.
        /// </summary>
        public string RoomTypeCode { get; set; }
        public CancelPenaltiesType CancelPolicies { get; set; }
        public string FilterMealType { get; set; }
        public BasicAmenity RoomAmenities { get; set; }
        public string OtherFacilities { get; set; }
        public string CnxPolicy { get; set; }
    }

    public class CancelPenaltiesType
    {
        public CancelPenaltyType[] CancelPenalties { get; set; }
    }

    /// <summary>
    /// What cancelling costs from Start to End.
    /// </summary>
    public class CancelPenaltyType
    {
        public AmountPercentType AmountPercent { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
    }

    public class AmountPercentType
    {
        public decimal Amount { get; set; }
        public decimal Percent { get; set; }
        public AmountPercentTypeBasisType BasisType { get; set; }
        public int NmbrOfNights { get; set; }
    }
    #endregion

    #region Booking
    public class CheckRatesRQ
    {
        public string TraceId { get; set; }
        public List<AgentSupplierMapping> AgentSupplierMapping { get; set; }
        public StayDateRangeType StayDateRange { get; set; }
        public AccommodationType Accommodation { get; set; }
        public BookRoomType[] Rooms { get; set; }
        public GeneralInfoType GeneralInfo { get; set; }
        public List<CurrencyConversionType> CurrencyConversion { get; set; }
        public AgentType Agent { get; set; }
        public string EmailId { get; set; }
    }

    public class AccommodationType
    {
        public string RoomTypeCode { get; set; }
    }

    /// <summary>
    /// The guests of one booked room, in the order of the rooms in RoomTypeCode.
    /// </summary>
    public class BookRoomType
    {
        public int TotalAdult { get; set; }
        public int TotalChild { get; set; }
        public GuestType[] Adults { get; set; }
        public GuestType[] Childs { get; set; }
    }

    public class GuestType
    {
        public string Title { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Age { get; set; }
    }

    public class HotelBookRQ : CheckRatesRQ
    {
        public string FileBookingId { get; set; }
    }

    public class CheckRatesRS
    {
        public string TraceId { get; set; }
        public string Status { get; set; }
        public CancelPenaltiesType CancelPolicies { get; set; }
        public string TotalAmount { get; set; }
    }

    public class HotelBookRS
    {
        public string FileBookingId { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// The supplier's booking codes, separated by "|".
        /// </summary>
        public string SupplierRef { get; set; }
        public string ImportantInfo { get; set; }
    }

    /// <summary>
    /// Both the cancel request and its answer: CancelId "0" asks for the penalty, "1" confirms;
    /// the answer fills CancelId, CancelStatus and ErrorMsg.
    /// </summary>
    public class HotelCancelRQRS
    {
        public string TraceId { get; set; }
        public List<AgentSupplierMapping> AgentSupplierMapping { get; set; }
        public string SupplierRef { get; set; }
        public string CancelId { get; set; }
        public string CancellationCharge { get; set; }
        public string FileBookingId { get; set; }
        public string CancelStatus { get; set; }
        public string ErrorMsg { get; set; }
    }
    #endregion
}
