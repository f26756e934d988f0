/*
 * Carries one queued message: its command, whether a reply is awaited, its payload and parameters,
 * and its progress.
 */
using System.Net.Sockets;

namespace TallyConsoleApplication.Communication
{
    public class MessageRequest
    {
        public MessageScheduler.MessageCommand cmd;
        public bool waitForResponse;
        public object msgData;
        public object[] msgParameters;

        public MessageScheduler.MessageProgress msgProgress;
    }
}
