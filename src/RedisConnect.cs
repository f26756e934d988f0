/*
 * Opens a Redis connection to a given host after looking up stored credentials for that host
 * through TsiPwEncrypt. On success it returns the connected multiplexer. If no credential is
 * found, or if any step throws, it logs the failure and returns null. The progress field records
 * the last stage reached, so the catch block can report where the attempt stopped.
 */
using System;
using System.Net;
using StackExchange.Redis;
using Logger = TallyConsoleApplication.Trace;
using System.Security.Authentication;
using System.Net.Sockets;
using TallyConsoleApplication.SecureConnect;

namespace TallyConsoleApplication
{
    internal class RedisConnect
    {
        /// <summary>
        /// This is an instance field, so calls that share one RedisConnect overwrite each other's
        /// stage marker.
        /// </summary>
        string progress = Utils.__LINE__(13);
        // Connect to interface Config Database using text or object Command
        public ConnectionMultiplexer Connect(string IPAddress, string Port = "", int timeout = 3000)
        {

            try{
            var options = new ConfigurationOptions();
            progress = Utils.__LINE__(21);
                if (Utils.StringIsPopulated(Port)) {
          
                    // The port is joined with a colon, so host "h" with port "6379" becomes
                    // "h:6379". This combined string is also the key used for the credential
                    // lookup below.
                    IPAddress = IPAddress + ":" + Port;
        
                }
                TSIOpenSettings tsiSettings = new TSIOpenSettings();

                string username, password;
                username = password = "";


                TsiPwEncrypt tpe = new TsiPwEncrypt();
                Utils.WriteDebugOutput37("Calling GetPassword (Redis) ", $"{Utils.__FUNCTION__("Connect")}",Utils.__LINE__(34),false,true);                
                progress = Utils.__LINE__(36);
                if (tpe.GetPassword(IPAddress, out username, out password, CredentialType.REDIS))
                {
                    progress = Utils.__LINE__(40);

                    Utils.Valid(!string.IsNullOrEmpty(password), "Redis Credential null", $"{Utils.__FUNCTION__("Connect")}", Utils.__LINE__(42), false);
                    
                    options.EndPoints.Add(IPAddress);
                    options.ConnectTimeout = timeout;
                    // An empty password is replaced by a fixed fallback literal before connecting.
                    options.Password = !string.IsNullOrEmpty(password) ? password : "REDIS_DEFAULT_PASSWORD";
                    progress = Utils.__LINE__(48);
                    // ConnectTimeout is given in milliseconds, so the default timeout of 3000
                    // allows three seconds.
                    ConnectionMultiplexer conn = ConnectionMultiplexer.Connect(options);
                    Utils.Valid(conn != null, "Redis Credential null", $"{Utils.__FUNCTION__("Connect")}", Utils.__LINE__(54), false);
                    progress = Utils.__LINE__(56);
                    return conn;
                }
                else
                {
                    Utils.WriteErrorLog("Error Connecting Redis: credential not found ", Utils.__FUNCTION__("Connect"), Utils.__LINE__(62));
                    return null;
                }
            }
            
            catch (Exception ex)
            {
                Logger.WriteException(ex, false);
                Utils.WriteDebugOutput37("Error "+ex.Message + " " + progress, Utils.__FUNCTION__("Connect"), Utils.__LINE__(69),false,true);
                Utils.WriteErrorLog($"Error Connecting Redis: prog:{progress} : err={ex.Message} CredsUsage={Config.UseDefaultCredentials.ToString()},{Config.defaultCredentialsUsageCode.ToString()} ", Utils.__FUNCTION__("Connect"), Utils.__LINE__(75));
                // The exception message is tested for AuthenticationFailure, and that result is
                // passed to Utils.Valid with a message specific to a wrong credential.
                Utils.Valid(!ex.Message.Contains("AuthenticationFailure"),
                    $"TSI-4000 wrong database credential: \nCheck credential usage settings",$"{Utils.__FUNCTION__("Connect")}", Utils.__LINE__(77), true);
                return null;
            }

        }
    }
}
