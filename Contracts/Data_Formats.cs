/*
 * Holds two enums of type codes. Data lists type tags, together with extra codes 248 to 254 that
 * cover clock sync, send and receive formats, and errors. SimpleDataTypes repeats the scalar codes
 * with the same numbers, so a value cast from one enum to the other keeps its meaning.
 */
using System;

namespace Contracts
{
    public class Data_Formats
    {
        public Data_Formats()
        {

        }
        public enum Data
        {
            null_data = 0,
            array = 1,
            structure = 2,
            boolean = 3,
            bit_string = 4,
            double_long = 5, // int32
            double_long_unsigned = 6, //uint32
            octet_string = 9,
            visible_string = 10,
            utf8_string = 12,
            bcd = 13,
            integer = 15, //byte
            LONG = 16, //short  //If NARY use long for 16 it should be reversed
            unsigned = 17, //byte
            long_unsigned = 18, //ushort
            compact_array = 19,
            long64 = 20, //Int64
            long64_unsigned = 21, //in UINT64
            ENUM = 22,
            float32 = 23,
            float64 = 24,
            date_time = 25, //12
            date = 26, //5
            time = 27, //4
            dont_care = 255,
            /// <summary>
            /// These clock-sync codes sit just below dont_care (255) and above the block that
            /// starts at 248.
            /// </summary>
            JalaliClockSync = 253,
            GregorgianClockSync = 254,
            PersianDate_time = 35, //0x23
            // non-DLMS codes, outside the DLMS type codes
            NON_DLMS_SEND = 248,
            NON_DLMS_RECEIVE = 249,
            FORMAT_SEND = 250,
            FORMAT_RECEIVE = 251,
            /// <summary>
            /// ERROR (252) is the highest code in the 248 to 252 block; 253 and 254 follow above as
            /// the clock-sync codes.
            /// </summary>
            ERROR = 252
            

        }

        /// <summary>
        /// Every value here equals the Data member of the same meaning, for example 9 is
        /// octet_string in both.
        /// </summary>
        public enum SimpleDataTypes
        {
            double_long = 5,
            double_long_unsigned = 6,
            octet_string = 9,
            visible_string = 10,
            utf8_string = 12,
            integer = 15,
            LONG = 16,
            unsigned = 17,
            long_unsigned = 18,
            long64 = 20,
            long64_unsigned = 21,
            float32 = 23,
            float64 = 24,
            /// <summary>
            /// Named differently from Data.date_time, but both are 25, so casting maps one to the
            /// other.
            /// </summary>
            GreGorianDate_time = 25,
            date = 26,
            time = 27,
            PersianDate_time = 35,
            /// <summary>
            /// ENUM is declared last but keeps value 22; declaration order does not affect explicit
            /// values.
            /// </summary>
            ENUM = 22
        }
    }
}
