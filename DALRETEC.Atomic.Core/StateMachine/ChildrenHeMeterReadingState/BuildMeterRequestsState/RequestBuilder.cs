/*
 * Turns the readings of one meter into queued MeterRequest objects, each wrapping an xDLMS Get,
 * Set or Action APDU, with the APDU kind fixed by the TAG given at construction. The constructor
 * copies the MDM request id, meter name and selective-access flag from the found-meter state.
 * BuildRequest then sends every call to one private builder. The "Normal" builders emit one
 * request per reading, while the "With_List" builders pack every reading that converted into a
 * single request. A reading that throws while being converted is reported through
 * state.readingError and left out, and the remaining readings still go through.
 */
using Contracts;
using DALRETEC.Atomic.Core.CosemApdus;
using DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses;
using DALRETEC.Atomic.Core.HeadEndModels;
using DALRETEC.Atomic.Core.Queues.Meters;
using ParsersAndDecoders;
using System;
using System.Collections.Generic;
using System.Linq;
using Range_descriptor = DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses.Range_descriptor;
using Entry_Descriptor = DALRETEC.Atomic.Core.CosemApdus.CosemApduBaseClasses.Entry_Descriptor;

namespace DALRETEC.Atomic.Core.StateMachine.ChildrenHeMeterReadingState.BuildMeterRequestsState
{
    /// <summary>
    /// Holds no per-call state beyond the values read in the constructor, so one instance can build
    /// several batches for the same meter and request tag.
    /// </summary>
    public class RequestBuilder
    {
        /// <summary>
        /// Kept after construction so conversion failures can be reported back to the state that
        /// owns the readings.
        /// </summary>
        private DlmsStateFoundMeter state;
        /// <summary>
        /// Fixes which APDU family every BuildRequest call produces for this instance.
        /// </summary>
        private TAG tag;
        bool async;
        Guid RequestId;
        String meterName;
        /// <summary>
        /// Copied from the meter parent; only the Get_Request_Normal builder reads it, to choose
        /// between the selective and non-selective APDU class.
        /// </summary>
        bool isSelectiveAccessEnabled;

        /// <summary>
        /// Reads the meter name through state.hemeterReadings.ameterReadings.Meter, so a null
        /// anywhere on that path throws here, before any request is built. These values are read
        /// once, so later changes to the state do not reach requests built afterward.
        /// </summary>
        public RequestBuilder(DlmsStateFoundMeter state, TAG tag)
        {
            this.state = state;
            this.tag = tag;
            this.async = state.asyncFlag;
            RequestId = state.hemeterReadings.RequestId;
            meterName = state.hemeterReadings.ameterReadings.Meter.Name;
            isSelectiveAccessEnabled = state.meterParent.selectiveAccessIsEnabled;
        }

        /// <summary>
        /// Every list builder is called with 1 for its count argument. The caller gets an empty
        /// list when every reading of a Normal tag fails. A list tag always gives a list with
        /// exactly one request.
        /// </summary>
        public List<MeterRequest> BuildRequest(List<Reading> readings)
        {
            switch (this.tag)
            {
                case TAG.Get_Request_Normal:
                    {
                        return Build_Get_Request_Normal(readings);
                    }
                case TAG.Get_Request_With_List:
                    {
                        return Build_Get_Request_With_List(readings, 1);
                    }

                case TAG.Set_Request_Normal:
                    {
                        return Build_Set_Request_Normal(readings);
                    }
                case TAG.Set_Request_With_List:
                    {
                        return Build_Set_Request_With_List(readings, 1);
                    }
                case TAG.Action_Request_Normal:
                    {
                        return Build_Action_Request_Normal(readings);
                    }
                case TAG.Action_Request_With_List:
                    {
                        return Build_Action_Request_With_List(readings, 1);
                    }
                default:
                    // Any other TAG value, such as a response tag, ends the call here with nothing
                    // built and no reading reported as failed.
                    throw new System.Exception("Request Type is Unknown");
            }
        }

