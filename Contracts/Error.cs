/*
 * Represents errors as a number plus text, reads them from JSON, and supplies a fixed catalogue.
 * Error prints as its text alone. ErrorConverter accepts either a JSON object, which fills the
 * fields, or a bare string, which becomes an Error numbered -1; it refuses to write. Errors offers
 * shared static instances for codes 0 to 32 and factory methods that build codes 20 to 24 with
 * details filled in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Contracts
{
    [DataContract]
    public class Error
    {
        [DataMember]
        public int errorNumber { get; set; }
        [DataMember]
        public string errorString { get; set; }

        public Error(int errorNumber, string errorString)
        {
            this.errorNumber = errorNumber;
            this.errorString = errorString;
        }
        /// <summary>
        /// The text-only form sets the number to -1, a value none of the catalogued errors in
        /// Errors use.
        /// </summary>
        public Error(string errorString)
        {
            this.errorNumber = -1;
            this.errorString = errorString;
        }

        /// <summary>
        /// Leaves errorNumber 0 and errorString null. ErrorConverter fills this form, so a JSON
        /// object with no number field ends up with 0, the same number as
        /// METER_IS_DISCONNECTED_FROM_BEGINNIG.
        /// </summary>
        public Error() { }
        /// <summary>
        /// Returns only the text, so the number does not appear when an Error is printed; a
        /// default-constructed Error returns null.
        /// </summary>
        public override string ToString()
        {
            return errorString;
        }
    }

    /// <summary>
    /// Internal Json.NET converter for Error; Json.NET applies it only where serializer settings or
    /// an attribute name it.
    /// </summary>
    class ErrorConverter : JsonConverter
    {

        public override bool CanConvert(Type objectType)
        {
            // Matches Error exactly, so types derived from Error are not handled by this
            // converter.
            return objectType == typeof(Error);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // The current token decides the shape: {'errorNumber':5,'errorString':'x'} gives
            // Error(5,'x'), and a plain 'x' gives Error(-1,'x').
            if (reader.TokenType == JsonToken.StartObject)
            {
                // The object's contents are read so the reader moves past the object; the returned
                // Error keeps the number and text given in the object.
                var item = new Error();
                serializer.Populate(reader, item);
                return item;
            }
            else if (reader.TokenType == JsonToken.String)
            {
                return new Error((string)reader.Value);
            }
            // Any other token, such as JSON null or a number, yields null.
            return null;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // CanWrite keeps its default of true, so serializing an Error while this converter is
            // registered throws NotSupportedException.
            throw new NotSupportedException();
        }
    }
    /// <summary>
    /// Catalogue of known errors. Each static field is one shared Error instance, so every caller
    /// receives the same object.
    /// </summary>
    public class Errors
    {
        /// <summary>
        /// Field codes are 0, 2 to 20 and 25 to 32; 1 is not used, and 21 to 24 come only from the
        /// factory methods below.
        /// </summary>
        public static Error METER_IS_DISCONNECTED_FROM_BEGINNIG = new Error(0, "Meter Is Disconnected ");
        public static Error METER_IS_NOT_DEFINED = new Error(2, "Meter Is Not Defined ");
        public static Error METER_RESPOSNE_TIME_OUT = new Error(3, "Time Out ");
        public static Error BLOCKS_MAKING_ERROR = new Error(4, "HeadEnd Internal Error ");
        public static Error MDM_VALUES_OR_STRUCTURES_ERROR = new Error(5, "MDM Values Or Structures Error ");
        public static Error DATA_TRANSFERING_ERROR = new Error(6, "Data Transfering Error ");
        /// <summary>
        /// Has the same text as code 6, so only errorNumber tells the two apart.
        /// </summary>
        public static Error DATA_BLOCKS_DOESNT_MATCH_ERROR = new Error(7, "Data Transfering Error ");
        public static Error METER_NO_INVOKE_ID_ERROR = new Error(8, "Meter Is Busy Now ");
        public static Error MAKING_ASSOCIATION_ERROR = new Error(9, "Making Association Error ");
        public static Error ASSOCIATION_REJECTED_BY_METER = new Error(10, "Association Rejected By The Meter ");
        public static Error ASSOCIATION_EXPIRED_BY_METER = new Error(11, "Association Expired By The Meter ");
        public static Error BUILDING_METER_REQUEST_ERROR = new Error(12, "Building the meter request problem ");
        public static Error BLOCKING_AND_BUILDING_METER_REQUEST_ERROR = new Error(13, "Blocking the request and building problem ");
        public static Error METER_IS_OFFLINE_NOW_IN_DATACONCENTRATOR_ERROR = new Error(14, "Meter is offline now in DataConcentrator ");
        public static Error GENERAL_BLOCK_TRANSFER_ERROR = new Error(15, "General Block Transfer Problem ");
        public static Error GENERAL_BLOCK_TRANSFER_ABORTED = new Error(16, "General Block Transfer is Aborted by the other Party ");
        public static Error METER_DATA_STRUCTURE_ERROR = new Error(17, "Meter Data Structure Error ");
        public static Error CHECK_METER_STATUS_IN_DC = new Error(18, "Checking Meter Status in Dataconcentrator ");
        public static Error METER_IS_NOT_REGISTERED = new Error(19, "Meter Is Not Registered On Master HeadEnd ");
        public static Error METER_NOT_ONLINE_TIME_OUT = new Error(20, "Meter was not online ");

        public static Error EMPTY_RF_MAC_ID = new Error(25, "RfMacId is empty ");

        public static Error UNKNOWN_SOLRIFEN_OBJECT = new Error(26, "Unknown SOLRIFEN Object");
        public static Error SOLRIFEN_DCU_RFMACID_PROBLEM = new Error(27, "SOLRIFEN dcu RfmacId problem ");

        public static Error EMPTY_SOLNEVIK_MAC_ID = new Error(28, "Solnevik Meter MacId is empty ");
        public static Error SOLNEVIK_DATA_IDENTIFICATION_LENGTH = new Error(29, "Solnevik Meter Data Object Identification length must be 4 ");
        public static Error SOLNEVIK_ABNORMAL_RESPONSE = new Error(30, "Solnevik Meter Abnormal Response is received ");
        public static Error SOLNEVIK_METER_REQUESTS_NOT_VALID = new Error(31, "Solnevik Meter Request(s) not valid ");
        public static Error UNKNOWN_PROTOCOL = new Error(32, "Unknown protocol ");

        /// <summary>
        /// Uses the same number, 20, as METER_NOT_ONLINE_TIME_OUT, with both times written in the
        /// current culture's DateTime format.
        /// </summary>
        public static Error meterIsNotOnlineTime(DateTime begin, DateTime end)
        {
            return new Error(20, String.Format("Meter was not online from {0} to {1} ", begin, end));
        }
        public static Error headEndIsDown(string ip)
        {
            // The address is joined into the text before String.Format sees it, and no arguments
            // are passed, so an ip containing a brace makes String.Format throw FormatException.
            return new Error(21, String.Format("The correspondig HeadEnd with Ip Address : " + ip + " is not available or network permisions problem "));
        }
        public static Error meterRetrysExceeds(uint maxretry, string error)
        {
            // Example: maxretry 3 and error 'Time Out ' give 'Retrying exceeds the specified max
            // Retry Count = 3 , Time Out '.
            return new Error(22, String.Format("Retrying exceeds the specified max Retry Count = {0} ", maxretry) + ", " + error);
        }
        public static Error lssPasswordIsNullOrEmpty( string metername)
        {
            // Inserts the meter name as given; a null name leaves an empty gap in the text.
            return new Error(23, $"LLS Password for meter: {metername} must not be null or empty ");
        }
        public static Error akOrEkIsEmptyInCiphering(string meterName)
        {
            return new Error(24, $"In Ciphering Mode for meter: {meterName}, both Global Unicast Encryption Key and Authentication Key must not be null or empty ");
        }
    }
}
