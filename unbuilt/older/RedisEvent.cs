/*
 * Holds the subscriber that SubscribeTask obtains for one listener connection.
 */
using StackExchange.Redis;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    class RedisEvent
    {
        public ISubscriber Subscription;
    }
}
