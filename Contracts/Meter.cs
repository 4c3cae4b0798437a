/*
 * Describes one meter for data contract serialization and works out the connection interface used
 * to reach it. getActiveConnectionInteface takes the dcu's own interface when
 * meterConnectionInterface.dcu is set, and meterConnectionInterface itself otherwise. It caches
 * that choice in a private field.
 */
using System;
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Contracts {
    [DataContract]
    public class Meter {
        /// <summary>
        /// Cache for getActiveConnectionInteface. Once it is set, later calls return it even if
        /// meterConnectionInterface is replaced. It has no DataMember, so it is not serialized.
        /// </summary>
        private MeterConnectionInterface _meterConnectionInterface;

        [DataMember]
        public int MRid { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string MacId { get; set; }

        [DataMember]
        public long MeterTrackingCode { get; set; }

        [DataMember]
        public MeterConnectionInterface meterConnectionInterface { get; set; }

        [DataMember]
        public CalendarType calendar { get; set; }

        [DataMember]
        public string phoneNumber { get; set; }

        public MeterConnectionInterface getActiveConnectionInteface() {
            if (_meterConnectionInterface == null) {
                if (meterConnectionInterface == null) {
                    // Both throws leave the cache empty, so a later call checks the interfaces
                    // again.
                    throw new Exception("MeterConnectionInterface for Meter = " +
                                        this.Name + " Must Not be null");
                }

                if (meterConnectionInterface.dcu != null) {
                    if (meterConnectionInterface.dcu.meterConnectionInterface != null) {
                        _meterConnectionInterface = meterConnectionInterface.dcu.meterConnectionInterface;
                    }
                    else {
                        throw new Exception("DcuConnectionInterface Must Not be null");
                    }
                }
                else {
                    _meterConnectionInterface = meterConnectionInterface;
                }
            }

            return _meterConnectionInterface;
        }
    }

}
