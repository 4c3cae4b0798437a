/*
 * Writes a decoded DLMS response APDU back onto the readings of its request. SetResult picks a
 * writer from the request tag (normal or list form of Get, Set and Action). Each writer switches
 * on the response tag, casts the APDU to that response type, and either stores a value or records
 * a quality through settingOutputState. Data values become XML through TlvToXml, and the raw TLV
 * is also kept when a reading asks for it. A writer ignores response tags it does not list, except
 * the list Get writer, which throws.
 */
using Contracts;
using static Contracts.Enums;
using DALRETEC.Atomic.Core.CosemApdus;
using DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren;
using DALRETEC.Atomic.Core.HeadEndModels;
using Newtonsoft.Json;
using ParsersAndDecoders;
using System;
using System.Collections.Generic;
using System.Linq;
using static DALRETEC.Atomic.Core.CosemApdus.APDU;

namespace DALRETEC.Atomic.Core.StateMachine
{
    public class SetOutput
    {
        /// <summary>
        /// The response to interpret; set at construction and checked for null only when SetResult
        /// runs.
        /// </summary>
        private readonly APDU _sendResult;
        private DALRETEC.Atomic.Core.HeadEndModels.MeterRequest _meterRequest;
        /// <summary>
        /// One converter is reused for every value written during a SetResult call.
        /// </summary>
        private TlvToXml tlvToXml;
        private SettingOutputState settingOutputState;
        private bool asyncFlag;
        /// <summary>
        /// Only stores references; nothing is read or written until SetResult.
        /// </summary>
        public SetOutput(SettingOutputState settingOutputState, DALRETEC.Atomic.Core.HeadEndModels.MeterRequest meterRequest, APDU sendResult)
        {
            
            tlvToXml = new TlvToXml();
            this.settingOutputState = settingOutputState;
            _sendResult = sendResult;
            _meterRequest = meterRequest;
            
        }
        /// <summary>
        /// A request tag missing from the table makes the dictionary indexer throw
        /// KeyNotFoundException, so only the six listed request kinds are handled.
        /// </summary>
        public void SetResult(bool asyncFlag)
        {
            this.asyncFlag = asyncFlag;
            
            if (_sendResult == null)
                throw new Exception("Result is Null in SettingOutputState");
            
            Dictionary<TAG, Action> actions = new Dictionary<TAG, Action>
            {
                {TAG.Get_Request_Normal,  WriteResultNormalGet },
                {TAG.Get_Request_With_List,  WriteResultListGet },

                {TAG.Set_Request_Normal,  WriteResultNormalSet },
                {TAG.Set_Request_With_List,  WriteResultListSet },

                {TAG.Action_Request_Normal,  WriteResultNormalAction },
                {TAG.Action_Request_With_List,  WriteResultListAction }
            };
            
            // The chosen writer runs synchronously, and all its results land on
            // _meterRequest.Readings or go through settingOutputState.
            actions[_meterRequest.RequestTag]();
        }

       
        /// <summary>
        /// A normal Get has a single reading, so every branch writes to Readings.First(): a TLV as
        /// XML, an access result as a quality.
        /// </summary>
        private void WriteResultNormalGet()
        {
            var sendResult = _sendResult;
            switch (sendResult.tag)
            {
                case TAG.Get_Response_Normal___Data:
                    Set((Get_Response_Normal___Data)sendResult);
                    break;
                case TAG.Get_Response_Normal___Data_Access_Result:
                    Set((Get_Response_Normal___Data_Access_Result)sendResult);
                    break;
                case TAG.Get_Response_With_DataBlock___raw_data:
                    Set((Get_Response_With_DataBlock___raw_data)sendResult);
                    break;
                case TAG.Get_Response_With_DataBlock___data_access_result:
                    Set((Get_Response_With_DataBlock___data_access_result)sendResult);
                    break;
            }
        }
        /// <summary>
        /// withListIndex stays 0 here, so element i of the response pairs with reading i of the
        /// request. A plain access-result response marks all readings with that one result, and
        /// unlisted tags throw.
        /// </summary>
        private void WriteResultListGet()
        {
            int withListIndex = 0;
            var sendResult = _sendResult;
            switch (sendResult.tag)
            {
                    case TAG.Get_Response_With_List:
                        SetWithList(((Get_Response_With_List)sendResult), withListIndex);
                        break;
                    case TAG.Get_Response_With_DataBlock___raw_data:
                        SetWithListRawData(((Get_Response_With_DataBlock___raw_data)sendResult), withListIndex);
                        break;
                    case TAG.Get_Response_Normal___Data_Access_Result:
                        settingOutputState.readingsError(_meterRequest.Readings, new ReadingQuality(new Error(((Get_Response_Normal___Data_Access_Result)sendResult).data_access_result.ToString()), SystemIdentifierCode.ReadingSystem));
                        break;
                    case TAG.Get_Response_With_DataBlock___data_access_result:
                        SetWithListRawData(((Get_Response_With_DataBlock___data_access_result)sendResult), withListIndex);
                        break;
                    default:
                        throw new Exception();
            }
           
        }

