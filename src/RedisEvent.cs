/*
 * Wraps one public StackExchange.Redis ISubscriber field; the class has no behavior.
 */
using StackExchange.Redis;

namespace TallyConsoleApplication
{
    class RedisEvent
    {
        public ISubscriber Subscription;
    }
}
