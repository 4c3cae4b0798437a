/*
 * Sends the collected readings back to the master through a RabbitMQ sender, then moves to
 * ReleaseAssociationState. Readings that have neither a value nor a reading quality are logged to
 * a debug file before sending. The sender is chosen from the ASYNC_BASIC_RESPONSES pool by the
 * first reading's id.
 */
using Contracts;
using static Contracts.ServiceEnums;
using DALRETEC.Atomic.Core.HeadEndModels.Meter;
using DALRETEC.Atomic.Core.StateMachine.HeMeterReadingsStateComponents;
using Hes.Models;
using System;
using DALRETEC.Atomic.Common.Logger;
using System.Linq;
using System.Threading.Tasks;
using RabbitMq.Sender;
using System.Collections.Concurrent;

namespace DALRETEC.Atomic.Core.StateMachine.ChildrenHeMeterReadingState
{
    public class SendBackExternalAsyncsResults : DlmsStateFoundMeter
    {
        public override string STATE_TAG
        {
            get { return "SendBackExternalAsyncsResults"; }
        }
        public SendBackExternalAsyncsResults(DlmsStateMachine hemeterReadings, DlmsCosemMeter meterParent = null)
            : base(hemeterReadings, meterParent)
        { ExceptionInState = new LogToFileDlmsState(this); }
        protected override async Task stateProcessAsync()
        {
            foreach ( Reading rd in hemeterReadings.ameterReadings.Readings)
            {
                // Each matching reading writes the whole debug buffer again, so the same text can
                // appear several times in the log.
                if (string.IsNullOrEmpty(rd.Value) && (rd.LatestReadingQualities == null || rd.LatestReadingQualities.Count() == 0))
                {
                    hemeterReadings.debugSb.AppendLine(string.Format("meter = {0} value & readinfQuality=null", hemeterReadings.ameterReadings.Meter.Name));
                    DebugFileLogger dfl = new DebugFileLogger();
                    dfl.logFilePath = "valueAndReadingQuality";
                    dfl.writeEntry(hemeterReadings.debugSb.ToString());
                }
            }
            DebugFileLogger dfl1 = new DebugFileLogger();
            dfl1.logFilePath = "lock";
            // Readings must not be empty; indexing the first element of an empty list throws.
            long id = hemeterReadings.ameterReadings.Readings[0].ReadingId;
            // The reading id modulo the pool size picks the sender. For example, id 10 with 4
            // senders gives index 2, so the same id always goes to the same sender.
            int senderId = Convert.ToInt32(id % RabbitSender.Senders["ASYNC_BASIC_RESPONSES"].Count);
            foreach (Reading rd in hemeterReadings.ameterReadings.Readings)
            {
                dfl1.writeEntry(rd.ReadingId.ToString() + "before master " + DateTime.Now.ToString());
            }
            await RabbitSender.Senders["ASYNC_BASIC_RESPONSES"][senderId].Send(hemeterReadings.prepareToSendToMaster());
            nextState = new ReleaseAssociationState(hemeterReadings, meterParent);

        }
    }
}
