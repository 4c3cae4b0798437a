/*
 * Builds a tariff script table, writes it to a meter, and reads one back. set turns a list of
 * ScriptAction entries into a ScriptTable through MakeScriptTable, encodes it as TLV and writes it
 * in one Set to the passive scripts attribute. It returns false and logs when the meter rejects
 * the write or any exception occurs. Each ScriptAction becomes one script whose actions write the
 * disconnect-control state or an active mask on the energy or maximum-demand register-activation
 * objects. getReading builds a request for the active or passive scripts, and fillByReading
 * decodes the answer or keeps the reading qualities.
 */
using Contracts;
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Core;
using DALRETEC.Atomic.Core.Classes.Class6_Objects;
using DALRETEC.Atomic.Core.Classes.Class70_Objects;
using DALRETEC.Atomic.Core.Model.BlueBookModels.ScriptTable;
using DALRETEC.Atomic.Core.Services;
using DALRETEC.Atomic.Tariff.Models;
using DALRETEC.Atomic.Tariff.ScriptTableFactoriesAndAbstraction;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using static DALRETEC.Atomic.Core.Model.BlueBookModels.ScriptTable.ActionSpecification;

namespace DALRETEC.Atomic.Tariff.Phases.TarrifsPhase
{
    public class ScriptTablePhase
    {
        private TariffResultLogger.ITariffLogger _iTariffLogger;
        public ScriptTablePhase(TariffResultLogger.ITariffLogger iTariffLogger)
        {
            _iTariffLogger = iTariffLogger;
        }

        /// <summary>
        /// Returns true only when the meter accepts the whole table in its single write; scripts
        /// are not written one by one.
        /// </summary>
        public async Task<bool> set(Meter meter, IList<ScriptAction> scriptList, Guid requestId)
        {
            //IList<ScriptAction> scriptList: this is a list of scriptIndicators And it's corresponding rateCodes, where:
            //scriptIndicator -> 8 to connect,   9 to disconnect
            //rateCode to connect/disconnect depending on scriptIndicator: 
            //8 will have "Connect", 
            //9 will have "Disconnect"
            try
            {
                // MakeScriptTable rethrows its errors, so a null list or a null entry lands in the
                // catch below and yields false.
                ScriptTable scriptTable = MakeScriptTable(scriptList);

                //Build capture_definitions pointing to the Object Attributes 
                Capture_Definition CD_ScriptTable = new Capture_Definition
                {
                    class_id = MeterObjectsInformation.COSEM_TARIFFICATION_SCRIPT_TABLE_PASSIVE_SCRIPTS.class_id,
                    attributeOrMethod_index = MeterObjectsInformation.COSEM_TARIFFICATION_SCRIPT_TABLE_PASSIVE_SCRIPTS.attribute_id,
                    logical_name = MeterObjectsInformation.COSEM_TARIFFICATION_SCRIPT_TABLE_PASSIVE_SCRIPTS.instance_id
                };

                // Encodes the whole table. An empty scriptList gives a table with no scripts, and
                // that table is still written.
                TLV scriptTableTLV = scriptTable.toTLV();

                //Pass capture_definitions to SingleGetSetAction for SET
                Reading reading = await BasicServices.SingleGetSetAction(meter, new Reading { capture_Definition = CD_ScriptTable, ValueTLV = scriptTableTLV }, BasicServices.GetSetAction.Set);

                // This labels the last quality entry of this Set. The Reading must hold at least
                // one entry, or the index throws and the catch returns false.
                reading.LatestReadingQualities[reading.LatestReadingQualities.Count - 1].AdditionalComment = "Setting Script Table ";

                bool res = ResultChecker.SingleCheckSuccess(reading);

                if (!res)
                {
                    _iTariffLogger.log(reading.LatestReadingQualities, " ScriptTablePhase Setting Failed");
                }

                return res;


            }
            catch (Exception)
            {

                // The exception itself is dropped and only a fixed message is logged, unlike the
                // rejected-Set path, which logs the qualities.
                _iTariffLogger.log(false, " ScriptTablePhase Setting Failed");

                return false;
            }


        }

