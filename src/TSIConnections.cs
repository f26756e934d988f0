using System.Collections.Generic;

namespace TallyConsoleApplication
{
    /// <summary>
    /// The TSI systems the console has started connecting to. Used from the UI, timer and
    /// scheduler threads, so every access is locked, and GetCurrentConnections returns a copy
    /// that callers may iterate while connections are removed.
    /// </summary>
    public class TSIConnections
    {
        private List<TSISystem> _connections = new List<TSISystem>();
        private object _lock = new object();

        /// <summary>
        /// A system already in the list is not added twice.
        /// </summary>
        public void AddConnection(TSISystem tsi)
        {
            lock (_lock)
            {
                if (tsi != null && !_connections.Contains(tsi))
                {
                    _connections.Add(tsi);
                }
            }
        }

        public void RemoveConnection(TSISystem tsi)
        {
            lock (_lock)
            {
                _connections.Remove(tsi);
            }
        }

        public List<TSISystem> GetCurrentConnections()
        {
            lock (_lock)
            {
                return new List<TSISystem>(_connections);
            }
        }
    }
}
