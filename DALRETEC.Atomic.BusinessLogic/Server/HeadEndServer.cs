/*
 * Holds the head-end's process-wide state: the initialization values from the master and the
 * current startup state. initialize drives the state chain from ServerState0, calling process on
 * each state and moving to its Next, until it reaches AllEnginesStarted or WaitForMasterServer.
 * Later events arrive as strings through notifyBeltemex. These refresh the values, notify the
 * current state, restart the logger or start MQTT, and report any failure as false. Each call to
 * the master opens its own MasterServices client.
 */
using System;
using System.Collections.Generic;
using DALRETEC.Atomic.Common;
using Contracts;
using DALRETEC.Atomic.Servers;
using RabbitMq.Sender;
using DALRETEC.Atomic.Common.ServiceClients;
using Mqtt.Solrifen.Push;
using DALRETEC.Atomic.Common.MasterService;
using System.ServiceModel;
using Solrifen.Core;
using DALRETEC.Atomic.Common.Logger;
using DALRETEC.Atomic.BusinessLogic.HeadEndState;
using DALRETEC.Atomic.BusinessLogic.HeadEndState.ServerStateChildren;

namespace DALRETEC.Atomic.BusinessLogic.Server
{
    /// <summary>
    /// Provide business logic to beltemex.
    /// </summary>
    public class HeadEndServer
    {
        public HeInitializationValues heInitializationValues { get ; set; }

        /// <summary>
        /// Created eagerly; the private constructor puts the chain at its first state.
        /// </summary>
        public static HeadEndServer Instance = new HeadEndServer();

        public ServerState ServerState { get; set; }

        private HeadEndServer() {
            ServerState = new ServerState0();
        }

        public virtual bool initialize()
        {
            // There is no catch here: an exception thrown by a state's process, as RunListenters
            // throws when the port is busy, leaves initialize through this loop.
            while (ServerState.GetType() !=typeof(AllEnginesStarted) // this state make all engines work
                && ServerState.GetType() != typeof(WaitForMasterServer))
            {
                ServerState.process();
                ServerState = ServerState.Next;
            }

            if (ServerState.GetType() == typeof(AllEnginesStarted))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public virtual bool notifyBeltemex(string eventOccured, string data)
        {
            try
            {
                // Event names not matched below are ignored, and the call still returns true.
                switch (eventOccured)
                {
                    case Contracts.FEP2BELTEMEX.eFep2BeltemexCommands.MASTER_IS_UP:
                        masterIsUp();
                        break;
                    case Contracts.FEP2BELTEMEX.eFep2BeltemexCommands.MQTT_SERVER_IS_UP:
                        mqttServerIsUp("");
                        break;
                    case Contracts.FEP2BELTEMEX.eFep2BeltemexCommands.LOGGER_IS_UP:
                        loggerIsUp(data);
                        break;
                }

                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Restarts the logger only when hex logging is on and the engine reports it unreachable;
        /// reset is called in every case.
        /// </summary>
        private void loggerIsUp(string loggerIp)
        {
            if (ConfigurableConsts.HexLogEnabled)
                if (MeterHexLogEngine.Instance.loggerIsNotAccessible)
                {
                    MeterHexLogger.startTheLogger(loggerIp);
                }
            MeterHexLogEngine.Instance.reset();

        }

        private void masterIsUp()
        {
            // If fetching throws, the state is not notified and registration is skipped, so
            // notifyBeltemex returns false.
            getInitializationValuesFromMaster();

            ServerState.MasterServerUpNotifty();
            
            Instance.RegisteringToMaster();
        }



        /// <summary>
        /// Starts MQTT with the server and port from the initialization values, but only when MQTT
        /// is enabled there.
        /// </summary>
        public void mqttServerIsUp(string connectionStatus)
        {
            if (Instance.heInitializationValues.mqttEnabled)
                MqttEngine.Instance.start(Instance.heInitializationValues.mqttServer, Instance.heInitializationValues.mqttServerPort);
        }

        

        /// <summary>
        /// Unlike the state method of the same name, this rethrows failures to the caller, after
        /// Close runs in finally.
        /// </summary>
        protected virtual void getInitializationValuesFromMaster()
        {
            MasterServices sm = new MasterServices();
            try
            {
                sm.Open();
                heInitializationValues = sm.MasterService.GetHeInitializationValues();
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                sm.Close();
            }
        }

        public virtual void RegisteringToMaster()
        {
            MasterServices masterService = new MasterServices();
            masterService.Open();
            
            // Every local address is registered, each with the same "HES" role; the closing cast
            // requires the service to be a WCF ClientBase.
            List<string> AllIpAddresses = IpManipulations.Instance.GetAllLocalIpAddresses();        // this is just in-case the BELTEMEX has more ips.
            foreach (string ip in AllIpAddresses)
            {
                masterService.MasterService.newServerRegistration(ip, "HES");       // passing the information to be used by the  FEP-MASTER
            }

            ((ClientBase<IMasterService>)masterService.MasterService).Close();

        }
    }





}
