/*
 * Base class for RabbitMQ consumers: subclasses implement Handle for each delivery and may read
 * the message body as a new byte array or as UTF-8 text.
 */
using System.Linq;
using System.Text;
using RabbitMQ.Client.Events;

namespace DALRETEC.Atomic.Common.RabbitMq
{
    public abstract class IRabbitReceiver
    {
        public string GetStringData(BasicDeliverEventArgs ea)
        {
            // Decoding assumes the publisher sent UTF-8 text.
            string message = Encoding.UTF8.GetString(GetByteArrayData(ea));

            return message;
        }

        public byte[] GetByteArrayData(BasicDeliverEventArgs ea)
        {
            byte[] messageByte = ea.Body.ToArray();
            return messageByte;
        }
        public abstract void Handle(object sender, BasicDeliverEventArgs ea);
    }

}
