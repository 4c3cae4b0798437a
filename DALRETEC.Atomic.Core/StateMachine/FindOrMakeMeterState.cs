/*
 * Chooses the DlmsCosemMeter a request will talk to. A blank meter name marks every reading with
 * METER_IS_NOT_DEFINED and ends in the error-report state. Otherwise updateAMadeMeter first looks
 * in ConnectedMeters by name and, when needed, builds a meter. A meter found or made goes on to
 * CheckMeterInformationState; anything else ends in FindOrMakeMeterFailureState. Meters created
 * here may be added to the shared ConnectedMeters registry, where later requests find them by
 * name.
 */
using System;
using System.Threading.Tasks;
using Contracts;
using Contracts.ProtocolsModels.TransportLayers;
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Core.HeadEndModels.Meter;
using DALRETEC.Atomic.Core.StateMachine.ChildrenHeMeterReadingState;
using DALRETEC.Atomic.Core.StateMachine.HeMeterReadingsStateComponents;
using Hes.Models;

namespace DALRETEC.Atomic.Core.StateMachine
{
    /// <summary>
    /// این وضعیت، برای پیدا کردن متر در حافظه ست
    /// اگر متر پیدا شد، تایید میشود
    /// اگر متر وجود نداشت، به سمت ساخت متر پیش میرود
    /// </summary>
    internal class FindOrMakeMeterState : DlmsState
    {
        public override string STATE_TAG => "FindOrMakeMeterState ";
        public FindOrMakeMeterState(DlmsStateMachine hemeterReadings) : base(hemeterReadings)
        {
        }

        protected override async Task stateProcessAsync()
        {
            //ست کردن خطای بد بودن اسم متر
            if (string.IsNullOrEmpty(hemeterReadings.ameterReadings.Meter.Name.Trim()))
            {
                readingsError(hemeterReadings.ameterReadings.Readings, new ReadingQuality(Errors.METER_IS_NOT_DEFINED, SystemIdentifierCode.HeadEndSystem));
                nextState = new AllErrorServiceReportState(hemeterReadings);
                return;
            }
            // Returns either the registered meter or a newly built one, or null when neither is
            // possible.
            BaseMeter madeMeter = updateAMadeMeter(hemeterReadings.ameterReadings);
            if (madeMeter != null)
            {
                // The cast throws if the registry held another meter type; the base class catches
                // that and logs it.
                nextState = new CheckMeterInformationState(hemeterReadings, (DlmsCosemMeter)madeMeter);
                return;
            }
            // A cluster child with a MacId that could not be made must not fall back to its parent.
            if (hemeterReadings.ameterReadings.Meter.getActiveConnectionInteface().ApplicationProtocol == ApplicationProtocol.MaketritechCluster && !string.IsNullOrEmpty(hemeterReadings.ameterReadings.Meter.MacId))
            {
                nextState = new FindOrMakeMeterFailureState(hemeterReadings);
                return;
            }
            // Only reached when nothing was found or made, so this is a second name lookup in the
            // registry.
            DlmsCosemMeter foundMeter = (DlmsCosemMeter)GetMeter(hemeterReadings.ameterReadings);
            if (foundMeter != null)
            {
                nextState = new CheckMeterInformationState(hemeterReadings, foundMeter);
                return;
            }
            nextState = new FindOrMakeMeterFailureState(hemeterReadings);
        }

