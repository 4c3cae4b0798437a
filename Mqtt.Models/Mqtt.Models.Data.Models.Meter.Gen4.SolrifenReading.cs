/*
 * Extends UriReading with the response URI and the raw request and response payload texts.
 */
using Contracts;
using DALRETEC.Atomic.Common;

namespace Mqtt.Models
{
    public class SolrifenUriReading : UriReading
    {
        public string responseUri { get; set; }
        public string requestPayload { get; set; }
        public string responsePayload { get; set; }
    }
}