        /// <summary>
        /// Each reading becomes its own request carrying its own priority and a one-element
        /// Readings list, so three readings give three APDUs and three turn ids.
        /// </summary>
        private List<MeterRequest> Build_Get_Request_Normal(List<Reading> readings)
        {
            List<MeterRequest> meterRequests = new List<MeterRequest>();

            foreach (Reading reading in readings)
            {
                try
                {
                    // Every request is built as CONFIRMED; only the priority comes from the
                    // reading.
                    InvokeID_and_priority invokeID_And_Priority = new InvokeID_and_priority(Service_class.CONFIRMED, reading.priority);
                    Cosem_Attribute_Descriptor cosem_Attribute_Descriptor = new Cosem_Attribute_Descriptor(reading.capture_Definition.class_id, reading.capture_Definition.logical_name, reading.capture_Definition.attributeOrMethod_index);
                    Range_descriptor range_Descriptor = Range_descriptor.createRange_descriptor(reading.range_Descriptor);
                    Entry_Descriptor entry_Descriptor = Entry_Descriptor.createEntry_descriptor(reading.entry_Descriptor);
                    CosemApdus.XdlmsApduChildren.Get_Request_Normal request;

                    // Both APDU classes get the same range and entry descriptors; the flag only
                    // picks which of the two classes is built.
                    if (!isSelectiveAccessEnabled)
                        request = new CosemApdus.XdlmsApduChildren.Get_Request_Normal_NonSelective(invokeID_And_Priority, cosem_Attribute_Descriptor, range_Descriptor, entry_Descriptor);
                    else
                        request = new CosemApdus.XdlmsApduChildren.Get_Request_Normal(invokeID_And_Priority, cosem_Attribute_Descriptor, range_Descriptor, entry_Descriptor);

                    // TurnId is -1 for HIGH priority, and the manager's turn counter for this
                    // meter is not advanced. Any other priority draws the next turn id from the
                    // shared MeterRequestManager singleton. A HIGH and a LOW reading therefore
                    // give turn ids -1 and the next counter value.
                    meterRequests.Add(new MeterRequest()
                    {
                        Id = Guid.NewGuid(),
                        MdmRequestId = RequestId,
                        MeterName = meterName,
                        Request = request,
                        RequestCreatedDateTime = DateTime.Now,
                        TurnId = invokeID_And_Priority.priority == Contracts.Enums.Priority.HIGH ? -1 : MeterRequestManager.Instance.GenerateNextTurnId(meterName),
                        RequestTag = TAG.Get_Request_Normal,
                        Readings = new List<Reading>() { reading }
                    });
                }
                catch (Exception e)
                {
                    // The exception text goes into the reading's quality with the MDM
                    // values/structures error code, and the loop moves on to the next reading.
                    state.readingError(reading, new ReadingQuality(Errors.MDM_VALUES_OR_STRUCTURES_ERROR, e.Message,SystemIdentifierCode.DALRETEC));
                }
            }
            return meterRequests;
        }