        /// <summary>
        /// برای متر های تعریف شده دستی توسط کاربر
        /// maketritech با پروتکل
        /// </summary>
        private BaseMeter addAMadeMeter(BaseMeter meterParent, AmeterReadings meterReading)
        {
            //شتر هایی که به صورت دستی توسط کارپر تعریف شده اند
            try
            {
                //ست کردن متر برای متر هایی که کاربر به صورت دستی تعریف میکند
                MeterConnectionInterface activeMCI = meterReading.Meter.getActiveConnectionInteface();
                // RF meters are built from the name alone and always registered, whatever
                // dontRelease says.
                if (activeMCI.ApplicationProtocol == ApplicationProtocol.RF)
                {
                    DlmsCosemMeter cosemMeter = new MeterFactory().createMeterRf(meterReading.Meter.Name);
                    cosemMeter.dontRelease = meterReading.dontRelease;
                    ConnectedMeters.AddMeter(cosemMeter);
                    return cosemMeter;
                }
                else if (hemeterReadings.ameterReadings.Meter.getActiveConnectionInteface().ApplicationProtocol == ApplicationProtocol.MaketritechCluster)
                {
                    // Here meterParent is the meter registered under this name, and the new meter
                    // is a child reached through it. A cluster request with no parent falls
                    // through to the client check below.
                    if (meterParent != null)
                    {
                        // MacId holds an id and a numeric address joined by "##". For example,
                        // "A1##7" gives id "A1" and address 7. A value without "##", or a
                        // non-numeric address, throws and is caught below, returning null.
                        string[] xx = hemeterReadings.ameterReadings.Meter.MacId.Split(new[] { "##" }, StringSplitOptions.None);
                        DlmsCosemMeter cosemMeter = new MeterFactory().createDigitalMeter((DlmsCosemMeter)meterParent, ushort.Parse(xx[1]), xx[0]);
                        cosemMeter.dontRelease = meterReading.dontRelease;
                        // Cluster children are not added to ConnectedMeters.
                        return cosemMeter;
                    }
                }
                // The head end dials out to the meter's IP and port. The new meter is registered
                // only when the request wants the connection kept open.
                if (activeMCI.transportLayer.BeltemexClientServerRole == ServerOrClient.Client)
                {
                    DlmsCosemMeter cosemMeter = new MeterFactory().createMeter(meterReading.Meter.Name, meterReading.Meter.meterConnectionInterface.networkLayer.ServertIp, meterReading.Meter.meterConnectionInterface.transportLayer.ServerPort, meterReading.Meter.meterConnectionInterface.ApplicationProtocol);
                    cosemMeter.dontRelease = meterReading.dontRelease;
                    if (meterReading.dontRelease) ConnectedMeters.AddMeter(cosemMeter);
                    return cosemMeter;
                }

                return null;
            }
            catch (Exception)
            {
                // Any build failure is reported as null, which sends the caller on to the fallback
                // checks.
                return null;
            }
        }

        /// <summary>
        /// متر های موجودی که در حافظه داریم را چک میکند
        /// </summary>
        public BaseMeter GetMeter(AmeterReadings meterReading)
        {
            try
            {
                // The lookup uses only the meter name.
                DlmsCosemMeter foundMeter = (DlmsCosemMeter)ConnectedMeters.getByName(meterReading.Meter.Name);
                if (foundMeter == null)
                {
                    return null;
                }

                if (foundMeter.ConManager.getConnectionType() == Hes.Models.TransportLayers.IConnectionManager.ConnectionTypes.TcpClient)
                {
                    // A TCP client meter with no stream or no client is treated as gone. It is
                    // disconnected and null is returned, so a new meter gets built.
                    if (((Hes.Models.TransportLayers.TcpClientConnectionManager)foundMeter.ConManager).clientStream == null ||
                        ((Hes.Models.TransportLayers.TcpClientConnectionManager)foundMeter.ConManager).tcpClient == null)
                    {
                        foundMeter.onDisconnect();
                        return null;
                    }
                }

                // Each request resets dontRelease on the shared meter object to its own value.
                foundMeter.dontRelease = meterReading.dontRelease;
                return foundMeter;
            }
            catch (Exception)
            {
                // Any failure, including a failed cast, counts as not found.
                return null;
            }
        }

        /// <summary>
        /// Finds the registered meter by name and builds one when isNeededToMakeMeter says so. The
        /// found meter is passed to the builder as the possible cluster parent.
        /// </summary>
        public BaseMeter updateAMadeMeter(AmeterReadings meterReading)
        {
            try
            {
                BaseMeter foundMeter = GetMeter(meterReading);

                if (isNeededToMakeMeter(foundMeter, meterReading.Meter))
                {
                    foundMeter = addAMadeMeter(foundMeter, meterReading);
                }

                return foundMeter;
            }
            catch (Exception)
            {
                throw;
            }
        }

        private bool isNeededToMakeMeter(BaseMeter foundMeter, Meter meter)
        {
            // A cluster request with a MacId always builds a new child meter, even when a meter
            // with this name is already registered.
            if (foundMeter == null || (meter.getActiveConnectionInteface().ApplicationProtocol == ApplicationProtocol.MaketritechCluster && !string.IsNullOrEmpty(meter.MacId)))
                return true;
            return false;
        }
    }
}
