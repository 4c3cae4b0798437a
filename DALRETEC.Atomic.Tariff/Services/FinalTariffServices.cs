/*
 * Applies a tariff to many meters in parallel and reads active or passive calendars back. For
 * every meter it asks the shared TariffComponentsFactory for a script-table manager, a per-meter
 * parameter cast and a logger, then runs TariffServices on its own Task.Run task. In async mode
 * the results flow only through the loggers and the call returns at once. In sync mode each
 * meter's logger fills a TariffResultDetail created beforehand, and these are returned after all
 * tasks finish. ReadCalenders fans out a six-object read per meter into a list prepared before the
 * tasks start.
 */
using Contracts;
using DALRETEC.Atomic.Core.Services;
using DALRETEC.Atomic.Tariff.Factory;
using DALRETEC.Atomic.Tariff.Phases.CalendarPhases;
using DALRETEC.Atomic.Tariff.Phases.CalendarPhases.SubPhases;
using DALRETEC.Atomic.Tariff.Phases.SpecialDaysPhase;
using DALRETEC.Atomic.Tariff.Phases.TarrifsPhase;
using DALRETEC.Atomic.Tariff.ScriptTableFactoriesAndAbstraction;
using DALRETEC.Atomic.Tariff.TariffResultLogger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Tariff.Services
{
    public class FinalTariffServices
    {

        public async static Task<TariffResult> SetMetersTariffs(TariffParameter tariffParameter)
        {

            TariffComponentsFactory tariffComponentsFactory = new TariffComponentsFactory();

            TariffResult res = new TariffResult()
            {
                RequestId = tariffParameter.RequestId
            };
            // The tasks are started and not awaited, so the returned result carries only RequestId
            // and no TariffResultDetails; each meter's outcome is reported later by its own
            // logger.
            if (tariffParameter.syncAsync == Contracts.ServiceEnums.MdmRequestSyncAsyncType.Async)
            {
                foreach (Meter meter in tariffParameter.Meters)
                {


                    // A meter whose task throws gets a failed result with the exception's message.
                    _ = Task.Run(
                        async () =>
                        {
                            // The logger is created outside the try so the catch can report
                            // failures of the factory, the cast or the tariff phases.
                            ITariffLogger tariffLogger = tariffComponentsFactory.createTariffLogger(meter, tariffParameter.RequestId, "ASYNC");
                            try
                            {
                                IScriptTableManager scriptTableManager = tariffComponentsFactory
                               .createScriptTableManager(meter, tariffParameter.ProcedureVersion);
                                Models.MeterTariffParameter meterTariffParameter =
                               tariffComponentsFactory.createCastTarrifParameter(meter, scriptTableManager)
                               .Cast(tariffParameter);
                                await new TariffServices(tariffLogger, scriptTableManager)
                                 .SetMeterTariffs(tariffParameter.RequestId, meterTariffParameter, meter);
                            }
                            catch (Exception e)
                            {
                                tariffLogger.log(false, " Tariff Setup Failed " + e.Message);
                            }
                        }
                    );
                }
            }
            else
            {
                // Creates one detail object per meter, filled with tracking code and request ID
                // before any task runs; the meter's sync logger writes success and messages into
                // it. ToDictionary throws if the same meter appears twice.
                Dictionary<Meter,TariffResultDetail> dic = tariffParameter.Meters.
                ToDictionary(meter => meter, meter => new TariffResultDetail()
                {
               MeterTrackingCode =meter.MeterTrackingCode,
               RequestId= tariffParameter.RequestId
                }
                );
                List<Task> tasks = new List<Task>();

             


                foreach (Meter meter in tariffParameter.Meters)
                {

                    // Unlike the async branch there is no try here, so an exception faults this
                    // task. The meter's detail then holds only what was logged before the throw.
                    tasks.Add(Task.Run(async () =>
                    {
                        IScriptTableManager scriptTableManager =
                      tariffComponentsFactory.createScriptTableManager(meter, tariffParameter.ProcedureVersion);
                        Models.MeterTariffParameter meterTariffParameter =
                        tariffComponentsFactory.createCastTarrifParameter(meter,scriptTableManager)
                        .Cast(tariffParameter);
                        await new TariffServices(
                         tariffComponentsFactory.createTariffLogger(dic[meter], "SYNC"),
                         scriptTableManager).SetMeterTariffs(tariffParameter.RequestId, meterTariffParameter, meter);
                    }
                        ));




                }
                // If any meter task throws, the result list is still returned for the other
                // meters.
                try
                {
                    await Task.WhenAll(tasks);
                }
                catch (Exception)
                {
                }
                // Read after WhenAll, which completes only once every task has finished, faulted
                // or not.
                res.TariffResultDetails = dic.Values.ToList();
             

            }

            return res;




        }




        public async static Task<List<MeterTariffOutput>> ReadCalenders
            (MeterTariffOutput.ActiveOrPassive activeOrPassive, List<Meter> meters)
        {
            List<MeterTariffOutput> MeterTariffOutputs = new List<MeterTariffOutput>();



            


            TariffComponentsFactory tariffComponentsFactory = new TariffComponentsFactory();
            // The six request templates are built once from the active/passive choice; each task
            // below gets deep copies, so no two meters share a Reading instance.
            Reading specDaysReading = SpecialDays.getReading(activeOrPassive);
            Reading calenderReading = CalendarNamePhase.getReading(activeOrPassive);
            Reading SeasonsTableReading = SeasonProfilePhase.getReading(activeOrPassive);
            Reading WeeksTableReading = WeekProfileTablePhase.getReading(activeOrPassive);
            Reading DaysTableReaing = DayProfileTablePhase.getReading(activeOrPassive);

            Reading TarifficationScriptTable = ScriptTablePhase.getReading(activeOrPassive);


           



            // Outputs are added before any task starts, so the tasks only look up and fill
            // existing entries and never change the list itself.
            foreach (Meter meter in meters)
            {
                MeterTariffOutput meterTariffOutput = new MeterTariffOutput();
                meterTariffOutput.meter = meter;
                MeterTariffOutputs.Add(meterTariffOutput);
            }

            List<Task> tasks = new List<Task>();
            foreach (Meter meter in meters)
            {


                tasks.Add(Task.Run(async () =>
                {

                    // No logger is passed because readAmeterCalender does not log, and the
                    // script-table manager is created with an empty procedure version. Failures
                    // are swallowed inside readAmeterCalender, so WhenAll below does not throw for
                    // them and the meter's output keeps whatever fields were already filled.
                    await new TariffServices(null,
                   tariffComponentsFactory.createScriptTableManager(meter, ""))
                   .readAmeterCalender(meter,
                   ((IPrototype<Reading>)specDaysReading).DeepCopy(), ((IPrototype<Reading>)calenderReading).DeepCopy(), ((IPrototype<Reading>)SeasonsTableReading).DeepCopy(),
                   ((IPrototype<Reading>)WeeksTableReading).DeepCopy(), ((IPrototype<Reading>)DaysTableReaing).DeepCopy(), ((IPrototype<Reading>)TarifficationScriptTable).DeepCopy(), MeterTariffOutputs);
                }));

            }

            await Task.WhenAll(tasks);
            return MeterTariffOutputs;
        }
    }
}