        /// <summary>
        /// Builds one Script per ScriptAction, in list order, and appends actions in a fixed order:
        /// the reserved connect/disconnect write, the energy mask, the maximum-demand mask, then
        /// the rate-code connect/disconnect write. Example: an entry with ActiveEnergyRateCode
        /// "0F", no demand code and ConnectDisconnectRateCode "connect" yields two actions. The
        /// first writes the energy activeMask with length 2, and the second writes controlState as
        /// byte 1.
        /// </summary>
        private static ScriptTable MakeScriptTable(IList<ScriptAction> scriptList)
        {
            List<Script> scriptList_ = new List<Script>();
            try
            {

                // These objects only supply class ids, logical names, attribute indexes and data
                // types. One instance of each is shared by all scripts.
                DisconnectControlObject disconnectControl = new DisconnectControlObject();
                RegisterActivation_Energy_Object AciveEnergyRegisterActivation = new RegisterActivation_Energy_Object();
                RegisterActivation_MaximimDemand_Object MaxDemandRegisterActivation = new RegisterActivation_MaximimDemand_Object();

                foreach (ScriptAction mScriptAction in scriptList)
                {

                    // Starts with an empty action list. The actions gathered below are added in
                    // one AddRange at the end.
                    Script Script = new Script
                    {
                        actions = new List<ActionSpecification> { }
                    };

                    List<ActionSpecification> actionSpecification_List = new List<ActionSpecification>();

                    //SetConnectDisconnectScript
                    if (mScriptAction.ScriptIdentifier.Equals(HasScriptTable.RESERVED_CONNECT_SCRIPT_FID2))
                    {
                        ActionSpecification actionSpecification_ = new ActionSpecification
                        {

                            service_id = ServiceId.WriteAttribute,
                            class_id = disconnectControl.classId,
                            logical_name = disconnectControl.instanceId,
                            index = disconnectControl.controlState.attribute
                        };

                        actionSpecification_.parameter = new TLV(disconnectControl.controlState.dataType, 1, ((byte)1));

                        actionSpecification_List.Add(actionSpecification_);

                    }
                    else if (mScriptAction.ScriptIdentifier.Equals(HasScriptTable.RESERVED_DISCONNECT_SCRIPT_FID2))
                    {

                        ActionSpecification actionSpecification_ = new ActionSpecification
                        {

                            service_id = ServiceId.WriteAttribute,
                            class_id = disconnectControl.classId,
                            logical_name = disconnectControl.instanceId,
                            index = disconnectControl.controlState.attribute
                        };

                        actionSpecification_.parameter = new TLV(disconnectControl.controlState.dataType, 1, ((byte)0));


                        actionSpecification_List.Add(actionSpecification_);
                    }

                    if (!String.IsNullOrEmpty(mScriptAction.ActiveEnergyRateCode))
                    {
                        ActionSpecification actionSpecification_ = new ActionSpecification()
                        {

                            service_id = ServiceId.WriteAttribute,
                            class_id = AciveEnergyRegisterActivation.classId,
                            logical_name = AciveEnergyRegisterActivation.instanceId,
                            index = AciveEnergyRegisterActivation.activeMask.attribute
                        };


                        // The rate code string is passed with the Hex reading type and its
                        // character count as the length, so a code of "0003" gives length 4.
                        actionSpecification_.parameter = new TLV(AciveEnergyRegisterActivation.activeMask.dataType, (uint)mScriptAction.ActiveEnergyRateCode.Length, mScriptAction.ActiveEnergyRateCode, TLV.ReadingType_HE_MDM.Hex);

                        actionSpecification_List.Add(actionSpecification_);
                    }

                    // Uses the same encoding as the energy mask, aimed at the maximum-demand
                    // activation object. Both masks can appear in one script.
                    if (!String.IsNullOrEmpty(mScriptAction.MaximumDemandRateCode))
                    {
                        ActionSpecification actionSpecification_ = new ActionSpecification()
                        {

                            service_id = ServiceId.WriteAttribute,
                            class_id = MaxDemandRegisterActivation.classId,
                            logical_name = MaxDemandRegisterActivation.instanceId,
                            index = MaxDemandRegisterActivation.activeMask.attribute
                        };


                        actionSpecification_.parameter = new TLV(
                            MaxDemandRegisterActivation.activeMask.dataType,
                            (uint)mScriptAction.MaximumDemandRateCode.Length,
                            mScriptAction.MaximumDemandRateCode, TLV.ReadingType_HE_MDM.Hex);

                        actionSpecification_List.Add(actionSpecification_);
                    }

                    // A connect/disconnect rate code adds a further controlState write, even when
                    // a reserved identifier already added one above.
                    if (!string.IsNullOrEmpty(mScriptAction.ConnectDisconnectRateCode))
                    {
                        ActionSpecification actionSpecification_ = new ActionSpecification
                        {

                            service_id = ServiceId.WriteAttribute,
                            class_id = disconnectControl.classId,
                            logical_name = disconnectControl.instanceId,
                            index = disconnectControl.controlState.attribute
                        };

                        // The comparison ignores case through ToUpper. Any other non-empty text
                        // still adds the action, but no parameter is assigned to it.
                        if (mScriptAction.ConnectDisconnectRateCode.ToUpper() == "CONNECT")
                        {
                            actionSpecification_.parameter = new TLV(disconnectControl.controlState.dataType, 1, ((byte)1));
                        }
                        else if (mScriptAction.ConnectDisconnectRateCode.ToUpper() == "DISCONNECT")
                        {
                            // DISCONNECT is sent as 0, as the reserved disconnect script above sends it.
                            actionSpecification_.parameter = new TLV(disconnectControl.controlState.dataType, 1, ((byte)0));
                        }

                        actionSpecification_List.Add(actionSpecification_);
                    }

                    Script.actions.AddRange(actionSpecification_List);
                    // The script keeps the caller's identifier, so duplicate identifiers in the
                    // list produce duplicate scripts.
                    Script.script_identifier = mScriptAction.ScriptIdentifier;
                    scriptList_.Add(Script);
                }

                ScriptTable mScriptTable = new ScriptTable()
                {
                    scripts = scriptList_
                };

                return mScriptTable;
            }
            catch (Exception)
            {

                // Rethrows so that the catch in set turns the failure into a logged false.
                throw;
            }

        }