        /// <summary>
        /// A block response carrying only an access result fails every reading of the list with
        /// that result.
        /// </summary>
        private void SetWithListRawData(Get_Response_With_DataBlock___data_access_result sendResult, int withListIndex)
        {
            settingOutputState.readingsError(_meterRequest.Readings, new ReadingQuality(new Error(sendResult.data_access_result.ToString()), SystemIdentifierCode.ReadingSystem));
        }

        private void WriteResultNormalSet()
        {
            var sendResult = _sendResult;
            switch (sendResult.tag)
            {
                    case TAG.Set_Response_Normal:
                        // The Set result code becomes the quality of the single reading, whatever
                        // its value.
                        settingOutputState.readingError(_meterRequest.Readings.First(), new ReadingQuality(new Error(((Set_Response_Normal)sendResult).result.ToString()), SystemIdentifierCode.ReadingSystem));
                        break;

                    case TAG.Set_Response_Last_Datablock:
                        settingOutputState.readingError(_meterRequest.Readings.First(), new ReadingQuality(new Error(((Set_Response_Last_DataBlock)sendResult).result.ToString()), SystemIdentifierCode.ReadingSystem));
                        break;
            }
        }

        /// <summary>
        /// Results map to readings by position: result[i] becomes the quality of Readings[i] for
        /// each of the elementsCount elements.
        /// </summary>
        private void WriteResultListSet()
        {
            var sendResult = _sendResult;
            switch (sendResult.tag)
            {
                    case TAG.Set_Response_With_List:
                        Set_Response_With_List set_Response_With_List = (Set_Response_With_List)sendResult;
                        for (int i = 0; i < set_Response_With_List.elementsCount; i++)
                            settingOutputState.readingError(_meterRequest.Readings[i], new ReadingQuality(new Error(set_Response_With_List.result[i].ToString()), SystemIdentifierCode.ReadingSystem));
                        break;

                    case TAG.Set_Response_Last_Datablock_With_List:
                        Set_Response_Last_Datablock_With_List set_Response_Last_Datablock_With_List = (Set_Response_Last_Datablock_With_List)sendResult;
                        for (int i = 0; i < set_Response_Last_Datablock_With_List.elementsCount; i++)
                            settingOutputState.readingError(_meterRequest.Readings[i], new ReadingQuality(new Error(set_Response_Last_Datablock_With_List.result[i].ToString()), SystemIdentifierCode.ReadingSystem));
                        break;
            }
        }

