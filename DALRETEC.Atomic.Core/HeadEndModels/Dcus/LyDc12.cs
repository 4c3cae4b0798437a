using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using DALRETEC.Atomic.Core.Classes.Class17Components;
using DALRETEC.Atomic.Core.HeadEndModels.Meter;
using Hes.Models;

namespace DALRETEC.Atomic.Core.HeadEndModels.Dcus
{
    /// <summary>
    /// Landis-Gyr DC 
    /// </summary>
    public class LyDc12 : DlmsCosemDataConcentrator
    {
        // I need this for CTB 
        public LyDc12(AsslistType asslistType, MeterInformationManager meterInfo,
            Socket socket) :
            base(asslistType, meterInfo, socket)
        { }

        // This constructor is for challenge side of CTB
        public LyDc12(AsslistType asslistType,
            Socket socket) :
            base(asslistType, socket)
        { }

        public override DlmsCosemMeter createDcItself()
        {
            DlmsCosemMeter dcuCosemMeter = new MeterFactory().createMeter(this.socket, "LYE");
            // Element 0 of the association list always describes the concentrator itself, so an
            // empty list fails here.
            dcuCosemMeter.assignMeterName(this.asslistType.asslist_elements[0].logicalDeviceName);
            return dcuCosemMeter;
        }

        /// <summary>
        /// This method create related meter for each DC
        /// </summary>
        /// <returns></returns>
        public override List<DlmsCosemMeter> createDcChildMeters()
        {
            List<DlmsCosemMeter> cosemMeters = new List<DlmsCosemMeter>();
            MeterFactory meterFacory = new MeterFactory();
            Int32 count = this.asslistType.asslist_elements.Count();
            // Starting at 1 skips the concentrator's own entry; a list of zero or one elements
            // gives no child meters.
            for (int i = 1; i < count; i++)
                try
                {
                    // Every child meter is built on the concentrator's socket, with the same meter
                    // type as the concentrator.
                    DlmsCosemMeter cosemMeter = meterFacory.createMeter(this.socket, "LYE");
                    cosemMeter.assignMeterName(this.asslistType.asslist_elements[i].logicalDeviceName);
                    cosemMeter.Sap = this.asslistType.asslist_elements[i].SAP;
                    cosemMeters.Add(cosemMeter);
                }
                catch (Exception e)
                { }
            return cosemMeters;
        }

        /// <summary>
        /// To avoid problem during AARQ-AARE with LyDc12 in successive usage (like in transient mode)
        /// we need to deassociate and release every time, and make association again.
        /// </summary>
        /// <returns></returns>
        public override bool shouldMakeAssociationEachTime()
        {
            return true;
        }
    }
}
