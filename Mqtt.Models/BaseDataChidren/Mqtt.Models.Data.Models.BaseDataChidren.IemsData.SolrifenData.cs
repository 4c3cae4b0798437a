/*
 * Request and reply models for meter commands sent over MQTT. The input classes hold per-channel
 * meter sections. The two meter inputs differ only in the element type of rf_dlms. The output
 * classes are filled from reply JSON. Some of them map a reply to a ReadingQuality tagged with the
 * system that decided it. SolrifenPulledEvent turns its events into a TLV array for
 * BaseData.convertToTlvString.
 */
using Contracts;
using static Contracts.Data_Formats;
using DALRETEC.Atomic.Common;
using Mqtt.Models.BaseDataChidren.SolrifenDataChildren;
using Mqtt.Models.BaseDataChidren.SolrifenPushChildren;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Mqtt.Models.BaseDataChidren
{
    public class SolrifenMetersInput : BaseData
    {
        public Components.Rtu rtu { get; set; }
        public Components.Plcc plcc { get; set; }
        public Components.Rf_Dlms rf_dlms { get; set; }
        public Components.Rf_A rf_a { get; set; }
        public Components.Rs485_Dlms rs485_dlms { get; set; }

        public override TLV toTlv()
        {
            return null;
        }
    }

    /// <summary>
    /// Same layout as SolrifenMetersInput, but each rf_dlms entry also carries start and end
    /// timestamps.
    /// </summary>
    public class SolrifenMetersHistoricalInput : BaseData
    {
        public Components.Rtu rtu { get; set; }
        public Components.Plcc plcc { get; set; }
        //This is the only change in HistoricalInput, It has a different data set
        public Components.Rf_Historical_Dlms rf_dlms { get; set; }
        public Components.Rf_A rf_a { get; set; }
        public Components.Rs485_Dlms rs485_dlms { get; set; }

        public override TLV toTlv()
        {
            return null;
        }
    }

    /// <summary>
    /// A reply to a connect or disconnect command. It lists a status for each RF MAC id.
    /// </summary>
    public class SolrifenConnectDisconnectOutput : BaseData
    {
        public Components.Rf_Dlms [] rf_dlms { get; set; }

        public override TLV toTlv()
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Only the first entry with this MAC id is checked. No entry gives SOLRIFEN_DCU_RFMACID_PROBLEM
        /// from SolrifenVee. A Status equal to desiredVal gives Success from eHes. Any other Status
        /// gives Request_Action_Failure from eHes.
        /// </summary>
        public Contracts.ReadingQuality GetReadingQuality(string rfMacId , string desiredVal)
        {
            // MacId is matched with ordinal, case-sensitive string equality.
            var target = rf_dlms.FirstOrDefault(rfdlms => rfdlms.MacId == rfMacId);
            if (target == null)
            {
                return new ReadingQuality(Errors.SOLRIFEN_DCU_RFMACID_PROBLEM , Contracts.SystemIdentifierCode.SolrifenVee);
            }
            else if (target.Status == desiredVal)
            {
                // Status must equal desiredVal exactly, including case.
                return new Contracts.ReadingQuality(new Contracts.Error(Enums.Action_Result.success.ToString()) , SystemIdentifierCode.eHes) ;
            }
            else 
            {
               return new ReadingQuality(new Contracts.Error(Enums.Action_Result.other_reason.ToString()) , Contracts.SystemIdentifierCode.eHes);
            }
        }
    }

    /// <summary>
    /// A reply to a pull request. On success registerValues carries the readings, and on failure
    /// the error array is filled.
    /// </summary>
    public class SolrifenPulledData : BaseData
    {
        //This is an echo of SolrifenMeter Reading Input
        //Essenttially it has the same fields as a Input,but has respopnses to querries
        public string dcuSerialNo
        { get; set; }
        public string meterSerialNo
        { get; set; }

        public string ReqId
        { get; set; }
        public string MacId
        { get; set; }
        public string Type
        { get; set; }
        public string RegisterCode
        { get; set; }
        public Components.RegisterValue [] registerValues
        { get; set; }
        /// <summary>
        /// Error here resolves to the Error class in this namespace, which takes precedence over
        /// the Contracts type of the same name.
        /// </summary>
        public Error [] error { get; set; }

        public override TLV toTlv()
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// The error entry as it appears in reply JSON. errorCode is text, and GetReadingQuality turns
    /// it into an integer.
    /// </summary>
    public class Error
    {
        public string errorCode
        { get; set; }
        public string errorMessage
        { get; set; }
        public string errorSource
        { get; set; }
    }

    public class SolrifenOnDemandTimeUpdateResponseOutput : BaseData
    {
        public string dcuSerialNo
        { get; set; }
        public string meterSerialNo
        { get; set; }

        public string ReqId
        { get; set; }
        public string MacId
        { get; set; }
        public string Type
        { get; set; }
        public string RegisterCode
        { get; set; }
        public Components.SuccessRegisterValue [] registerValues
        { get; set; }
        public Error [] error { get; set; }

        public override TLV toTlv()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The checks run in order: MAC id first, then the error array, then the success code. For
        /// example, a reply with a different MacId gives the MAC id problem even if error is set.
        /// </summary>
        public Contracts.ReadingQuality GetReadingQuality(string rfMacId)
        {
            if (rfMacId != MacId)
            {
                return new ReadingQuality(Errors.SOLRIFEN_DCU_RFMACID_PROBLEM , SystemIdentifierCode.SolrifenVee);
            }
            else if (error != null)
            {
                // Only the first error is used, and its errorCode must be integer text. For
                // example, "12" with message "x" gives Error(12, "x").
                return new ReadingQuality(new Contracts.Error(int.Parse(error [0].errorCode) , error [0].errorMessage) , SystemIdentifierCode.SolrifenVee);
            }
            else if (registerValues [0].successCode == "1")
            {
                // successCode is compared as text, so "1" matches and "01" does not.
                return new ReadingQuality(new Contracts.Error(Enums.Action_Result.success.ToString()) , SystemIdentifierCode.eHes);
            }
            else
            {
                throw new NotImplementedException("Unkonown Response during clock Sync");
            }




        }
    }

    public class SolrifenPulledEvent : BaseData
    {
        public Components.Event [] Event
        { get; set; }

        public Error [] error { get ; set; }

        public override TLV toTlv()
        {
            // Builds one TLV for each event. Each is a structure of that event's register values,
            // kept in the same order.
            TLV [] TLVArray = new TLV [Event.Count()];
            for (int i = 0 ; i < Event.Count() ; i++)
            {
                TLVArray [i] = Event [i].toTlv();
            }
            // An array TLV takes the TLV[] directly, while structures are wrapped in a TlvStruct.
            TLV FTlv = new TLV(Contracts.Data_Formats.Data.array, (uint)(TLVArray.Length) , TLVArray);
            return (FTlv);

        }
    }

    /// <summary>
    /// A message the meter pushes unprompted. It carries only identifying fields.
    /// </summary>
    public class SolrifenPushed : BaseData
    {
        public string dcuSerialNo
        { get; set; }
        public string meterSerialNo
        { get; set; }

        public string MacId
        { get; set; }
        public string type
        { get; set; }
        public string RegisterCode
        { get; set; }

        public override TLV toTlv()
        {
            throw new NotImplementedException();
        }
    }

}
