namespace HotelBookingEngine
{
    /// <summary>
    /// What the booking engine calls on each supplier adapter it loads. Every answer but Search's
    /// is the XmlSerializer text of the matching response class, or "" when the supplier gave
    /// nothing usable.
    /// </summary>
    public interface IHotel
    {
        void Search(HotelSearchRQ pSearchRequest, ref HotelSearchRS response);
        string Price(HotelSearchRQ pSearchRequest, string HotelId);
        string CheckRates(CheckRatesRQ CheckRatesRequest);
        string Book(HotelBookRQ BookRequest);
        string CancelBookingRQRS(HotelCancelRQRS CancelRequest);
    }

    /// <summary>
    /// The suppliers; a value is the SourceId written into search and room answers.
    /// </summary>
    public enum HotelSource { DOTW }

    public enum AmountPercentTypeBasisType { FlatValue }
}
