/*
 * Pairs a Reading with a request URI string.
 */
namespace Contracts {
    public class UriReading {
        public Reading reading { get; set; }

        public string requestUri { get; set; }
    }
}