        /// <summary>
        /// All readings share one APDU, so a batch of five readings where one descriptor throws
        /// gives one request with four descriptors and four readings.
        /// </summary>
        private List<MeterRequest> Build_Get_Request_With_List(List<Reading> readings, int numberOfBuildMeterRequest = 1)
        {
            List<MeterRequest> meterRequests = new List<MeterRequest>();
            List<Cosem_Attribute_Descriptor_With_Selection> cosem_Attribute_Descriptors = new List<Cosem_Attribute_Descriptor_With_Selection>();
            // Priority comes only from the first reading and applies to the whole batch. It is
            // read outside the try, so an empty list throws here instead of being reported per
            // reading.
            InvokeID_and_priority invokeID_And_Priority = new InvokeID_and_priority(Service_class.CONFIRMED, readings[0].priority);
            List<Reading> monitoredReadings = new List<Reading>();
            foreach (Reading reading in readings)
            {
                try
                {
                    // The attribute descriptor comes from the factory on capture_Definition here,
                    // while the Normal builders call the constructor with its three fields.
                    Cosem_Attribute_Descriptor cosem_Attribute_Descriptor = Cosem_Attribute_Descriptor.createCosem_Attribute_Descriptor(reading.capture_Definition);
                    Range_descriptor range_Descriptor = Range_descriptor.createRange_descriptor(reading.range_Descriptor);
                    Entry_Descriptor entry_Descriptor = Entry_Descriptor.createEntry_descriptor(reading.entry_Descriptor);

                    cosem_Attribute_Descriptors.Add(new Cosem_Attribute_Descriptor_With_Selection(cosem_Attribute_Descriptor, range_Descriptor, entry_Descriptor));

                    // A reading is added only after its descriptor is stored, so Readings stays
                    // aligned by position with the descriptors in the APDU.
                    monitoredReadings.Add(reading);
                }
                catch (Exception e)
                {
                    state.readingError(reading, new ReadingQuality(Errors.MDM_VALUES_OR_STRUCTURES_ERROR, e.Message, SystemIdentifierCode.DALRETEC));
                }
            }

            // Built even when every reading failed, in which case the APDU carries empty
            // descriptor and reading lists.
            meterRequests.Add(new MeterRequest()
            {
                Id = Guid.NewGuid(),
                MdmRequestId = RequestId,
                MeterName = meterName,
                Request = new CosemApdus.XdlmsApduChildren.Get_Request_With_List(invokeID_And_Priority, cosem_Attribute_Descriptors),
                RequestCreatedDateTime = DateTime.Now,
                TurnId = invokeID_And_Priority.priority == Contracts.Enums.Priority.HIGH ? -1 : MeterRequestManager.Instance.GenerateNextTurnId(meterName),
                RequestTag = TAG.Get_Request_With_List,
                Readings = monitoredReadings
            });
            return meterRequests;
        }

        /// <summary>
        /// Each reading becomes one Set APDU carrying the value to write, together with the same
        /// selection descriptors as a Get.
        /// </summary>
        private List<MeterRequest> Build_Set_Request_Normal(List<Reading> readings)
        {
            List<MeterRequest> meterRequests = new List<MeterRequest>();
            foreach (Reading reading in readings)
            {
                try
                {
                    InvokeID_and_priority invokeID_And_Priority = new InvokeID_and_priority(Service_class.CONFIRMED, reading.priority);
                    Cosem_Attribute_Descriptor cosem_Attribute_Descriptor = new Cosem_Attribute_Descriptor(reading.capture_Definition.class_id, reading.capture_Definition.logical_name, reading.capture_Definition.attributeOrMethod_index);
                    Range_descriptor range_Descriptor = Range_descriptor.createRange_descriptor(reading.range_Descriptor);
                    Entry_Descriptor entry_Descriptor = Entry_Descriptor.createEntry_descriptor(reading.entry_Descriptor);
                    TLV tLV;

                    // A ready TLV is used only when SetTLV is true and ValueTLV is present.
                    // Otherwise the XML text in Value is parsed and only its first TLV is kept. An
                    // empty parse result makes First throw, and the catch below reports the
                    // reading.
                    if (reading.SetTLV && reading.ValueTLV != null)
                        tLV = reading.ValueTLV;
                    else
                        tLV = XmlParserToTlv.FillTLVsByXmlString(reading.Value).First();

                    // The TLV's own Type is passed separately as the data type of the value being
                    // written.
                    CosemApdus.XdlmsApduChildren.Set_Request_Normal setRequest = new CosemApdus.XdlmsApduChildren.Set_Request_Normal(invokeID_And_Priority, cosem_Attribute_Descriptor, tLV.Type, tLV, range_Descriptor, entry_Descriptor);

                    meterRequests.Add(new MeterRequest()
                    {
                        Id = Guid.NewGuid(),
                        MdmRequestId = RequestId,
                        MeterName = meterName,
                        Request = setRequest,
                        RequestCreatedDateTime = DateTime.Now,
                        TurnId = invokeID_And_Priority.priority == Contracts.Enums.Priority.HIGH ? -1 : MeterRequestManager.Instance.GenerateNextTurnId(meterName),
                        RequestTag = TAG.Set_Request_Normal,
                        Readings = new List<Reading>() { reading }
                    });
                }
                catch (Exception e)
                {
                    // A parse or descriptor failure drops only this reading; its Set is never
                    // sent.
                    state.readingError(reading, new ReadingQuality(Errors.MDM_VALUES_OR_STRUCTURES_ERROR, e.Message, SystemIdentifierCode.DALRETEC));

                }
            }
            return meterRequests;
        }

