/*
 * Pairs a command with its payload bytes, progress counters, a wait-for-response flag and the
 * Network connection it belongs to.
 */
namespace TallyConsoleApplication.Communication
{
	public class Message
	{
		public MessageScheduler.MessageCommand	cmd;
		public byte[]							buffer;
		public MessageScheduler.MessageProgress	progress;
		public bool								waitForResponse;
		public Network							connectionSource;
		public Message()
		{
			progress.invokeProgressBar = false;
			progress.msgIndex = 0;
			progress.msgTotal = 0;
		}
	}
}