        //GET 0
        public static ScriptTableOutput fillByReading(Reading reading)
        {
            try
            {
                ScriptTableOutput scriptTableOutput = new ScriptTableOutput();
                // Decodes only when the meter returned a value; otherwise the output carries just
                // the reading qualities.
                if (reading.ValueTLV != null && reading.ValueTLV.val!= null)
                {
                    ScriptTable scriptTable = ScriptTable.fillByTlv(reading.ValueTLV);
                    // Replaces the empty output created above with one built from the decoded
                    // table.
                    scriptTableOutput = scriptTable.toScriptTableOutput();
                }
                else
                {
                    scriptTableOutput.readingQualities = reading.LatestReadingQualities;
                }

                return scriptTableOutput;

            }
            catch (Exception)
            {

                throw;
            }
        }

        public static Reading getReading(MeterTariffOutput.ActiveOrPassive activeOrPassive)
        {
            Capture_Definition capture_definition = new Capture_Definition();
            // Enum values other than the two cases leave the blank capture definition, so the
            // Reading has no target.
            switch (activeOrPassive)
            {
                case MeterTariffOutput.ActiveOrPassive.Active:
                    capture_definition = new Capture_Definition()
                    {
                        class_id = MeterObjectsInformation.COSEM_TARIFFICATION_SCRIPT_TABLE_ACTIVE_SCRIPTS.class_id,
                        attributeOrMethod_index = MeterObjectsInformation.COSEM_TARIFFICATION_SCRIPT_TABLE_ACTIVE_SCRIPTS.attribute_id,
                        logical_name = MeterObjectsInformation.COSEM_TARIFFICATION_SCRIPT_TABLE_ACTIVE_SCRIPTS.instance_id
                    };
                    break;
                case MeterTariffOutput.ActiveOrPassive.Passive:
                    capture_definition = new Capture_Definition()
                    {
                        class_id = MeterObjectsInformation.COSEM_TARIFFICATION_SCRIPT_TABLE_PASSIVE_SCRIPTS.class_id,
                        attributeOrMethod_index = MeterObjectsInformation.COSEM_TARIFFICATION_SCRIPT_TABLE_PASSIVE_SCRIPTS.attribute_id,
                        logical_name = MeterObjectsInformation.COSEM_TARIFFICATION_SCRIPT_TABLE_PASSIVE_SCRIPTS.instance_id
                    };
                    break;
            }

            return new Reading() { capture_Definition = capture_definition };
        }

    }
}