        /// <summary>
        /// Three lists are built side by side, holding values, descriptors and readings. An entry
        /// lands in all three or in none, so index i in each refers to the same reading.
        /// </summary>
        private List<MeterRequest> Build_Set_Request_With_List(List<Reading> readings, int numberOfBuildMeterRequest = 1)
        {
            List<MeterRequest> requests = new List<MeterRequest>();
            // As with the Get list, one priority from readings[0] covers the whole batch, and an
            // empty input throws outside the per-reading try.
            InvokeID_and_priority invokeID_And_Priority = new InvokeID_and_priority(Service_class.CONFIRMED, readings[0].priority);
            List<Cosem_Attribute_Descriptor_With_Selection> cosem_Attribute_Descriptors = new List<Cosem_Attribute_Descriptor_With_Selection>();
            List<TLV> tLVs = new List<TLV>();
            List<Reading> choiceReadings = new List<Reading>();

            foreach (Reading reading in readings)
            {
                try
                {
                    Cosem_Attribute_Descriptor cosem_Attribute_Descriptor = Cosem_Attribute_Descriptor.createCosem_Attribute_Descriptor(reading.capture_Definition);
                    Range_descriptor range_Descriptor = Range_descriptor.createRange_descriptor(reading.range_Descriptor);
                    Entry_Descriptor entry_Descriptor = Entry_Descriptor.createEntry_descriptor(reading.entry_Descriptor);

                    // The descriptor is added after its value, so a parse failure here leaves
                    // neither in the request and the two lists stay paired by position.
                    if (reading.SetTLV && reading.ValueTLV != null)
                        tLVs.Add(reading.ValueTLV);
                    else
                        tLVs.Add(XmlParserToTlv.FillTLVsByXmlString(reading.Value).First());

                    cosem_Attribute_Descriptors.Add(new Cosem_Attribute_Descriptor_With_Selection(cosem_Attribute_Descriptor, range_Descriptor, entry_Descriptor));
                    choiceReadings.Add(reading);
                }
                catch (Exception e)
                {
                    state.readingError(reading, new ReadingQuality(Errors.MDM_VALUES_OR_STRUCTURES_ERROR, e.Message, SystemIdentifierCode.DALRETEC));
                }
            }

            // A single Set-with-list APDU pairs each descriptor with the TLV at the same index.
            requests.Add(new MeterRequest()
            {
                Id = Guid.NewGuid(),
                MdmRequestId = RequestId,
                MeterName = meterName,
                Request = new CosemApdus.XdlmsApduChildren.Set_Request_With_List(invokeID_And_Priority, cosem_Attribute_Descriptors, tLVs),
                RequestCreatedDateTime = DateTime.Now,
                TurnId = invokeID_And_Priority.priority == Contracts.Enums.Priority.HIGH ? -1 : MeterRequestManager.Instance.GenerateNextTurnId(meterName),
                RequestTag = TAG.Set_Request_With_List,
                Readings = choiceReadings
            });
            return requests;
        }

