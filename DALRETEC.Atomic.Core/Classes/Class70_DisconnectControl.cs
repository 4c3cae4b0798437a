/*
 * Describes class 70 (id 70): output state as boolean attribute 2, control state and control mode
 * as enum attributes 3 and 4, and two mandatory methods, remote disconnect (1) and remote
 * reconnect (2). The nested enums give names to the numeric values.
 */
using DALRETEC.Atomic.Core.Classes.ClassesComponents;
using static Contracts.Data_Formats;

namespace DALRETEC.Atomic.Core.Classes
{
    public class Class70_DisconnectControl : ClassesBase
    {
        public override ushort classId => 70;
        /// <summary>
        /// Throws when read; DisconnectControlObject supplies the fixed id.
        /// </summary>
        public override string instanceId => throw new System.NotImplementedException();

        /// <summary>
        /// Unnumbered, so the members take 0, 1 and 2: Disconnected = 0, Connected = 1,
        /// Ready_for_reconnection = 2.
        /// </summary>
        public enum ControlStateEnum
        {
            Disconnected, Connected, Ready_for_reconnection
        }
        /// <summary>
        /// Numbered from 1, matching the method numbers that remote_disconnect and remote_reconnect
        /// below return.
        /// </summary>
        public enum ControlFuncEnum
        {
            remote_disconnect = 1, remote_reconnect = 2
        }
        // attributes
        public AttributeDescription outputState
        {
            get
            {
                return new AttributeDescription
                {
                    attribute = 2,
                    dataType = Data.boolean
                };
            }
        }
        public AttributeDescription controlState
        {
            get
            {
                return new AttributeDescription
                {
                    attribute = 3,
                    dataType = Data.ENUM
                };
            }
        }
        public AttributeDescription controlMode
        {
            get
            {
                return new AttributeDescription
                {
                    attribute = 4,
                    dataType = Data.ENUM
                };
            }
        }


        // methods
        public MethodDescription remote_disconnect
        {
            get
            {
                // Unlike the class 6 and class 17 methods, both methods here are marked Mandatory.
                return new MethodDescription { attribute = 1, M_O = MethodDescription.MandatoryOptional.Mandatory };
            }
        }
        public MethodDescription remote_reconnect
        {
            get
            {
                return new MethodDescription { attribute = 2, M_O = MethodDescription.MandatoryOptional.Mandatory };
            }
        }
    }
}
