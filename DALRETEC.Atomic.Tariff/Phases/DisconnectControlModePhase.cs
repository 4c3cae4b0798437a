/*
 * Writes one control-mode value to the meter's disconnect control object and reports whether the
 * write succeeded. set builds a capture definition from the object's class id, control-mode
 * attribute and logical name. It sends the value as an ENUM in a single Set, and on failure it
 * passes the reading qualities to the injected tariff logger.
 */
using Contracts;
using DALRETEC.Atomic.Core.Classes;
using DALRETEC.Atomic.Core.Classes.Class70_Objects;
using DALRETEC.Atomic.Core.Services;
using DALRETEC.Atomic.Tariff.TariffResultLogger;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Tariff.Phases
{
    public class DisconnectControlModePhase
    {
		private ITariffLogger _iTariffLogger;
		public DisconnectControlModePhase(ITariffLogger iTariffLogger)
		{
			_iTariffLogger = iTariffLogger;
		}

		internal async Task<bool> set(Meter meter, byte controlMode)
        {
			try
			{
				var disconnectControlObject = new DisconnectControlObject();
				//🔨✏ connect.control_mode
				Capture_Definition CaptureExecutionTime = new Capture_Definition()
				{
					class_id = disconnectControlObject.classId,
					attributeOrMethod_index = disconnectControlObject.controlMode.attribute,
					logical_name = disconnectControlObject.instanceId,
				};

				var reading = await BasicServices
				   .SingleGetSetAction(meter, new Reading()
				   {
					   capture_Definition = CaptureExecutionTime,
					   ValueTLV = new TLV(Data_Formats.Data.ENUM,
				   0, controlMode),
				   }, BasicServices.GetSetAction.Set, 0, true);
				// Last() throws when LatestReadingQualities is empty; that exception lands in the
				// catch below and the method returns false.
				reading.LatestReadingQualities.Last().AdditionalComment = "Setting Disconnect Control Mode ";
				var res = Common.ResultChecker.SingleCheckSuccess(reading);
				if (!res)
				{
					_iTariffLogger.log(reading.LatestReadingQualities, " Setting Disconnect Control Mode Failed");
				}
				return res;
			}
			catch (Exception e)
			{
				// Any exception, from the write or from inspecting its result, becomes a logged
				// failure and a false return instead of reaching the caller.
				_iTariffLogger.log(false, " Setting Disconnect Control Mode Failed");
				return false;
			}
		}
    }
}
