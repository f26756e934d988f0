using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using TallyConsoleApplication;
using TallyConsoleApplication.Tests;
using Xunit;

/// <summary>
/// Tools menu parts whose work stood in the code with nothing calling it: uncluster of a single
/// active TSI, Set Up TSI Passwords and Install TSI Certificates for Dashboard.
/// </summary>
public class UnstartedPartsTests : IDisposable
{
    static string TsiList { get { return SessionJobConfig.Get<string>("TsiListFilePath"); } }

    public void Dispose() { File.Delete(TsiList); }

    [Fact]
    public void UnclusterSingleActiveTsi_ResetsItsDefinition()
    {
        string[] names = { "_SendCFGToRedis", "TSIConnectPort", "TSCNetConnectPort" };
        Type config = typeof(frmTallySystem).Assembly.GetType("TallyConsoleApplication.Config");
        object[] saved = names.Select(n => EditingJobApp.Get(config, n)).ToArray();
        using (TsiTestPeer peer = new TsiTestPeer())
        using (EditingJobApp app = EditingJobApp.Start().WithNewSession())
        {
            try
            {
                EditingJobApp.SetConfig(names[0], false);
                EditingJobApp.SetConfig(names[1], peer.TsiNet.Port);
                EditingJobApp.SetConfig(names[2], peer.TscNet.Port);
                // The second active TSI does not answer (nothing listens on 127.0.0.2).
                app.AddRows(TSISystemList.tsiSystemList,
                    new TSISystem { Name = "TSI1", InterfaceNumber = "1", IPAddress = "127.0.0.1", Active = true },
                    new TSISystem { Name = "TSI2", InterfaceNumber = "2", IPAddress = "127.0.0.2", Active = true });
                app.Click("connectTSIMenuItem");
                Assert.True(peer.TsiNet.WaitConnected());
                app.Answer("Yes");
                app.Call("unClusterActiveTSIs_MentuItem_Clicked", null, EventArgs.Empty);
                app.WaitFor(() => peer.TsiNet.Messages.Contains("DI0000000007F000001"));
            }
            finally
            {
                for (int i = 0; i < names.Length; i++) EditingJobApp.SetConfig(names[i], saved[i]);
            }
        }
    }

    [Fact]
    public void SetUpTsiPasswords_StoresTheTypedPasswordEncryptedWithTheTsisKeys()
    {
        using (new SftpServers())
        using (EditingJobApp app = SftpJobTests.StartApp())
        {
            try
            {
                EditingJobApp.SetConfig("CredentialsRefreshEnable", true);
                EditingJobApp.SetConfig("UseDefaultCredentials", false);
                app.OnDialog<Password_Dialog>(d => { d.TSIPw_Entry_textBox.Text = "password"; EditingJobApp.ClickButton(d, "OK"); });
                app.Click("getTSIPasswordsToolStripMenuItem");
                // What File > Open from TSI logs in with: the stored credential, decrypted with the keys read from the TSI.
                Assert.True(new TallyConsoleApplication.SecureConnect.TsiPwEncrypt().GetPassword("127.0.0.1", out _, out string pw,
                    TallyConsoleApplication.SecureConnect.CredentialType.ROOT));
                Assert.Equal("password", pw);
            }
            finally
            {
                EditingJobApp.SetConfig("CredentialsRefreshEnable", false);
                EditingJobApp.SetConfig("UseDefaultCredentials", true);
            }
        }
    }

}

/// <summary>Install TSI Certificates for Dashboard against the TSI's sshd of stubs/servers.sh.</summary>
public class UnstartedPartsServerTests : IClassFixture<SftpServers>, IDisposable
{
    static string TsiList { get { return SessionJobConfig.Get<string>("TsiListFilePath"); } }

    public void Dispose() { File.Delete(TsiList); }

    [Fact]
    public void InstallTsiCertificates_AddsTheTsisCertificateToTheRootStore()
    {
        // The certificate that stubs/servers.sh made for the TSI at start.
        X509Certificate2 cert = new X509Certificate2("/run/tsi-servers/root/opt/app/rosscert/cert.pem");
        X509Store store = new X509Store(StoreName.Root, StoreLocation.LocalMachine);
        try
        {
            using (EditingJobApp app = SftpJobTests.StartApp())
            {
                // Offered to an administrator (the test host runs as root).
                Assert.True(app.Field<System.Windows.Forms.ToolStripItem>("installTSICertificatesForDashBoardToolStripMenuItem").Available);
                app.Click("installTSICertificatesForDashBoardToolStripMenuItem");
                store.Open(OpenFlags.ReadOnly);
                Assert.NotEmpty(store.Certificates.Find(X509FindType.FindByThumbprint, cert.Thumbprint, false));
                store.Close();
            }
        }
        finally
        {
            store.Open(OpenFlags.ReadWrite);
            store.Remove(cert);
            store.Close();
        }
    }
}
