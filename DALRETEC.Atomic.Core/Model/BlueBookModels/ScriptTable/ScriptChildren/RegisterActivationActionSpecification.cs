/*
 * Turns a register-activation script action into an ActionSpecificationOutput, using the
 * parameter's hex string, converted to ASCII, as tariffName.
 */
using Contracts;
using System;

namespace DALRETEC.Atomic.Core.Model.BlueBookModels.ScriptTable.ScriptChildren
{
    public class RegisterActivationActionSpecification : ActionSpecification
    {
        public override ActionSpecificationOutput toActionSpecificationOutput()
        {
            try
            {
                ActionSpecificationOutput output = new ActionSpecificationOutput();

                output.class_id = this.class_id;
                output.logical_name = this.logical_name;
                // parameter.val must be a string; any other type fails the cast and the exception
                // is rethrown.
                output.tariffName = Contracts.Utility.ConvertHexStrToAsciiStr((string)this.parameter.val);

                return output;
            }
            catch(Exception)
            {
                throw;
            }
        }
    }
}
