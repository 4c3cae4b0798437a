namespace DALRETEC.Atomic.ConnectDisconnect.ConDisconBusiness
{
    using Contracts;
    using DALRETEC.Atomic.ConnectDisconnect;
    using DALRETEC.Atomic.Core;
    using DALRETEC.Atomic.Core.Classes.Class70_Objects;
    using DALRETEC.Atomic.Core.Services;
    using Hes.Models.ConnectDisconnect;
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// Handling sending the instance for the remote reconnect/disconnect
    /// </summary>
    internal class ConnectDisconnectAction // this handle a single instance only
    {
        public IConnectDisconnectLogger ConnectDisconnectLogger { get; set; }

        public ConnectDisconnectAction(IConnectDisconnectLogger ConnectDisconnectLogger)
        {
            this.ConnectDisconnectLogger = ConnectDisconnectLogger;
        }

        /// <summary>
        /// the function will be excecuting connect or disconnect via sending the method 1 or method 2 to it
        /// </summary>
        /// <param name="meter"></param>
        /// <param name="connectOrDisconnect"></param>
        /// <returns></returns>
        internal async Task run(Meter meter, ConnectDisconnectInput.ConnectDisconnect connectOrDisconnect)
        {
            try
            {
                // The classId and instanceId of the disconnect control object are shared by both
                // commands. Only the method index differs.
                DisconnectControlObject disconnectControlObject = new DisconnectControlObject();
                Capture_Definition captureConnectDisconnect;
                //the capture definition will hold the method 2 if connect and method 1 for disconnect
                if (connectOrDisconnect == ConnectDisconnectInput.ConnectDisconnect.Connect)
                    captureConnectDisconnect = new Capture_Definition
                    {
                        class_id = disconnectControlObject.classId,
                        attributeOrMethod_index = disconnectControlObject.remote_reconnect.attribute,
                        logical_name = disconnectControlObject.instanceId,
                    };
                else
                    captureConnectDisconnect = new Capture_Definition
                    {
                        class_id = disconnectControlObject.classId,
                        attributeOrMethod_index = disconnectControlObject.remote_disconnect.attribute,
                        logical_name = disconnectControlObject.instanceId
                    };
                // The action argument is an integer zero of length 1, because the connect and
                // disconnect methods carry no meaningful payload.
                TLV tlvConnectDisconnect = new TLV(Contracts.Data_Formats.Data.integer, 1u, 0);
                // The byte order is not swapped for this call. The result is always logged,
                // whether the meter accepted or rejected it, since the method returns nothing to
                // the caller.
                Reading reading = await BasicServices.SingleGetSetAction(meter, new Reading { capture_Definition = captureConnectDisconnect, ValueTLV = tlvConnectDisconnect }, BasicServices.GetSetAction.Action, 0); ;
                //log it in the report
                ConnectDisconnectLogger.log(reading.LatestReadingQualities, "Connect/Disconnect");
            }
            catch (Exception ex)
            {
                // Any failure, including one inside the call to the meter, ends up here and is
                // logged with the exception text. It is never rethrown, so the caller can't tell
                // it failed.
                ConnectDisconnectLogger.log(false, "Connect/Disconnect Unknown Problem + " + ex.Message);
            }
        }
    }
}
