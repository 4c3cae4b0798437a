/*
 * Decodes one received DLMS/COSEM APDU from a memory buffer into the matching typed response
 * object, and joins multi-block responses back into one. read_APDU reads the leading tag byte and
 * picks a path. Plain get, set and action responses are read field by field from a shared
 * big-endian cursor. Association and release responses are parsed from the whole buffer. Ciphered
 * APDUs are decrypted with keys taken from the meter and then parsed again by a new reader over
 * the plaintext, which reaches the same dispatch. Every read advances the one cursor, so each
 * parser expects the position left by the step before it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using ParsersAndDecoders;
using static Contracts.Enums;
using Contracts;
using static Contracts.Data_Formats;
using DALRETEC.Atomic.Ciphering.Model.Keys;
using DALRETEC.Atomic.Core.CosemApdus;
using DALRETEC.Atomic.Common.Specifications.Base.Meter;
using DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren;
using DALRETEC.Atomic.Core.CosemApdus.AcseApduChildren;
using DALRETEC.Atomic.Core.CosemApdus.AcseApduChildren.AARE;
using DALRETEC.Atomic.Core.CosemApdus.AcseApduChildren.RLRE;
using DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren.GeneralApdus;
using DALRETEC.Atomic.Core.HeadEndModels.Meter;
using DALRETEC.Atomic.Core.CosemApdus.XdlmsApduChildren.General_Block_Transfer;
using DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses;
using static DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses.HeadEndClasses;
using DALRETEC.Atomic.Core.HeadEndModels.HeartBits;
using DALRETEC.Atomic.Core.EncryptDecryptManager;
using DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.WrapperBasedComponents;

namespace DALRETEC.Atomic.Core.Command
{
    public class CommandReader
    {
        /// <summary>
        /// Shared cursor for every read method; each ReadByte/ReadUInt32 moves it forward, so the
        /// sub-parsers depend on being called in order from the current position.
        /// </summary>
        BigEndianReader reader;
        /// <summary>
        /// The buffer behind the reader, kept so that paths needing the full APDU (tag included)
        /// can take ToArray(), which returns the whole contents whatever the cursor position.
        /// </summary>
        MemoryStream mStream;
        /// <summary>
        /// Meter context set by read_APDU; the decryption paths and readAARE_Apdu read its keys and
        /// system title, and readAARE_Apdu also overwrites the system title.
        /// </summary>
        public DlmsCosemMeter _meter;

        /// <summary>
        /// Rewinds the stream to offset 0, so parsing starts at the first byte even if the caller
        /// has already read or written the stream.
        /// </summary>
        public CommandReader(MemoryStream stream)
        {
            stream.Seek(0, SeekOrigin.Begin);
            reader = new BigEndianReader(stream);
            mStream = stream;
        }

        /// <summary>
        /// Leaves reader and mStream null, so only methods that build their own reader (such as
        /// Combine_Get_Response_With_DataBlock) can be used on an instance made this way.
        /// </summary>
        public CommandReader()
        {
        }

        /// <summary>
        /// Walks consecutive wrapper frames from the current position, reading only each frame's
        /// header and jumping over its payload, then returns the headers in stream order.
        /// </summary>
        public List<Wrapper> readAllWrappers(uint numberOFWrappers)
        {
            List<Wrapper> wrapperList = new List<Wrapper>();
            List<long> wrapsPositions = new List<long>();

            for (int i = 0; i < numberOFWrappers; i++)
            {
                wrapsPositions.Add(reader.BaseStream.Position);
                // Each header is four big-endian 16-bit fields (8 bytes); the fourth argument
                // supplies wrapper.length, which the next statement uses to skip the payload.
                Wrapper wrapper = new Wrapper(reader.ReadUInt16(), reader.ReadUInt16(), reader.ReadUInt16(), reader.ReadUInt16());
                wrapperList.Add(wrapper);
                reader.BaseStream.Position += wrapper.length;
            }

            // Moves the cursor to offset 8, i.e. just past the first 8-byte header, which is the
            // start of the first payload when the reader was freshly built (the constructor seeks
            // to 0).
            reader.BaseStream.Position = 8;

            return wrapperList;
        }

        /// <summary>
        /// Dispatches on the first byte of the buffer. Raw service responses continue reading from
        /// just after that tag. The block-transfer, association, release and ciphered cases reparse
        /// the whole buffer instead. Decrypted content goes back through this method on a new
        /// reader, so a ciphered frame that wraps another supported APDU is unwrapped recursively.
        /// Any tag not listed throws.
        /// </summary>
        public async Task<APDU> read_APDU(DlmsCosemMeter meter)
        {
            this._meter = meter;
            APDU res = new APDU();
            XDLMS_APDU responseStruct = new XDLMS_APDU();
            var tag = reader.ReadByte();

            try
            {
                switch ((APDU_TAG)tag)
                {


                    #region GBT
                    // Block transfer is handed the full buffer, tag byte included, and any error
                    // the Gbt object records after processing is turned into an exception carrying
                    // its comment text.
                    case APDU_TAG.general_block_transfer:
                        var gbt = new Gbt(_meter);
                        await gbt.onGbtReceivedFromServer(GeneralBlockTransfer.fillByBytes(mStream.ToArray()));
                        res = gbt.getResult();
                        var gbtError = gbt.getError();
                        if (gbtError != null)
                            throw new Exception(gbtError.Comment.errorString);
                        break;
                    #endregion


                    #region RAW
                    case APDU_TAG.get_response:
                        res = readGet_Response();
                        break;

                    case APDU_TAG.set_response:
                        res = readSet_Response();
                        break;

                    case APDU_TAG.action_response:
                        res = readAction_Response();
                        break;

                    case APDU_TAG.AARE_apdu:
                        // The AARE and RLRE parsers index from the start of the APDU, so they get
                        // the full buffer rather than the cursor position.
                        res = readAARE_Apdu(mStream.ToArray().ToList());
                        break;

                    case APDU_TAG.RLRE_apdu:
                        res = readRlre(mStream.ToArray().ToList());
                        break;

                    case APDU_TAG.data_notification:
                        var dataNotification = readData_Notification();
                        // The decoded notification is pushed to the meter before being returned,
                        // so the meter's handler runs even if the caller ignores the result.
                        _meter.onDataNotification(dataNotification);
                        res = dataNotification;
                        break;

                    case APDU_TAG.exception_response:
                        res = new ExceptionResponse();
                        break;

                    case APDU_TAG.event_notification_request:
                        res = new EventNotificationRequest();
                        break;

                    // These two tags produce the empty APDU created at the top of the method; no
                    // body bytes are read.
                    case APDU_TAG.initiateResponse:
                    case APDU_TAG.confirmedServiceError:
                        break;
                    #endregion

                    #region Decryption
                    case APDU_TAG.glo_initiateResponse:
                    case APDU_TAG.glo_confirmedServiceError:
                    case APDU_TAG.glo_get_response:
                    case APDU_TAG.glo_set_response:
                    case APDU_TAG.glo_action_response:
                        // Service-specific global ciphering is decrypted over the entire buffer
                        // using both the global unicast and global broadcast encryption keys plus
                        // the authentication key and the meter's stored system title; the
                        // plaintext is another APDU and is parsed recursively.
                        var decryptedGloServiceBytes = AES_GCM_Decryption_Manager.DecryptServiceSpecificGlo(mStream.ToArray().ToList(), new List<GlobalKey>() { _meter.meterInfo.EK_GlobalUnicast, _meter.meterInfo.EK_GlobalBroadcast }, _meter.meterInfo.AK_GlobalUnicast, _meter.systemTitle.sysT);
                        var gloServiceReader = new CommandReader(new MemoryStream(decryptedGloServiceBytes.ToArray()));
                        res = await gloServiceReader.read_APDU(_meter);
                        break;

                    case APDU_TAG.ded_initiateResponse:
                    case APDU_TAG.ded_confirmedServiceError:
                    case APDU_TAG.ded_get_response:
                    case APDU_TAG.ded_set_response:
                    case APDU_TAG.ded_action_response:
                        // Same as the global case but with the single dedicated unicast encryption
                        // key.
                        var decryptedBytes = AES_GCM_Decryption_Manager.DecryptServiceSpecificDed(mStream.ToArray().ToList(), _meter.meterInfo.EK_DedicatedUnicast, _meter.meterInfo.AK_GlobalUnicast, _meter.systemTitle.sysT);
                        var dedReader = new CommandReader(new MemoryStream(decryptedBytes.ToArray()));
                        res = await dedReader.read_APDU(_meter);
                        break;

                    case APDU_TAG.general_glo_ciphering:
                        // General ciphering carries its own system title, so the title in the
                        // frame (not the stored one) is used both to set the logical device name
                        // and as the decryption input.
                        var glocipheringStruct = readGeneralGloDedCiphering();
                        meter.LogicalDeviceName = glocipheringStruct.systemTitle.toCOSEMLogicalDeviceName();
                        // Awaited before meterInfo's keys are read on the next statement, so the
                        // key lookup happens only after this call completes.
                        await _meter.getMeterInsformationAsync();
                        var decryptedGgloBytes = AES_GCM_Decryption_Manager.DecryptGeneralGloCiphering(glocipheringStruct.cipheredContent, new List<GlobalKey>() { _meter.meterInfo.EK_GlobalUnicast, _meter.meterInfo.EK_GlobalBroadcast }, _meter.meterInfo.AK_GlobalUnicast, glocipheringStruct.systemTitle.sysT);
                        var gloReader = new CommandReader(new MemoryStream(decryptedGgloBytes.ToArray()));
                        res = await gloReader.read_APDU(_meter);
                        break;

                    case APDU_TAG.general_ded_ciphering:
                        var glodedcipheringStruct = readGeneralGloDedCiphering();
                        meter.LogicalDeviceName = glodedcipheringStruct.systemTitle.toCOSEMLogicalDeviceName();
                        await _meter.getMeterInsformationAsync();
                        var decryptedGgloDedBytes = AES_GCM_Decryption_Manager.DecryptGeneralDedCiphering(glodedcipheringStruct.cipheredContent, _meter.meterInfo.EK_DedicatedUnicast, _meter.meterInfo.AK_GlobalUnicast, glodedcipheringStruct.systemTitle.sysT);
                        var gloDedReader = new CommandReader(new MemoryStream(decryptedGgloDedBytes.ToArray()));
                        res = await gloDedReader.read_APDU(_meter);
                        break;

                    #endregion
                    #region Others
                    // Heartbeat frames are parsed from the full buffer by a separate reader class
                    // rather than through the cursor.
                    case APDU_TAG.FirstRegistrationMc:
                        res = new OldHxeHeartBit().read_FirstRegisteration(mStream.ToArray().ToList());
                        break;

                    case APDU_TAG.RepeatingHeartBitMC:
                        res = new OldHxeHeartBit().read_RepeatingHeartBit(mStream.ToArray().ToList());
                        break;
                    #endregion



                        #region request

                    case APDU_TAG.initiateRequest:

                        res = new InitiateRequest();

                        break;



                    #endregion


                    default:
                        // Unrecognised first bytes end parsing with an exception; the catch below
                        // rethrows it unchanged to the caller.
                        throw new Exception("Unknown Response Received");
                }
            }
            catch (Exception e)
            {
                throw;
            }

            return res;
        }

        /// <summary>
        /// Reads and checks the tag byte, then builds the block-transfer object from the full
        /// buffer (tag included); any other tag throws.
        /// </summary>
        public GeneralBlockTransfer readGeneralBlockTransfer()
        {
            var tag = reader.ReadByte();

            try
            {

                switch (tag)
                {
                    case (byte)APDU_TAG.general_block_transfer:


                        GeneralBlockTransfer responseStruct = GeneralBlockTransfer.fillByBytes(mStream.ToArray());
                        return responseStruct;


                    default:
                        throw new System.Exception("the response type is not General Block Transfer");
                }
            }
            catch (System.Exception e)
            {
                throw;
            }
        }
        /// <summary>
        /// Parses a release response with the BER decoder: only the children of the first top-level
        /// element are inspected, and children with tags other than 0x80 and 0xBE are ignored,
        /// leaving those fields at their defaults.
        /// </summary>
        private RLRE_apdu readRlre(List<byte> bytes)
        {
            var res = new RLRE_apdu();

            try
            {
                var tlvs = BER.Decode(bytes);
                foreach (var tlv in tlvs[0].Children)
                {
                    switch (tlv.Tag)
                    {
                        case 0x80: //Release-response-reason
                            // Only the first value byte is taken as the release reason.
                            res.releaseResponseReason = (RLRE_apdu.ReleaseResponseReason)tlv.Value[0];
                            break;

                        case 0xBE: //user-information
                            res.userInformation = readRLRE_UserInformation(tlv.Value.ToList());
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }

            return res;
        }
        /// <summary>
        /// Reads two A-XDR octet strings in order from the cursor, first the system title and then
        /// the ciphered payload; the TLV reader returns each value as a hex string, which is
        /// converted back to bytes.
        /// </summary>
        private GeneralGloDedCiphering readGeneralGloDedCiphering()
        {
            try
            {
                GeneralGloDedCiphering generalGloDedCiphering = new GeneralGloDedCiphering();
                
                var systemTitleTlv = new TLV_Reader(reader, Data.octet_string).readAxdr(Data.octet_string);
                var systemTitle = new SystemTitle(Utility.FillBytesByHexString(systemTitleTlv.val.ToString()));

                var cipheredContentTlv = new TLV_Reader(reader, Data.octet_string).readAxdr(Data.octet_string);
                var cipheredContent = Utility.FillBytesByHexString(cipheredContentTlv.val.ToString());
               

                generalGloDedCiphering.cipheredContent = cipheredContent;
                generalGloDedCiphering.systemTitle = systemTitle;
                return generalGloDedCiphering;
            }
            catch (Exception e)
            {
                throw;
            }
        }
        /// <summary>
        /// Layout read here: a 4-byte long invoke-id-and-priority, a length-prefixed date-time
        /// octet string, then one tagged data value for the body.
        /// </summary>
        private DataNotification readData_Notification()
        {
            DataNotification res = new DataNotification();
            try
            {

                //long invoke ID
                res.long_InvokeID_and_Priority = new Long_InvokeID_and_Priority(reader.ReadUInt32());


                // A zero length means the date-time is absent and no date bytes are read, giving a
                // null dateTime.
                uint timeLength = extractArrayLength();

                if (timeLength != 0)
                {
                    StringBuilder sb = new StringBuilder();

                    //bytes 
                    for (int i = 0; i < timeLength; i++)
                    {
                        var currentreadByte = reader.ReadByte();
                        // Each byte becomes two lowercase hex digits, e.g. bytes 07 E8 give
                        // "07e8", because the date-time parser takes a hex string.
                        string astringpart = currentreadByte.ToString("x2");
                        sb.Append(astringpart);
                    }

                    var time = HE_DatetimeWildCarded.FillByStringBytes(sb.ToString());

                    // The short form is used when the parsed value reports one, otherwise the full
                    // string form.
                    res.dateTime = time.HasShortValue ? time.shortValue() : time.ToString();
                }
                else
                {
                    res.dateTime = null;
                }


                //notfication body
                res.notificationBody = new NotificationBody();
                // The body's first byte is its A-XDR data type tag, which tells the TLV reader how
                // to decode what follows.
                var dataTag = (Data)reader.ReadByte();
                res.notificationBody.dataValue = new TLV_Reader(reader, dataTag).readAxdr(dataTag);




            }
            catch (Exception e)
            {
                throw;
            }

            return res;
        }
        /// <summary>
        /// Reads the action-response choice byte and delegates to the matching parser; the
        /// remaining bytes are interpreted by that parser from the current cursor.
        /// </summary>
        private XDLMS_APDU readAction_Response()
        {
            Action_Response responseStruct = new Action_Response();
            var tag = (ActionResponse)reader.ReadByte();

            switch (tag)
            {
                case ActionResponse.ACTION_RESPONSE_NORMAL:
                    return readAction_Response_Normal();

                case ActionResponse.ACTION_RESPONSE_NEXT_PBLOCK:
                    return readAction_Response_Next_Pblock();
                case ActionResponse.ACTION_RESPONSE_WITH_LIST:
                    return readAction_Response_With_List();
                case ActionResponse.ACTION_RESPONSE_WITH_PBLOCK:
                    return readAction_Response_With_Pblock();

            }



            // An unknown choice still consumes its byte and yields an empty Action_Response.
            return responseStruct;
        }
        //apdu 0xc7
        private XDLMS_APDU readAction_Response_With_Pblock()
        {
            Action_Response_With_Pblock res = new Action_Response_With_Pblock();
            res.invokeID_and_priority = new InvokeID_and_priority(reader.ReadByte());
            // After the invoke-id byte the block is read as one byte, a 32-bit big-endian value
            // and an A-XDR octet string whose hex text is converted to raw bytes;
            // CombineActionResponseBlocks later joins these raw bytes across blocks.
            DataBlock_SA pblock = new DataBlock_SA(reader.ReadByte(), reader.ReadUInt32(), Utility.FillBytesByHexString(new TLV_Reader(reader, Data.octet_string).readAxdr(Data.octet_string).val.ToString()));


            res.pblock = pblock;

            return res;
        }
        /// <summary>
        /// Reads the invoke id, an A-XDR length giving the element count, then that many results,
        /// each with optional return parameters.
        /// </summary>
        private Action_Response_With_List readAction_Response_With_List()
        {
            Action_Response_With_List res = new Action_Response_With_List();

            res.invokeID_and_priority = new InvokeID_and_priority(reader.ReadByte());
            res.elementsCount = extractArrayLength();

            for (int i = 0; i < res.elementsCount; i++)
            {
                Action_Response_With_Optional_Data action_Response_With_Optional_Data = new Action_Response_With_Optional_Data();

                action_Response_With_Optional_Data.result = (Action_Result)reader.ReadByte();
                // A non-zero flag byte means return parameters follow; a zero flag leaves them
                // unset and moves to the next element.
                if (reader.ReadByte() != 0)
                {
                    action_Response_With_Optional_Data.return_parameters = (Get_Data_Result)reader.ReadByte();
                    switch (action_Response_With_Optional_Data.return_parameters)
                    {
                        case Get_Data_Result.DATA:
                            var datatag = (Data)reader.ReadByte();
                            action_Response_With_Optional_Data.DataTlv = new TLV_Reader(reader, datatag).readAxdr(datatag);
                            break;
                        case Get_Data_Result.DATA_ACCESS_RESULT:
                            action_Response_With_Optional_Data.DataAccessResult = (Data_Access_Result)reader.ReadByte();
                            break;
                        default:
                            // A return-parameter choice other than data or data-access-result
                            // stops parsing with an exception.
                            throw new ArgumentOutOfRangeException();
                    }
                }

                res.list_of_responses.Add(action_Response_With_Optional_Data);
            }

            return res;

        }

        //apdu 0xc7
        private XDLMS_APDU readAction_Response_Next_Pblock()
        {
            // Only the invoke id and a 32-bit block number follow the choice byte.
            Action_Response_Next_Pblock res = new Action_Response_Next_Pblock();
            res.invokeID_and_priority = new InvokeID_and_priority(reader.ReadByte());
            res.block_number = reader.ReadUInt32();

            return res;
        }

        /// <summary>
        /// Reads the invoke id and action result, then, if the next flag byte is non-zero, either a
        /// tagged data value or a single data-access-result byte.
        /// </summary>
        public Action_Response_Normal readAction_Response_Normal()
        {
            Action_Response_Normal res = new Action_Response_Normal();
            res.invokeID_and_priority = new InvokeID_and_priority(reader.ReadByte());
            res.single_response.result = (Action_Result)reader.ReadByte();
            try
            {
                if (reader.ReadByte() != 0)
                {
                    res.single_response.return_parameters = (Get_Data_Result)reader.ReadByte();
                    switch (res.single_response.return_parameters)
                    {
                        case Get_Data_Result.DATA:
                            var datatag = (Data)reader.ReadByte();
                            res.single_response.DataTlv = new TLV_Reader(reader, datatag).readAxdr(datatag);
                            break;
                        case Get_Data_Result.DATA_ACCESS_RESULT:
                            res.single_response.DataAccessResult = (Data_Access_Result)reader.ReadByte();
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
            }
            catch (Exception e)
            {
            }

            return res;
        }


        /// <summary>
        /// Reads the get-response choice byte and delegates; an unknown choice consumes the byte
        /// and returns an empty Get_Response.
        /// </summary>
        public Get_Response readGet_Response()
        {
            Get_Response responseStruct = new Get_Response();
            var tag = (GetResponse)reader.ReadByte();

            switch (tag)
            {
                case GetResponse.GET_RESPONSE_NORMAL:
                    return readGet_Response_Normal();
                case GetResponse.GET_RESPONSE_WITH_DATA_BLOCK:
                    return readGet_Response_With_DataBlock();
                case GetResponse.GET_RESPONSE_WITH_LIST:
                    return readGet_Response_With_List();
            }
            return responseStruct;
        }
        /// <summary>
        /// Reads the invoke id and element count, then per element a result byte followed by either
        /// a tagged data value or a data-access-result byte.
        /// </summary>
        private Get_Response_With_List readGet_Response_With_List()
        {
            Get_Response_With_List responseStruct = new Get_Response_With_List();
            responseStruct.invokeID_and_priority = new InvokeID_and_priority(reader.ReadByte());
            responseStruct.elementsCount = extractArrayLength();

            for (int i = 0; i < responseStruct.elementsCount; i++)
            {
                responseStruct.results.Add((Get_Data_Result)((int)reader.ReadByte()));
                if (responseStruct.results[i] == Get_Data_Result.DATA)
                {
                    var newD = (Data)reader.ReadByte();
                    responseStruct.dataTlvs.Add(new DataTLV { data = newD, tlv = new TLV_Reader(reader, newD).readAxdr(newD) });
                }

                // results holds one entry per element while dataTlvs and data_access_results grow
                // only for their own kind, so indexes differ: results [DATA, ACCESS, DATA] give
                // two dataTlvs and one access result.
                if (responseStruct.results[i] == Get_Data_Result.DATA_ACCESS_RESULT)
                {
                    responseStruct.data_access_results.Add((Data_Access_Result)((int)reader.ReadByte()));
                }
            }

            return responseStruct;

        }
        /// <summary>
        /// Reads the invoke id and the block header (a byte, a 32-bit number and a result-choice
        /// byte), then the payload chosen by that result byte.
        /// </summary>
        public Get_Response_With_Datablock readGet_Response_With_DataBlock()
        {

            try
            {
                var res = new Get_Response_With_Datablock();

                res.invokeID_and_priority = new InvokeID_and_priority(reader.ReadByte());
                res.result = new DataBlock_G(reader.ReadByte(), reader.ReadUInt32(), (Result)reader.ReadByte());

                switch (res.result.result)
                {
                    case Result.raw_data:
                        var rawDataResponse = readGet_Response_With_DataBlock___raw_data(res);
                        // The payload parsers return new objects, so the header already read is
                        // copied onto them before returning.
                        rawDataResponse.invokeID_and_priority = res.invokeID_and_priority;
                        rawDataResponse.result = res.result;
                        return rawDataResponse;

                    case Result.data_access_result:
                        var dataAccessResponse = readGet_Response_With_DataBlock___data_access_result(res);
                        dataAccessResponse.invokeID_and_priority = res.invokeID_and_priority;
                        dataAccessResponse.result = res.result;
                        return dataAccessResponse;

                }

                // A result choice other than raw data or data-access-result returns the
                // header-only object without reading a payload.
                return res;
            }
            catch (Exception e)
            {

                throw;
            }

        }
        /// <summary>
        /// The block payload is read as one A-XDR octet string; its value stays a hex string until
        /// the blocks are combined.
        /// </summary>
        private Get_Response_With_DataBlock___raw_data readGet_Response_With_DataBlock___raw_data(Get_Response_With_Datablock getResponseWithDataBlock)
        {
            Get_Response_With_DataBlock___raw_data res = new Get_Response_With_DataBlock___raw_data();

            res.tlv = new TLV_Reader(reader, Data.octet_string).readAxdr(Data.octet_string);

            return res;
        }
        /// <summary>
        /// The payload is a single data-access-result byte.
        /// </summary>
        private Get_Response_With_DataBlock___data_access_result readGet_Response_With_DataBlock___data_access_result(Get_Response_With_Datablock getResponseWithDataBlock)
        {
            Get_Response_With_DataBlock___data_access_result res = new Get_Response_With_DataBlock___data_access_result();
            res.data_access_result = (Data_Access_Result)reader.ReadByte();

            return res;
        }
        /// <summary>
        /// Reads the invoke id and a result choice byte, then either a tagged data value or a
        /// data-access-result byte, copying the header onto the returned subtype.
        /// </summary>
        public Get_Response_Normal readGet_Response_Normal()
        {
            Get_Response_Normal responseStruct = new Get_Response_Normal();
            responseStruct.invokeID_and_priority = new InvokeID_and_priority(reader.ReadByte());
            responseStruct.result = (Get_Data_Result)reader.ReadByte();

            switch (responseStruct.result)
            {
                case Get_Data_Result.DATA:
                    Get_Response_Normal___Data dataResponse = readGet_Response_Normal___DATA();
                    dataResponse.invokeID_and_priority = responseStruct.invokeID_and_priority;
                    dataResponse.result = responseStruct.result;
                    return dataResponse;

                case Get_Data_Result.DATA_ACCESS_RESULT:

                    Get_Response_Normal___Data_Access_Result dataAccessResponse = readGet_Response_Normal___Data_Access_Result();
                    dataAccessResponse.invokeID_and_priority = responseStruct.invokeID_and_priority;
                    dataAccessResponse.result = responseStruct.result;
                    return dataAccessResponse;


            }

            // Any other result byte returns the base object with only the header filled.
            return responseStruct;
        }
        private Get_Response_Normal___Data_Access_Result readGet_Response_Normal___Data_Access_Result()
        {
            Get_Response_Normal___Data_Access_Result res = new Get_Response_Normal___Data_Access_Result();
            res.data_access_result = (Data_Access_Result)reader.ReadByte();
            return res;
        }
        private Get_Response_Normal___Data readGet_Response_Normal___DATA()
        {
            Get_Response_Normal___Data res = new Get_Response_Normal___Data();
            // The first payload byte is the data type tag that drives the TLV decoding.
            res.data = (Data)reader.ReadByte();
            res.tlv = new TLV_Reader(reader, res.data).readAxdr(res.data);
            return res;
        }

        /// <summary>
        /// Reads the set-response choice byte and delegates; an unknown choice returns an empty
        /// Set_Response.
        /// </summary>
        public Set_Response readSet_Response()
        {
            Set_Response responseStruct = new Set_Response();
            var tag = (SetResponse)reader.ReadByte();

            switch (tag)
            {
                case SetResponse.SET_RESPONSE_NORMAL:
                    return readSet_Response_Normal();
                case SetResponse.SET_RESPONSE_DATABLOCK:
                    return readSet_Response_Datablock();
                case SetResponse.SET_RESPONSE_LAST_DATABLOCK:
                    return readSet_Response_Last_DataBlock();
                case SetResponse.SET_RESPONSE_LAST_DATABLOCK_WITH_LIST:
                    return readSet_Response_Last_DataBlock_With_List();
                case SetResponse.SET_RESPONSE_WITH_LIST:
                    return readSet_Response_With_List();
            }
            return responseStruct;
        }
        /// <summary>
        /// The body is two bytes: the invoke id, then the data-access result.
        /// </summary>
        public Set_Response_Normal readSet_Response_Normal()
        {
            Set_Response_Normal resp = new Set_Response_Normal();
            resp.invokeID_and_priority = new InvokeID_and_priority(reader.ReadByte());
            resp.result = (Data_Access_Result)reader.ReadByte();

            return resp;
        }
        /// <summary>
        /// After the invoke id and count, each element is exactly one data-access-result byte.
        /// </summary>
        public Set_Response_With_List readSet_Response_With_List()
        {
            Set_Response_With_List resp = new Set_Response_With_List();
            resp.invokeID_and_priority = new InvokeID_and_priority(reader.ReadByte());
            resp.elementsCount = extractArrayLength();

            for (int i = 0; i < resp.elementsCount; i++)
            {
                resp.result.Add((Data_Access_Result)((int)reader.ReadByte()));
            }



            return resp;
        }


        /// <summary>
        /// Only the invoke id and a 32-bit block number follow.
        /// </summary>
        public Set_Response_Datablock readSet_Response_Datablock()
        {
            Set_Response_Datablock resp = new Set_Response_Datablock();
            resp.invokeID_and_priority = new InvokeID_and_priority(reader.ReadByte());
            resp.block_number = reader.ReadUInt32();

            return resp;
        }
        public Set_Response_Last_DataBlock readSet_Response_Last_DataBlock()
        {
            Set_Response_Last_DataBlock resp = new Set_Response_Last_DataBlock();
            resp.invokeID_and_priority = new InvokeID_and_priority(reader.ReadByte());
            resp.result = (Data_Access_Result)reader.ReadByte();
            // The result byte comes before the block number, so the read order here must match
            // that layout.
            resp.block_number = reader.ReadUInt32();
            return resp;
        }
        public Set_Response_Last_Datablock_With_List readSet_Response_Last_DataBlock_With_List()
        {
            Set_Response_Last_Datablock_With_List resp = new Set_Response_Last_Datablock_With_List();
            resp.invokeID_and_priority = new InvokeID_and_priority(reader.ReadByte());
            resp.elementsCount = extractArrayLength();
            for (int i = 0; i < resp.elementsCount; i++)
            {
                resp.result.Add((Data_Access_Result)((int)reader.ReadByte()));
            }
            // The block number follows the whole list of results.
            resp.block_number = reader.ReadUInt32();

            return resp;
        }

        /// <summary>
        /// Parses the association response by fixed byte offsets up to offset 25, then walks
        /// optional elements by checking their tag byte and skipping tag, length and content. The
        /// elements must appear in the order checked here; one that is absent or out of order is
        /// passed over by the checks and the walk continues at the same position.
        /// </summary>
        public AARE_apdu readAARE_Apdu(List<byte> byteList)
        {
            AARE_apdu res = new AARE_apdu();

            // ----------------------APPLICATION CONTEXT NAME----------------------------------//
            res.ApplicationContextName = new ApplicationContextName(byteList[12]);
            // The context name, association result and diagnostic are single bytes read at fixed
            // positions 12, 17, 20 and 24, so the header before them must have exactly the layout
            // these offsets assume.
            res.AssociationResult = new CosemApdus.AcseApduChildren.AssociationResult(byteList[17]);
            res.ResultSourceDiagnostic = new ResultSourceDiagnostic(byteList[20], byteList[24]);
            int startIndex = 25;
            int skipLength = 0;
            if (byteList[startIndex] == 164) //RespondingAPTitle
            {
                // skipLength covers the tag and length bytes plus the content: for A4 0A 04 08
                // followed by 8 title bytes, skipLength is 12 and the title is the 8 bytes
                // starting at startIndex + 4.
                skipLength = byteList[startIndex + 1] + 2;
                res.RespondingApTitle = byteList.GetRange(startIndex + 4, byteList[startIndex + 3]);
                // Stores the responding title on the meter, where the global decryption paths
                // later read it.
                _meter.systemTitle = new SystemTitle(res.RespondingApTitle);
                startIndex += skipLength;
            }
            // An element with tag 136 is stepped over without being stored.
            if (byteList[startIndex] == 136)
            {
                skipLength = byteList[startIndex + 1] + 2;
                startIndex += skipLength;
            };
            if (byteList[startIndex] == 137) //MechNoLoco
            {

                skipLength = byteList[startIndex + 1] + 2;
                // The mechanism name is taken from the last byte of this element (startIndex +
                // skipLength - 1).
                res.MechanismName = new MechanismName(byteList[startIndex + skipLength - 1]);
                startIndex += skipLength;
            };
            if (byteList[startIndex] == 170) //AuthenticationValue
            {

                skipLength = byteList[startIndex + 1] + 2;
                // As with the title, the value starts 4 bytes into the element, with its length in
                // the byte at startIndex + 3.
                res.AuthenticationValue = new AuthenticationValue(byteList.GetRange(startIndex + 4, byteList[startIndex + 3]));
                startIndex += skipLength;
            }
            // ----------------------USER INFORMATION -----------------------//

            res.UserInformation = readAARE_UserInformation(byteList.GetRange(startIndex, byteList[startIndex + 1] + 2));
            return res;
        }
        /// <summary>
        /// Receives the user-information element including its own tag and length; the inner APDU
        /// tag sits at offset 4 and its length at offset 3, so the slice from offset 4 with that
        /// length is the inner APDU. Tags other than those handled give null.
        /// </summary>
        public UserInformationAARE readAARE_UserInformation(List<byte> bytes)
        {
            switch ((APDU_TAG)bytes[4])
            {
                case APDU_TAG.initiateResponse:
                    return new UserInformationAARE(InitiateResponse.FillByBytes(bytes.GetRange(4, bytes[3])));
                case APDU_TAG.glo_initiateResponse:

                    // A ciphered initiate response is decrypted with the same global keys and
                    // stored system title as read_APDU's global path, then decoded as a plain
                    // initiate response.
                    List<byte> decipheredBytes = AES_GCM_Decryption_Manager.DecryptServiceSpecificGlo(bytes.GetRange(4, bytes[3]), new List<GlobalKey> { _meter.meterInfo.EK_GlobalUnicast, _meter.meterInfo.EK_GlobalBroadcast }, _meter.meterInfo.AK_GlobalUnicast, _meter.systemTitle.sysT);
                    return new UserInformationAARE(InitiateResponse.FillByBytes(decipheredBytes));
                case APDU_TAG.ded_initiateResponse:

                    // The dedicated ciphered variant returns null without decoding anything.
                    return null;
                case APDU_TAG.confirmedServiceError:
                    return new UserInformationAARE(ConfirmedServiceError.FillByBytes(bytes.GetRange(4, bytes[3])));
            }
            return null;
        }

        /// <summary>
        /// Works on the value already extracted by the BER decoder, so the outer tag and length are
        /// gone and the inner APDU tag sits at offset 2 with its length at offset 1, two bytes
        /// earlier than in readAARE_UserInformation.
        /// </summary>
        public UserInformationAARE readRLRE_UserInformation(List<byte> bytes)
        {
            switch ((APDU_TAG)bytes[2])
            {
                case APDU_TAG.initiateResponse:
                    return new UserInformationAARE(InitiateResponse.FillByBytes(bytes.GetRange(2, bytes[1])));
                case APDU_TAG.glo_initiateResponse:

                    List<byte> decipheredBytes = AES_GCM_Decryption_Manager.DecryptServiceSpecificGlo(bytes.GetRange(2, bytes[1]), new List<GlobalKey> { _meter.meterInfo.EK_GlobalUnicast, _meter.meterInfo.EK_GlobalBroadcast }, _meter.meterInfo.AK_GlobalUnicast, _meter.systemTitle.sysT);
                    return new UserInformationAARE(InitiateResponse.FillByBytes(decipheredBytes));
                case APDU_TAG.ded_initiateResponse:
                    return null;
                case APDU_TAG.confirmedServiceError:
                    return new UserInformationAARE(ConfirmedServiceError.FillByBytes(bytes.GetRange(2, bytes[1])));
            }
            return null;
        }


        /// <summary>
        /// Decodes an A-XDR length at the cursor. If bit 7 is clear the byte itself is the length
        /// (0 to 127). Otherwise its low 7 bits give how many big-endian length bytes follow.
        /// </summary>
        private uint extractArrayLength()
        {

            try
            {
                //length 1 byte
                byte length1Byte = reader.ReadByte();

                //5.13.2.12 Axdr_LengthParser 

                if (Utility.TestBit(length1Byte, 7))
                {
                    // After clearing bit 7 the value is the count of following length bytes, e.g.
                    // 0x82 becomes 2.
                    length1Byte = Utility.ClearBit(length1Byte, 7);
                    byte[] lengthBytes = new byte[4];
                    switch (length1Byte)
                    {
                        //length takes one byte
                        case 0x01:
                            lengthBytes = reader.ReadBytes(1);
                            return lengthBytes[0];
                        case 0x02:
                            lengthBytes = reader.ReadBytes(2);
                            Array.Reverse(lengthBytes);
                            // Bytes are reversed because BitConverter reads in machine order; for
                            // 0x82 01 2C the result is 0x012C = 300 on a little-endian machine.
                            return BitConverter.ToUInt16(lengthBytes, 0);
                        case 0x03:
                            lengthBytes = reader.ReadBytes(3);
                            // Three bytes are combined by shifting, e.g. 01 00 00 gives 65536.
                            return (uint)((lengthBytes[0] << 16) | (lengthBytes[1] << 8) | lengthBytes[2]);
                        case 0x04:
                            lengthBytes = reader.ReadBytes(4);
                            Array.Reverse(lengthBytes);
                            return BitConverter.ToUInt32(lengthBytes, 0);

                        default:
                            // A byte count of 0 or more than 4 yields 0, so the caller reads no
                            // elements.
                            return 0;

                    }
                }
                //short form
                else
                {
                    return length1Byte;
                }

            }
            catch (Exception e)
            {
                // Any read failure, such as reaching the end of the stream, also yields 0.
                return 0;
            }

        }

        /// <summary>
        /// Combine Response APDU and with request tag get an APDU with results few and appended data
        /// </summary>
        /// <param name="apduStructs"> list of APDU to be made into one apdu with tag responsetag</param>
        /// <param name="reqTag">request apdu tag to see if responses are cosem-open and close request</param>
        /// <returns>combined apdu</returns>
        public Get_Response_With_Datablock Combine_Get_Response_With_DataBlock(List<XDLMS_APDU> apduStructs, TAG reqTag)
        {
            try
            {

                // The kind of the last block decides the result, so an empty list throws on the
                // index and the catch rethrows it.
                switch (apduStructs[apduStructs.Count - 1].tag)
                {
                    case TAG.Get_Response_With_DataBlock___raw_data:
                        var res = new Get_Response_With_DataBlock___raw_data();
                        var listbyte = new List<byte>();
                        // Every block is cast to the raw-data type, so all blocks in the list must
                        // be of that type; their hex payloads are concatenated in list order into
                        // one byte sequence.
                        foreach (Get_Response_With_DataBlock___raw_data block in apduStructs)
                        {
                            listbyte.AddRange(Utility.FillBytesByHexString((string)block.tlv.val));

                        }
                        var ms = new MemoryStream(listbyte.ToArray());
                        // Replaces this instance's reader with one over the joined bytes, so later
                        // read calls on this object read the combined data, not the original
                        // stream.
                        reader = new BigEndianReader(ms);

                        // The request type decides the layout: a normal get yields one tagged data
                        // value, a get-with-list yields a count followed by per-element results,
                        // read the same way as readGet_Response_With_List.
                        if (reqTag == TAG.Get_Request_Normal)
                        {
                            var datatag = (Data)reader.ReadByte();
                            res.tlv = new TLV_Reader(reader, datatag).readAxdr(datatag);
                        }
                        else if (reqTag == TAG.Get_Request_With_List)
                        {
                            res.results = new List<Get_Data_Result>();
                            res.dataTlvs = new List<DataTLV>();
                            res.data_access_results = new List<Data_Access_Result>();
                            uint elementsCount = extractArrayLength();

                            for (int i = 0; i < elementsCount; i++)
                            {
                                res.results.Add((Get_Data_Result)((int)reader.ReadByte()));
                                if (res.results[i] == Get_Data_Result.DATA)
                                {
                                    var newD = (Data)reader.ReadByte();
                                    res.dataTlvs.Add(new DataTLV { data = newD, tlv = new TLV_Reader(reader, newD).readAxdr(newD) });
                                }

                                if (res.results[i] == Get_Data_Result.DATA_ACCESS_RESULT)
                                {
                                    res.data_access_results.Add((Data_Access_Result)((int)reader.ReadByte()));
                                }
                            }
                        }
                        else
                        {
                            // Any other request type returns null without building a result.
                            return null;
                        }

                        return res;



                    case TAG.Get_Response_With_DataBlock___data_access_result:
                        var dDataAccessResult = new Get_Response_With_DataBlock___data_access_result();
                        // When the last block is a data-access failure, only that last block's
                        // access result is returned and earlier blocks are dropped.
                        dDataAccessResult.data_access_result = ((Get_Response_With_DataBlock___data_access_result)apduStructs[apduStructs.Count - 1]).data_access_result;
                        return dDataAccessResult;

                }

                // Any other kind of last block returns an empty datablock response.
                return new Get_Response_With_Datablock();
            }
            catch (Exception e)
            {
                throw;
            }

        }



        /// <summary>
        /// Joins the raw bytes of every pblock in list order into one Action_Response_With_Pblock
        /// when the last entry is a pblock response; otherwise it throws.
        /// </summary>
        public Action_Response_With_Pblock CombineActionResponseBlocks(List<XDLMS_APDU> apduStructs, TAG reqTag)
        {
            try
            {
                if (apduStructs[apduStructs.Count - 1].tag == TAG.Action_Response_With_Pblock)
                {
                    var res = new Action_Response_With_Pblock();

                    var raw = new List<byte>();
                    // Each entry is cast to the pblock type, so every element must be one.
                    foreach (Action_Response_With_Pblock newblock in apduStructs)
                    {
                        raw.AddRange(newblock.pblock.raw_data);
                    }


                    res.pblock.raw_data = raw;

                    return res;
                }
                else
                {
                    throw (new Exception("tag in action response problem"));
                }
            }
            catch (Exception e)
            {
                // Any failure inside, including the tag check above, an empty list or a failed
                // cast, is replaced by this generic exception, so callers see only this message.
                throw new Exception("Action Response problem");
            }

        }
    }
}
