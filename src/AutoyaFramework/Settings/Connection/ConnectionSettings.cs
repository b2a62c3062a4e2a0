/*
 * Holds a connection setting that switches chunked transfer off at compile time.
 */
namespace AutoyaFramework.Settings.Connection {
    public class ConnectionSettings {
        public const bool useChunkedTransfer = false;
    }
}
