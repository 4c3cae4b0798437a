/*
 * Contracts for a queue consumer that is started with Start and for an asynchronous sender of one
 * object.
 */
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Common.RabbitMq
{
    public interface IRabbitConsumer
    {
        void Start();
    }

    public interface IRabbitSender
    {
        Task Send(object data);
    }

}
