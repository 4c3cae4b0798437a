/*
 * Turns a disconnect-control script action into an ActionSpecificationOutput. It copies the class
 * id and logical name and puts a readable connection state into tariffName. A write-attribute
 * action takes the state from the written value. Any other service takes it from the method index.
 */
using System;
using Contracts;

namespace DALRETEC.Atomic.Core.Model.BlueBookModels.ScriptTable.ScriptChildren
{
    public class DisconnectControlStateActionSpecification : ActionSpecification
    {
        public override ActionSpecificationOutput toActionSpecificationOutput()
        {
            try
            {
                ActionSpecificationOutput output = new ActionSpecificationOutput();

                output.class_id = this.class_id;
                output.logical_name = this.logical_name;

                if(this.service_id == ServiceId.WriteAttribute)
                {
                    // The cast unboxes parameter.val, so it succeeds only when the value is boxed
                    // as a byte. Any other type throws InvalidCastException, which reaches the
                    // caller.
                    switch((byte)this.parameter.val)
                    {
                        case 0:
                            output.tariffName = "Disconnected";
                            break;
                        case 1:
                            output.tariffName = "Connected";
                            break;
                        case 2:
                            output.tariffName = "Ready For Reconnection";
                            break;
                        default:
                            output.tariffName = "Unknown";
                            break;
                    }
                }
                else
                {
                    // Here the index selects the state: 1 gives Disconnected and 2 gives
                    // Connected. Any other index, such as 0 or 3, gives Unknown.
                    switch((byte)this.index)
                    {
                        case 1:
                            output.tariffName = "Disconnected";
                            break;
                        case 2:
                            output.tariffName = "Connected";
                            break;
                        default:
                            output.tariffName = "Unknown";
                            break;
                    }
                }


                return output;
            }
            catch(Exception)
            {
                // The catch only rethrows with throw;, so callers see the original exception and
                // stack trace.
                throw;
            }
        }
    }
}
