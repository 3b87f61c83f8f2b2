// The booking engine's part, and no more: it creates the DOTW adapter as IHotel, points it at the
// gateway that App.config names, and hands it one request read from a file.
#region using
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using Core;
using HotelBookingEngine;
using HotelSources;
#endregion
namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // A command and an existing request file are both required; anything less prints the
            // usage text and exits with code 2 before any supplier call is made.
            if (args.Length < 2 || !File.Exists(args[1]))
                return Usage();
            // The gateway URL is set on the static DOTW member before the adapter is built, and it
            // comes from the DOTWHotelActionURL key in appSettings.
            DOTW.HotelActionURL = ConfigurationManager.AppSettings["DOTWHotelActionURL"];
            IHotel hotel = new DOTW();
            string xml = File.ReadAllText(args[1]);
            // The optional third argument replaces one field of the file's request, so a single
            // file can be reused with an id taken from an earlier step's answer.
            string value = args.Length > 2 ? args[2] : null;
            switch (args[0])
            {
                case "search":
                    // Search writes into the response it is given rather than returning one, so
                    // the response's stay list and filter are created here first.
                    HotelSearchRS response = new HotelSearchRS { HotelStays = new List<HotelStay>(), Filter = new FilterType() };
                    hotel.Search(Read<HotelSearchRQ>(xml), ref response);
                    Console.WriteLine(Common.Serialize(response));
                    break;
                case "price":
                    // The price command has no default hotel id, so a missing value counts as bad
                    // input.
                    if (value == null)
                        return Usage();
                    Console.WriteLine(hotel.Price(Read<HotelSearchRQ>(xml), value));
                    break;
                case "checkrates":
                    CheckRatesRQ checkRates = Read<CheckRatesRQ>(xml);
                    // With no value given, the RoomTypeCode already in the file is sent unchanged.
                    if (value != null)
                        checkRates.Accommodation.RoomTypeCode = value;
                    Console.WriteLine(hotel.CheckRates(checkRates));
                    break;
                case "book":
                    HotelBookRQ book = Read<HotelBookRQ>(xml);
                    if (value != null)
                        book.Accommodation.RoomTypeCode = value;
                    Console.WriteLine(hotel.Book(book));
                    break;
                case "cancel":
                    HotelCancelRQRS cancel = Read<HotelCancelRQRS>(xml);
                    if (value != null)
                        cancel.SupplierRef = value;
                    Console.WriteLine(hotel.CancelBookingRQRS(cancel));
                    break;
                default:
                    return Usage();
            }
            // Exit code 0 means a known command ran; bad input exits with 2 through Usage.
            return 0;
        }

        /// <summary>
        /// XmlSerializer throws if the file's root element does not match T, and nothing here
        /// catches it.
        /// </summary>
        private static T Read<T>(string xml)
        {
            return new SerializeDeserialize<T>().DeserializeData(xml);
        }

        private static int Usage()
        {
            Console.Error.WriteLine("usage: dotnet run --project example -- <command> <request file> [value]");
            Console.Error.WriteLine("  search <HotelSearchRQ file>");
            Console.Error.WriteLine("  price <HotelSearchRQ file> <HotelId>          HotelId: a HotelCode from search");
            Console.Error.WriteLine("  checkrates <CheckRatesRQ file> [RoomTypeCode]  RoomTypeCode: from price");
            Console.Error.WriteLine("  book <HotelBookRQ file> [RoomTypeCode]");
            Console.Error.WriteLine("  cancel <HotelCancelRQRS file> [SupplierRef]    SupplierRef: from book");
            return 2;
        }
    }
}