        /// <summary>
        /// A Pblock response leaves the reading untouched.
        /// </summary>
        private void WriteResultNormalAction()
        {
            var sendResult = _sendResult;
            switch (sendResult.tag)
            {
                    case TAG.Action_Response_Normal:
                        settingOutputState.readingError(_meterRequest.Readings.First(), new ReadingQuality(new Error(((Action_Response_Normal)sendResult).single_response.result.ToString()), SystemIdentifierCode.ReadingSystem));
                        break;

                    case TAG.Action_Response_With_Pblock:
                        break;
            }
        }

    
        /// <summary>
        /// Same positional mapping as the list Set: list_of_responses[i].result becomes the quality
        /// of Readings[i].
        /// </summary>
        private void WriteResultListAction()
        {
            var sendResult = _sendResult;
            switch (sendResult.tag)
            {
                    case TAG.Action_Response_With_List:
                        for (int i = 0; i < ((Action_Response_With_List)sendResult).list_of_responses.Count; i++)
                            settingOutputState.readingError(_meterRequest.Readings[i], new ReadingQuality(new Error(((Action_Response_With_List)sendResult).list_of_responses[i].result.ToString()), SystemIdentifierCode.ReadingSystem));
                        break;

                    case TAG.Action_Response_With_Pblock:
                        break;
            }
        }
        /// <summary>
        /// The per-element result decides which of two lists to read. Values come from dataTlvs and
        /// failures from data_access_results, and each list has its own counter. For results [DATA,
        /// failure, DATA], reading 0 gets dataTlvs[0], reading 1 gets data_access_results[0] and
        /// reading 2 gets dataTlvs[1].
        /// </summary>
        private void SetWithListRawData(Get_Response_With_DataBlock___raw_data getResponseWithDataBlock__RawData, int withListIndex)
        {
            if (getResponseWithDataBlock__RawData.dataTlvs != null)
            {
                int dataSuccessIndex = 0, dataFailIndex = 0;
                // Readings must hold at least results.Count entries past withListIndex, since each
                // element indexes one reading.
                for (int i = 0; i < getResponseWithDataBlock__RawData.results.Count; i++)
                {
                    if (getResponseWithDataBlock__RawData.results[i] == Get_Data_Result.DATA)
                    {
                        if (getResponseWithDataBlock__RawData.dataTlvs[dataSuccessIndex].tlv != null)
                        {

                            tlvToXml.ResetWriter();
                            tlvToXml.MakeDataXml(getResponseWithDataBlock__RawData.dataTlvs[dataSuccessIndex].tlv);
                            _meterRequest.Readings[i + withListIndex].Value = tlvToXml.genreate();
                            // SetTLV is a per-reading opt-in for keeping the raw TLV next to its
                            // XML text.
                            if(_meterRequest.Readings[i + withListIndex].SetTLV)
                            {
                                _meterRequest.Readings[i + withListIndex].ValueTLV = getResponseWithDataBlock__RawData.dataTlvs[dataSuccessIndex].tlv;
                            }
                        }
                        else
                        {
                            // A DATA result without a TLV still uses up a dataTlvs slot and gets a
                            // marker text instead of a value.
                            _meterRequest.Readings[i + withListIndex].Value = "tlv NULL";
                        }

                        dataSuccessIndex++;
                    }
                    else
                    {
                        // A failed element gets no Value, only a quality built from its own access
                        // result.
                        settingOutputState.readingError(_meterRequest.Readings[i + withListIndex], new ReadingQuality(new Error(getResponseWithDataBlock__RawData.data_access_results[dataFailIndex].ToString()), SystemIdentifierCode.ReadingSystem));
                        dataFailIndex++;
                    }
                }
            }
            else
            {
                // With no TLV list at all, every reading gets the marker text, even one whose
                // result was a failure.
                foreach (var reading in _meterRequest.Readings)
                {
                    reading.Value = "dataTLV NULL";
                }
            }
        }
        /// <summary>
        /// Same pairing of results with two counters as the raw-data variant, bounded by the
        /// response's elementsCount.
        /// </summary>
        private void SetWithList(Get_Response_With_List get_Response_With_List, int withListIndex)
        {
            int dataSuccessIndex = 0, dataFailIndex = 0;
            for (int i = 0; i < get_Response_With_List.elementsCount; i++)
            {
                if (get_Response_With_List.results[i] == Get_Data_Result.DATA)
                {
                    if (get_Response_With_List.dataTlvs[dataSuccessIndex].tlv != null)
                    {

                        tlvToXml.ResetWriter();
                        tlvToXml.MakeDataXml(get_Response_With_List.dataTlvs[dataSuccessIndex].tlv);
                        _meterRequest.Readings[i + withListIndex].Value = tlvToXml.genreate();
                        if (_meterRequest.Readings[i + withListIndex].SetTLV)
                        {
                            _meterRequest.Readings[i + withListIndex].ValueTLV = get_Response_With_List.dataTlvs[dataSuccessIndex].tlv;
                        }
                    }
                    else
                    {
                        _meterRequest.Readings[i + withListIndex].Value = "TLV Null";
                    }

                    dataSuccessIndex++;
                }
                else
                {
                    settingOutputState.readingError(_meterRequest.Readings[i + withListIndex], new ReadingQuality(new Error(get_Response_With_List.data_access_results[dataFailIndex].ToString()), SystemIdentifierCode.ReadingSystem));
                    dataFailIndex++;
                }
            }
        }

        private void Set(Get_Response_Normal___Data_Access_Result get_Response_Normal___Data_Access_Result)
        {
            settingOutputState.readingError(_meterRequest.Readings.First(), new ReadingQuality(new Error(get_Response_Normal___Data_Access_Result.data_access_result.ToString()), SystemIdentifierCode.ReadingSystem));
        }
        private void Set(Get_Response_Normal___Data get_Response_Normal___Data)
        {
            tlvToXml.MakeDataXml(get_Response_Normal___Data.tlv);
            _meterRequest.Readings.First().Value = tlvToXml.genreate();
            if (_meterRequest.Readings.First().SetTLV)
            {
                _meterRequest.Readings.First().ValueTLV = get_Response_Normal___Data.tlv;
            }
        }
        /// <summary>
        /// Single-reading form of the block response: XML when a TLV is present, a marker text when
        /// it is not.
        /// </summary>
        private void Set(Get_Response_With_DataBlock___raw_data getResponseWithDataBlock__RawData)
        {
            if (getResponseWithDataBlock__RawData.tlv != null)
            {

                tlvToXml.ResetWriter();
                tlvToXml.MakeDataXml(getResponseWithDataBlock__RawData.tlv);
                _meterRequest.Readings.First().Value = tlvToXml.genreate();
                if (_meterRequest.Readings.First().SetTLV)
                {
                    _meterRequest.Readings.First().ValueTLV = getResponseWithDataBlock__RawData.tlv;
                }
            }
            else
            {
                _meterRequest.Readings.First().Value = "TLV NULL";
            }
        }
       
        private void Set(Get_Response_With_DataBlock___data_access_result sendResult)
        {
            settingOutputState.readingError(_meterRequest.Readings.First(), new ReadingQuality(new Error(sendResult.data_access_result.ToString()), SystemIdentifierCode.ReadingSystem));
        }

    }
}
