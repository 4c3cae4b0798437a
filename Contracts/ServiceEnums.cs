/*
 * Groups request-handling enums under one class. Only MdmRequestSyncAsyncType carries DataContract
 * and EnumMember, and TariffParameter uses it for syncAsync. The other enums take implicit values
 * from 0; for example, ExternalAsync is 3 and ReturningForFurtherTry is 4.
 */
using System.Runtime.Serialization;

namespace Contracts {

    [DataContract]
    public class ServiceEnums {

        
        public enum SequentialOrParallel {
            Sequential,
            Parallel
        }

        public enum RequestTypeEnum{
            InternalSync, 
            InternalAsync, 
            ExternalSync, 
            ExternalAsync
        };

        public enum ResponseTypeEnum{
            SingleError, 
            AsyncAcknoledge, 
            SyncCompleteParameter, 
            AsyncPartialParameter, 
            ReturningForFurtherTry
        };


        [DataContract]
        public enum MdmRequestSyncAsyncType {
            [EnumMember]
            Sync,
            [EnumMember]
            Async
        }

    }

}