        /// <summary>
        /// Each reading becomes one method invocation. There are no range or entry descriptors,
        /// since an Action takes a method descriptor and a parameter.
        /// </summary>
        private List<MeterRequest> Build_Action_Request_Normal(List<Reading> readings)
        {
            List<MeterRequest> requests = new List<MeterRequest>();
            foreach (Reading reading in readings)
            {
                try
                {
                    InvokeID_and_priority invokeID_And_Priority = new InvokeID_and_priority(Service_class.CONFIRMED, reading.priority);
                    // attributeOrMethod_index is read here as a method index, because the
                    // descriptor is a method descriptor.
                    Cosem_Method_Descriptor cosem_Attribute_Descriptor = new Cosem_Method_Descriptor(reading.capture_Definition.class_id, reading.capture_Definition.logical_name, reading.capture_Definition.attributeOrMethod_index);
                    TLV tLV;
                    // The null-conditional ?.First() means a null parse result gives a null
                    // parameter instead of an exception, so the Action is still built and queued.
                    // An empty but non-null result still throws in First.
                    if (reading.SetTLV && reading.ValueTLV != null)
                        tLV = reading.ValueTLV;
                    else
                        tLV = XmlParserToTlv.FillTLVsByXmlString(reading.Value)?.First();

                    // The parameter TLV, which may be null as noted above, is passed as-is; no
                    // separate data type argument is given, unlike the Set.
                    CosemApdus.XdlmsApduChildren.Action_Request_Normal Request = new CosemApdus.XdlmsApduChildren.Action_Request_Normal(invokeID_And_Priority, cosem_Attribute_Descriptor, tLV);

                    requests.Add(new MeterRequest()
                    {
                        Id = Guid.NewGuid(),
                        MdmRequestId = RequestId,
                        MeterName = meterName,
                        Request = Request,
                        RequestCreatedDateTime = DateTime.Now,
                        TurnId = invokeID_And_Priority.priority == Contracts.Enums.Priority.HIGH ? -1 : MeterRequestManager.Instance.GenerateNextTurnId(meterName),
                        RequestTag = TAG.Action_Request_Normal,
                        Readings = new List<Reading>() { reading }
                    });
                }
                catch (Exception e)
                {
                    state.readingError(reading, new ReadingQuality(Errors.MDM_VALUES_OR_STRUCTURES_ERROR, e.Message, SystemIdentifierCode.DALRETEC));

                }
            }
            return requests;
        }

        /// <summary>
        /// Works like the Set list builder but pairs method descriptors with parameter TLVs, with
        /// no selection descriptors.
        /// </summary>
        private List<MeterRequest> Build_Action_Request_With_List(List<Reading> readings, int numberOfBuildMeterRequest = 1)
        {
            List<MeterRequest> requests = new List<MeterRequest>();
            InvokeID_and_priority invokeID_And_Priority = new InvokeID_and_priority(Service_class.CONFIRMED, readings[0].priority);
            List<Cosem_Method_Descriptor> cosem_Method_Descriptors = new List<Cosem_Method_Descriptor>();
            List<TLV> tLVs = new List<TLV>();
            List<Reading> choiceReadings = new List<Reading>();

            foreach (Reading reading in readings)
            {
                try
                {
                    // Built with the constructor before the TLV step, but it is kept only when
                    // that step succeeds.
                    Cosem_Method_Descriptor cosem_Method_Descriptor = new Cosem_Method_Descriptor(reading.capture_Definition.class_id, reading.capture_Definition.logical_name, reading.capture_Definition.attributeOrMethod_index);

                    // The method descriptor is added after the TLV; if the TLV step throws,
                    // neither is in the lists while the reading is reported as failed.
                    if (reading.SetTLV && reading.ValueTLV != null)
                        tLVs.Add(reading.ValueTLV);
                    else
                        tLVs.Add(XmlParserToTlv.FillTLVsByXmlString(reading.Value).First());

                    cosem_Method_Descriptors.Add(cosem_Method_Descriptor);
                    choiceReadings.Add(reading);
                }
                catch (Exception e)
                {
                    state.readingError(reading, new ReadingQuality(Errors.MDM_VALUES_OR_STRUCTURES_ERROR, e.Message, SystemIdentifierCode.DALRETEC));
                }

            }
            // One Action-with-list APDU whose descriptor and TLV lists match index for index, with
            // the batch priority from the first reading. The APDU is built even if no reading
            // succeeded.
            requests.Add(new MeterRequest()
            {
                Id = Guid.NewGuid(),
                MdmRequestId = RequestId,
                MeterName = meterName,
                Request = new CosemApdus.XdlmsApduChildren.Action_Request_With_List(invokeID_And_Priority, cosem_Method_Descriptors, tLVs),
                RequestCreatedDateTime = DateTime.Now,
                TurnId = invokeID_And_Priority.priority == Contracts.Enums.Priority.HIGH ? -1 : MeterRequestManager.Instance.GenerateNextTurnId(meterName),
                RequestTag = TAG.Action_Request_With_List,
                Readings = choiceReadings,
            });
            // Always one element here, whatever the input size, as long as readings was not empty.
            return requests;
        }
    }
}
