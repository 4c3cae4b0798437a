/*
 * Supplies the server-side system title for a meter, by default built from a hex string in
 * ConfigurableConsts. The factory singleton holds one shared instance per variant. A name object
 * with a non-null DeviceName and a manufacturer code containing HXE in any case gets the
 * SoldaRoServerSystemTitle entry; anything else, including null, gets the configured default.
 */
using Contracts;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DALRETEC.Atomic.Common.Specifications.Base.Meter
{
    public class ServerSystemTitle
    {
        public virtual SystemTitle getServerSystemTitle()
        {
            return new SystemTitle(Utility.FillBytesByHexString(ConfigurableConsts.SERVER_SYSTEM_TITLE));
        }
    }

    public class ServerSystemTitleFactory
    {
        public static ServerSystemTitleFactory Instance = new ServerSystemTitleFactory();

        private Dictionary<string, ServerSystemTitle> serverSystemTitles = new Dictionary<string, ServerSystemTitle>();
        private ServerSystemTitleFactory()
        {
            serverSystemTitles.Add("OldHxe", new Specifications.Base.Meter.ServerSystemTitleChildren.SoldaRoServerSystemTitle());
            serverSystemTitles.Add("FID2", new ServerSystemTitle());
        }

        /// <summary>
        /// The same shared instance is returned on every call, so callers should not alter it.
        /// </summary>
        public virtual ServerSystemTitle createServerSystemTitle(COSEMLogicalDeviceName cOSEMLogicalDeviceName)
        {
            var defaultSyTitle = serverSystemTitles["FID2"];
            if (cOSEMLogicalDeviceName != null )
            {
                if (cOSEMLogicalDeviceName.DeviceName != null && cOSEMLogicalDeviceName.ManufacturerCode.ToUpper().Contains("HXE"))
                {
                    return serverSystemTitles["OldHxe"];
                }
            }
            return defaultSyTitle;
        }
    }
}
