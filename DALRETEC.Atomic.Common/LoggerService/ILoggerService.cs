namespace DALRETEC.Atomic.Common.LoggerService
{
    using System;
    using System.ServiceModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="LoggerService.ILoggerService")]
    public interface ILoggerService
    {
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ILoggerService/LogMeterHex")]
        void LogMeterHex(System.Collections.Generic.List<MeterHex> meterHexes);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ILoggerService/LogMeterHex")]
        System.Threading.Tasks.Task LogMeterHexAsync(System.Collections.Generic.List<MeterHex> meterHexes);
    }
}
