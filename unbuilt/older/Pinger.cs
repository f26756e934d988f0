namespace TallyConsoleApplication
{
    class Pinger
    {
        /// <summary>
        /// Returns true only on a Success reply; a PingException yields false.
        /// </summary>
        public static bool PingHost( string nameOrAddress )
        {
            bool pinged = false;
            System.Net.NetworkInformation.Ping pingSender = null;

            try
            {
                pingSender = new System.Net.NetworkInformation.Ping();
                pinged = (pingSender.Send( nameOrAddress ).Status == System.Net.NetworkInformation.IPStatus.Success);
            }
            catch (System.Net.NetworkInformation.PingException)
            {

            }
            finally
            {
                // Dispose runs even when Send throws.
                if (pingSender != null)
                    pingSender.Dispose();
            }

            return pinged;
        }

    }
}
