/*
 * Writes two register-activation mask lists to a meter, the energy list first and then the
 * maximum-demand list, each as one Set of the mask-list attribute on its register-activation
 * object. Each resulting Reading gets a comment on its latest quality entry and is appended to
 * meterReadings.Readings, so the caller's reading history holds both attempts. The method returns
 * true only when both Sets pass the result check.
 */
using Contracts;
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Core.Classes.Class6_Objects;
using DALRETEC.Atomic.Core.Model.BlueBookModels.RegisterActivation;
using DALRETEC.Atomic.Core.Services;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Tariff.Phases.MaskListPhase
{
    public class SetMaskList
    {
        /// <summary>
        /// Both Sets are always sent, even when the first one fails. Exceptions from the calls are
        /// not caught here and reach the caller.
        /// </summary>
        public async static Task<bool> Start(AmeterReadings meterReadings,MaskList activationEnergyMaskList, MaskList activationMaximumDemandMaskList)
        {
            RegisterActivation_Energy_Object registerActivation_Energy_Object = new RegisterActivation_Energy_Object();
            RegisterActivation_MaximimDemand_Object registerActivation_MaximimDemand_Object = new RegisterActivation_MaximimDemand_Object();
            Capture_Definition activationEnergy = new Capture_Definition
            {
                class_id = registerActivation_Energy_Object.classId,
                attributeOrMethod_index = registerActivation_Energy_Object.maskList.attribute,
                logical_name = registerActivation_Energy_Object.instanceId
            };



            TLV activationEnergyTlv = activationEnergyMaskList.toTLV();

            Reading readingActivationEnergy = await BasicServices.SingleGetSetAction(meterReadings.Meter,
                new Reading { capture_Definition = activationEnergy, ValueTLV = activationEnergyTlv },
                BasicServices.GetSetAction.Set);
            // This indexes the last quality entry, so the Reading returned by SingleGetSetAction
            // must carry at least one; an empty list would throw here.
            readingActivationEnergy.LatestReadingQualities[readingActivationEnergy.LatestReadingQualities.Count - 1].AdditionalComment = "Setting Script Table ";
            meterReadings.Readings.Add(readingActivationEnergy);
            bool res1 = ResultChecker.SingleCheckSuccess(readingActivationEnergy);

            Capture_Definition activationMaximumDemand = new Capture_Definition
            {
                class_id = registerActivation_MaximimDemand_Object.classId,
                attributeOrMethod_index = registerActivation_MaximimDemand_Object.maskList.attribute,
                logical_name = registerActivation_MaximimDemand_Object.instanceId
            };
            TLV activationMaximumDemandTlv = activationMaximumDemandMaskList.toTLV();
            Reading readingMaximumDemand = await BasicServices.SingleGetSetAction(meterReadings.Meter,
                new Reading { capture_Definition = activationMaximumDemand, ValueTLV = activationMaximumDemandTlv },
                BasicServices.GetSetAction.Set);
            readingMaximumDemand.LatestReadingQualities[readingMaximumDemand.LatestReadingQualities.Count - 1].AdditionalComment = "Setting Script Table ";
            meterReadings.Readings.Add(readingMaximumDemand);
            bool res2 = ResultChecker.SingleCheckSuccess(readingMaximumDemand);

            // The single & combines two flags that are already computed: the result is false if
            // either Set failed.
            return res1 & res2;
        }
    }
}
