namespace DALRETEC.Atomic.Common.LoggerService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class LoggerServiceClient : System.ServiceModel.ClientBase<ILoggerService>, ILoggerService {
        
        public LoggerServiceClient() {
        }
        
        public LoggerServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public LoggerServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public LoggerServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }

        public LoggerServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }

        public void LogMeterHex(System.Collections.Generic.List<MeterHex> meterHexes) {
            base.Channel.LogMeterHex(meterHexes);
        }

        public System.Threading.Tasks.Task LogMeterHexAsync(System.Collections.Generic.List<MeterHex> meterHexes) {
            return System.Threading.Tasks.Task.Run(() => base.Channel.LogMeterHex(meterHexes));
        }
    }
}
