/*
 * Models a meter reached through a parent concentrator. It wraps the given meter in a DigitalDcu,
 * borrows that parent's connection manager, and builds a digital wrapper that carries this meter's
 * own address. Disconnects are passed on to the parent.
 */
using DALRETEC.Atomic.Core.CosemApdus;
using DALRETEC.Atomic.Core.HeadEndModels.Dcus;
using Hes.Models.TransportLayers;
using Contracts;

using Newtonsoft.Json;
using static DALRETEC.Atomic.Common.Consts;
using DALRETEC.Atomic.Common.Specifications.Base.Meter;
using DALRETEC.Atomic.Core.Model;
using DALRETEC.Atomic.Core.HeadEndModels.Meter.AuthenticationMechanisms;
using DALRETEC.Atomic.Core.HeadEndModels.Meter.AuthenticationMechanisms.HlsChildren;
using DALRETEC.Atomic.Common;

namespace DALRETEC.Atomic.Core.HeadEndModels.Meter.DlmsCosemMeterChildren
{
    public class DigitalMeter : DlmsCosemMeter
    {
        /// <summary>
        /// Held so the intializeMeter override can assign the name after base initialization.
        /// </summary>
        string digitalMeterName;
        public ushort Address { get; set; }
        /// <summary>
        /// Order matters: parentDc, Address and digitalMeterName must be set before intializeMeter
        /// runs, because the override reads digitalMeterName right after base initialization.
        /// </summary>
        public DigitalMeter(DlmsCosemMeter dcu, ushort address, string digitalMeterName)
        {
            this.parentDc = new DigitalDcu(dcu);
            this.Address = address;
            this.digitalMeterName = digitalMeterName;
            this.intializeMeter(ApplicationProtocol.DigitalWrapper);
        }
        public override void intializeMeter(ApplicationProtocol prtcl)
        {
            base.intializeMeter(prtcl);
            this.assignMeterName(digitalMeterName);
        }
        public override Wrapper createWrapper(string publicOrmanagementClient,
           string meterName = "", ushort SapOfTheMeter = 1, string additionalInfo = "")
        {
            return this.meterComponentsFactory.createDigitalWrapper(publicOrmanagementClient, this.Address, meterName, SapOfTheMeter);
        }
        /// <summary>
        /// Reads and writes both go through parentDc, so this meter keeps no connection manager of
        /// its own and parentDc must be set before either is used.
        /// </summary>
        public override Hes.Models.TransportLayers.IConnectionManager ConManager { get => this.parentDc.ConManager;  set => this.parentDc.ConManager = value; }

        /// <summary>
        /// Runs the base disconnect first, then the parent's; the parent step is skipped when
        /// parentDc is null.
        /// </summary>
        public override void onDisconnect()
        {
            base.onDisconnect();
            if (parentDc != null)
                parentDc.onDisconnect();
        }
    }
}
