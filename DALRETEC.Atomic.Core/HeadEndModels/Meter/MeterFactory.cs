/*
 * Two factories turn configuration strings into the meter-side objects of a head-end connection.
 * MeterFactory chooses a concrete DlmsCosemMeter subclass (or a data concentrator) from a
 * meter-type string, from the prefix of a logical device name, or from a fixed class for the RF,
 * digital and UDP cases. MeterComponentsFactory then builds the pieces one meter talks through: a
 * protocol object picked by ApplicationProtocol, and Wrapper variants whose constructor values
 * depend on the client kind and meter name. Every creation method is virtual, so a subclass can
 * override individual mappings.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Contracts;
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Core.Classes.Class17Components;
using DALRETEC.Atomic.Core.CosemApdus;
using DALRETEC.Atomic.Core.DataConcentratorSpecific_Packets;
using DALRETEC.Atomic.Core.DigitalMetersPackets;
using DALRETEC.Atomic.Core.HeadEndModels.Dcus;
using DALRETEC.Atomic.Core.HeadEndModels.Meter.DlmsCosemMeterChildren;
using DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols;
using DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.WrapperBasedChildren;
using DigitalWrapperBased = DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.WrapperBasedChildren.DigitalWrapperBased;
using DlmsCosemMeterChildren_DigitalMeter = DALRETEC.Atomic.Core.HeadEndModels.Meter.DlmsCosemMeterChildren.DigitalMeter;
using EAAMeter = DALRETEC.Atomic.Core.HeadEndModels.Meter.DlmsCosemMeterChildren.EAAMeter;
using Fid2HxeMeter = DALRETEC.Atomic.Core.HeadEndModels.Meter.DlmsCosemMeterChildren.Fid2HxeMeter;
using HdlcBased = DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.HdlcBased;
using LyDc12WrapperBased = DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.WrapperBasedChildren.LyDc12WrapperBased;
using LyeMeter = DALRETEC.Atomic.Core.HeadEndModels.Meter.DlmsCosemMeterChildren.LyeMeter;
using OldHxeMeter = DALRETEC.Atomic.Core.HeadEndModels.Meter.DlmsCosemMeterChildren.OldHxeMeter;
using PrgMeter = DALRETEC.Atomic.Core.HeadEndModels.Meter.DlmsCosemMeterChildren.PrgMeter;
using RFWrapperBased = DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.WrapperBasedChildren.RFWrapperBased;
using SAanaMeter = Solnevik.Core.SolnevikMeter;
using SaaDcu = DALRETEC.Atomic.Core.HeadEndModels.Dcus.SaaDcu;
using TfcMeter = DALRETEC.Atomic.Core.HeadEndModels.Meter.DlmsCosemMeterChildren.TfcMeter;
using WrapperBased = DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.WrapperBased;
using BscMeter = DALRETEC.Atomic.Core.HeadEndModels.Meter.DlmsCosemMeterChildren.BscMeter;
using DisposingMechanism = Hes.Models.MeterDisconnectionMechanisms.DisposingMechanism;
using Solrifen.Core;
using DlmsCosemMeterChildren_SolrifenDlmsMeter = DALRETEC.Atomic.Core.HeadEndModels.Meter.DlmsCosemMeterChildren.SolrifenDlmsMeter;

namespace DALRETEC.Atomic.Core.HeadEndModels.Meter
{
    public class MeterFactory
    {
        /// <summary>
        /// Matches meterType exactly and case-sensitively, so "lye" falls to the default branch.
        /// "FID2" and any unknown or null type both yield the base DlmsCosemMeter, and prtcl is
        /// passed unchanged to every constructor.
        /// </summary>
        public virtual DlmsCosemMeter createMeter(Socket socket, string meterType, ApplicationProtocol prtcl = ApplicationProtocol.Wrapper)
        {
            switch (meterType)
            {
                case "LYE":
                    return new LyeMeter(socket, prtcl);
                case "FID2":
                    return new DlmsCosemMeter(socket, prtcl);
                case "TFC":
                    return new TfcMeter(socket, prtcl);
                case "BSC":
                    return new BscMeter(socket, prtcl);
                case "OLDHXE":
                    return new OldHxeMeter(socket, prtcl);
                case "FID2HXE":
                    return new Fid2HxeMeter(socket, prtcl);
                case "PRG":
                    return new PrgMeter(socket, prtcl);
                case "SAA":
                    return new SaaDcu(socket, prtcl);
                case "EAA":
                    return new EAAMeter(socket, prtcl);
                case "SOLRIFEN":
                    return new DlmsCosemMeterChildren_SolrifenDlmsMeter(socket, prtcl);
                default:
                    return new DlmsCosemMeter(socket, prtcl);
            }
        }

        /// <summary>
        /// Only the UdpClient reaches the constructor; meterType and prtcl are accepted but not
        /// used, so every UDP meter is a base DlmsCosemMeter.
        /// </summary>
        public virtual DlmsCosemMeter createMeter(UdpClient udpListener, string meterType,
            ApplicationProtocol prtcl = ApplicationProtocol.Wrapper)
        {
            return new DlmsCosemMeter(udpListener);
        }

        /// <summary>
        /// Unlike the socket overload, prtcl defaults to Hdlc here.
        /// </summary>
        public virtual DlmsCosemMeter createMeter(string logicalDevName, IPAddress meterIp, int port,
            ApplicationProtocol prtcl = ApplicationProtocol.Hdlc)
        {
            // The type is the first three characters, upper-cased; for example "tfc00123" gives
            // "TFC" and a TfcMeter. A name shorter than three characters throws
            // ArgumentOutOfRangeException, and a null name throws NullReferenceException.
            string type = logicalDevName.Substring(0, 3).ToUpper();
            switch (type)
            {
                case "LYE":
                    return new LyeMeter(logicalDevName, meterIp, port, prtcl);
                case "TFC":
                    return new TfcMeter(logicalDevName, meterIp, port, prtcl);
                // The "HXE" prefix maps to OldHxeMeter; this overload has no Fid2HxeMeter or
                // PrgMeter branch.
                case "HXE":
                    return new OldHxeMeter(logicalDevName, meterIp, port, prtcl);
                case "BSC":
                    return new BscMeter(logicalDevName, meterIp, port, prtcl);
                case "EAA":
                    return new EAAMeter(logicalDevName, meterIp, port, prtcl);
                case "SOLRIFEN":
                    return new DlmsCosemMeterChildren_SolrifenDlmsMeter(logicalDevName, meterIp, port, prtcl);
                default:
                    return new DlmsCosemMeter(logicalDevName, meterIp, port, prtcl);
            }
        }

        /// <summary>
        /// Takes only the logical device name; no socket, address or protocol is supplied.
        /// </summary>
        public virtual DlmsCosemMeter createMeterRf(string logicalDevName)
        {
            return new RfMeter(logicalDevName);
        }

        /// <summary>
        /// Wraps an existing meter together with an address and name rather than opening a new
        /// connection.
        /// </summary>
        public virtual DlmsCosemMeterChildren_DigitalMeter createDigitalMeter(DlmsCosemMeter meter,
            ushort address, string meterName)
        {
            DlmsCosemMeterChildren_DigitalMeter digitalMeter = new DlmsCosemMeterChildren_DigitalMeter(meter, address,meterName);
return digitalMeter;
        }

        /// <summary>
        /// Returns the result typed as BaseMeter rather than DlmsCosemMeter, so callers cannot
        /// treat it through the DLMS meter API without a cast.
        /// </summary>
        public virtual Hes.Models.BaseMeter createSolnevikMeter(Socket socket)
        {
            return new SAanaMeter(socket);
        }

        /* Factory Methods For DcU */

        public virtual DlmsCosemMeter createDc(Socket socket, AsslistType AsslistType,
            string meterType, ApplicationProtocol prtcl = ApplicationProtocol.Wrapper)
        {
            // A LyDc12 is built only when the type is exactly "LYE" and the association list has
            // more than one element; any other case returns null, which callers must check for.
            // prtcl is not used, and a null AsslistType throws when its elements are counted.
            if (meterType == "LYE")
            {
                if (AsslistType.asslist_elements.Count() > 1)
                {
                    return new LyDc12(AsslistType, socket);
                }
            }

            return null;
        }

        /// <summary>
        /// Same selection rule as the overload above, with the meter information also handed to the
        /// LyDc12 constructor.
        /// </summary>
        public virtual DlmsCosemMeter createDc(Socket socket,
            Hes.Models.MeterInformationManager meterInfo, AsslistType AsslistType,
            string meterType, ApplicationProtocol prtcl = ApplicationProtocol.Wrapper)
        {
            if (meterType == "LYE")
            {
                if (AsslistType.asslist_elements.Count() > 1)
                {
                    return new LyDc12(AsslistType, meterInfo, socket);
                }
            }

            return null;
        }
    }

    /// <summary>
    /// Builds the per-meter helpers: the protocol object, the wrapper variants and the
    /// disconnection mechanism.
    /// </summary>
    public class MeterComponentsFactory
    {
        public virtual MeterProtocols.IMeterProtocol createMeterProtocol(
            DlmsCosemMeter meter, ApplicationProtocol prtcl = ApplicationProtocol.Wrapper, string tag = "")
        {
            // Stays null for any ApplicationProtocol value without a case below, so the method can
            // return null.
            IMeterProtocol mtrProtocol = null;

            switch (prtcl)
            {
                case ApplicationProtocol.Wrapper:

                    // The tag is compared exactly and only matters for the Wrapper protocol; for
                    // example "lydc12" still gets a plain WrapperBased.
                    if (tag == "LYDC12")
                    {
                        mtrProtocol = new LyDc12WrapperBased(meter);
                    }
                    else
                    {
                        mtrProtocol = new WrapperBased(meter);
                    }

                    break;
                case ApplicationProtocol.Hdlc:
                    mtrProtocol = new HdlcBased(meter);
                    break;
                case ApplicationProtocol.RFWrapper:
                    mtrProtocol = new RFWrapperBased(meter);
                    break;
                case ApplicationProtocol.DigitalWrapper:
                    mtrProtocol = new DigitalWrapperBased(meter);
                    break;
            }

            return mtrProtocol;
        }

        public virtual Wrapper createWrapper(string publicOrmanagementClient, string meterName = "",
            ushort SapOfTheMeter = 1)
        {
            // The catch rethrows unchanged, so an unrecognised client string surfaces as
            // Exception("Unknown Client"), and a null client string surfaces as
            // NullReferenceException from ToUpper.
            try
            {
                // The comparison is case-insensitive because the input is upper-cased first; the
                // public client always gets 16 as the second constructor argument.
                if (publicOrmanagementClient.ToUpper() == "PUBLIC_CLIENT")
                {
                    return new Wrapper(1,
                        16, SapOfTheMeter);
                }
                else if (publicOrmanagementClient.ToUpper() == "MANAGEMENT_CLIENT")
                {
                    // Contains is case-sensitive, so "LYE0042" gets 48 and "lye0042" gets 1. A
                    // null meterName passes the empty-string check and then throws in Contains.
                    if (meterName != string.Empty && meterName.Contains("LYE"))
                    {
                        return new Wrapper(1,
                            48, SapOfTheMeter);
                    }
                    else
                    {
                        return new Wrapper(1,
                            1, SapOfTheMeter);
                    }
                }
                else
                    throw new Exception("Unknown Client");

            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Applies the same client-to-value mapping as createWrapper (16, 48 for names containing
        /// "LYE", otherwise 1), with the address appended to each DigitalMeterWrapper.
        /// </summary>
        public virtual Wrapper createDigitalWrapper(string publicOrmanagementClient,
            ushort address,
            string meterName = "",
            ushort SapOfTheMeter = 1)
        {
            try
            {
                if (publicOrmanagementClient.ToUpper() == "PUBLIC_CLIENT")
                {
                    return new DigitalMeterWrapper(1,
                        16, SapOfTheMeter, address);
                }
                else if (publicOrmanagementClient.ToUpper() == "MANAGEMENT_CLIENT")
                {
                    if (meterName != string.Empty && meterName.Contains("LYE"))
                    {
                        return new DigitalMeterWrapper(1,
                            48, SapOfTheMeter, address);
                    }
                    else
                    {
                        return new DigitalMeterWrapper(1,
                            1, SapOfTheMeter, address);
                    }
                }
                else
                    throw new Exception("Unknown Client");

            }
            catch (Exception)
            {
                throw;
            }
        }
        
        public virtual LyDc12DirectToMeterWrapper createLyDc12Wrapper(string publicOrmanagementClient,
            string meterName,  
            ushort SapOfTheMeterInDc,
            LyDc12DirectToMeterWrapper.PlcOrRs485 PlcOrRs485, 
            LyDc12DirectToMeterWrapper.DcOrMeter DcOrMeter,bool checkStatusRequest =false)
        { 
            // An unrecognised client string leaves sap at 0 rather than throwing, unlike the two
            // wrapper methods above. A null string still throws in ToUpper.
            ushort sap = 0;
            if (publicOrmanagementClient.ToUpper() == "PUBLIC_CLIENT")
            {
                sap = 16;
            }
            else if (publicOrmanagementClient.ToUpper() == "MANAGEMENT_CLIENT")
            {
                    // The management client gets 48 here whatever the meter name; there is no
                    // fallback to 1.
                    sap = 48;   
            }
             
            // The chained setter's return value is what the caller receives, and it gets the same
            // sap again along with the check-status flag, which defaults to false.
            return new LyDc12DirectToMeterWrapper(
                        sap,
                        SapOfTheMeterInDc, PlcOrRs485, DcOrMeter,meterName).setCheckStatusRequest(checkStatusRequest,sap);
        }

        /// <summary>
        /// Every meter gets a DisposingMechanism; the method is internal, so only code in the same
        /// assembly can request one.
        /// </summary>
        internal Hes.Models.MeterDisconnectionMechanisms.IDisconnectionMechanism
            createDisconnectionMechanism(DlmsCosemMeter meter)
        {
            return new DisposingMechanism(meter);
        }
    }
}
