/*
 * Holds a MasterServiceClient authenticated with the user name and password from
 * ConfigurableConsts, and can replace it with a fresh client. OpenNew tears the old client down
 * through Dispose, builds a new one and reapplies credentials, writing each step to a debug log.
 */
using DALRETEC.Atomic.Common.Logger;
using DALRETEC.Atomic.Common.MasterService;
using System;
using System.ServiceModel;


namespace DALRETEC.Atomic.Common.ServiceClients
{
    public class MasterServices : IDisposable
    {
        public MasterServiceClient MasterService { get; set; }
        private string _userName;
        private string _password;
        public MasterServices()
        {
            _userName = ConfigurableConsts.MasterUsername;
            _password = ConfigurableConsts.MasterPassword;
            MasterService = new MasterServiceClient();
        }

        /// <summary>
        /// Only assigns credentials and does not open the channel. They must be set before the
        /// client first communicates, because WCF makes ClientCredentials read-only once the
        /// channel opens.
        /// </summary>
        public void Open()
        {
            try
            {
                this.MasterService.ClientCredentials.UserName.UserName = _userName;
                this.MasterService.ClientCredentials.UserName.Password = _password;

            }
            catch (Exception)
            {
                throw;
            }
        }
        public void OpenNew()
        {
            DebugFileLogger debugFileLogger = new DebugFileLogger();
            debugFileLogger.logFilePath = "WCF Problem";


            debugFileLogger.writeEntry("masterservice state " + MasterService.State.ToString() + DateTime.Now.ToString());

            try
            {
                debugFileLogger.writeEntry("start open masterservice " + DateTime.Now.ToString());
                Dispose();
                MasterService = new MasterServiceClient();
                Open();

                debugFileLogger.writeEntry("End open masterservice " + DateTime.Now.ToString());

            }
            catch
            {
                // Failures while rebuilding are logged and swallowed, so a caller cannot tell from
                // OpenNew whether the new client is usable.
                debugFileLogger.writeEntry("can not open service "+ DateTime.Now.ToString());
            }
        }
        public void Dispose()
        {
            try
            {
                Close();
                MasterService = null;

            }
            catch (Exception) { }
        }
        public void Close()
        {
            try
            {
                // Communication and timeout failures leave the client faulted, so it is aborted
                // and the error dropped. Any other exception is aborted and rethrown, and Dispose
                // then swallows it without nulling the client.
                MasterService.Close();
            }
            catch (CommunicationException)
            {
                MasterService.Abort();
            }
            catch (TimeoutException)
            {
                MasterService.Abort();
            }
            catch (Exception)
            {
                MasterService.Abort();
                throw;
            }
        }

    }
}
