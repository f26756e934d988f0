using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace TallyConsoleApplication.Tests
{
    /// <summary>
    /// Answers the modal dialogs a job opens (message boxes, file dialogs, the program's own
    /// dialogs) from a WinForms timer, which keeps ticking inside their modal loop, and records
    /// what was shown. Message boxes get "No" when they offer it, otherwise OK; file dialogs get
    /// FileToPick typed in and "Open"/"Save" pressed; other forms go to Answer, else Cancel.
    /// Exceptions escaping an event handler are recorded in Unhandled and the program goes on, as
    /// after "Continue" in the .NET unhandled-exception dialog (mono would exit the application).
    /// </summary>
    public sealed class SessionJobDialogs : IDisposable
    {
        readonly Timer timer = new Timer { Interval = 25 };
        public readonly List<string> Shown = new List<string>();
        public readonly List<Exception> Unhandled = new List<Exception>();
        public Func<Form, bool> Answer;
        public string FileToPick;
        int fileDialogSteps;
        public DialogResult? MessageBoxAnswer;

        public SessionJobDialogs()
        {
            timer.Tick += delegate { AnswerOpenDialogs(); };
            timer.Start();
            Application.ThreadException += RecordUnhandled;
        }

        void RecordUnhandled(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            Unhandled.Add(e.Exception);
        }

        public string ShownText
        {
            get { return string.Join(" || ", Shown) + " | unhandled: " + string.Join(" || ", Unhandled.Select(e => e.GetType().Name + ": " + e.Message)); }
        }

        void AnswerOpenDialogs()
        {
            if (fileDialogSteps > 0 && !Application.OpenForms.Cast<Form>().Any(f => f.Visible && f.GetType().FullName == "System.Windows.Forms.CommonDialog+DialogForm"))
            {
                fileDialogSteps = 0;
                FileToPick = null;
            }
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
            {
                if (!f.Visible || !f.Modal)
                    continue;
                List<Control> controls = All(f).ToList();
                if (f.GetType().FullName == "System.Windows.Forms.MessageBox+MessageBoxForm")
                {
                    object text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(f);
                    Shown.Add(f.Text + ": " + text);
                    bool offersNo = controls.OfType<Button>().Any(b => b.DialogResult == DialogResult.No);
                    f.DialogResult = MessageBoxAnswer ?? (offersNo ? DialogResult.No : DialogResult.OK);
                }
                else if (f.GetType().FullName == "System.Windows.Forms.CommonDialog+DialogForm")
                {
                    // Mono's file dialog: for Open, first the folder is typed and opened (the
                    // dialog may start in a folder that does not exist), then the file; for Save,
                    // the full path. The click is posted so this tick ends and the next one can
                    // answer a message box the dialog opens.
                    if (fileDialogSteps == 0)
                        Shown.Add("file dialog: " + f.Text);
                    ComboBox name = controls.OfType<ComboBox>().FirstOrDefault(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown);
                    Button ok = controls.OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == "Open" || b.Text.Replace("&", "") == "Save");
                    if (FileToPick != null && name != null && ok != null && fileDialogSteps < 2)
                    {
                        bool openDialog = ok.Text.Replace("&", "") == "Open";
                        name.Text = fileDialogSteps == 0 && openDialog ? Path.GetDirectoryName(FileToPick) : FileToPick;
                        fileDialogSteps += openDialog ? 1 : 2;
                        f.BeginInvoke(new MethodInvoker(ok.PerformClick));
                    }
                    else
                    {
                        f.DialogResult = DialogResult.Cancel;
                        FileToPick = null;
                        fileDialogSteps = 0;
                    }
                }
                else
                {
                    Shown.Add(f.GetType().Name + ": " + f.Text);
                    if (Answer == null || !Answer(f))
                        f.DialogResult = DialogResult.Cancel;
                }
            }
        }

        public static IEnumerable<Control> All(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control child in All(c))
                    yield return child;
            }
        }

        public void Dispose()
        {
            Application.ThreadException -= RecordUnhandled;
            timer.Stop();
            timer.Dispose();
        }
    }

    /// <summary>
    /// The program's settings class Config is internal; tests set its fields as the
    /// configuration dialog would, through reflection.
    /// </summary>
    public static class SessionJobConfig
    {
        static readonly Type type = typeof(frmTallySystem).Assembly.GetType("TallyConsoleApplication.Config", true);

        public static T Get<T>(string name)
        {
            FieldInfo field = type.GetField(name, BindingFlags.Public | BindingFlags.Static);
            if (field != null)
                return (T)field.GetValue(null);
            return (T)type.GetProperty(name, BindingFlags.Public | BindingFlags.Static).GetValue(null);
        }

        public static void Set(string name, object value)
        {
            FieldInfo field = type.GetField(name, BindingFlags.Public | BindingFlags.Static);
            if (field != null)
                field.SetValue(null, value);
            else
                type.GetProperty(name, BindingFlags.Public | BindingFlags.Static).SetValue(null, value);
        }

        public static void Call(string method, params object[] args)
        {
            type.GetMethod(method, BindingFlags.Public | BindingFlags.Static).Invoke(null, args);
        }

        public static string BackupFilesFolder { get { return Get<string>("BackupFilesFolder"); } }
        public static string LibraryFolder { get { return Get<string>("LibraryFolder"); } }
        public static List<string> MRUList { get { return Get<List<string>>("MRUList"); } }
    }

    /// <summary>
    /// The main window, shown (so Form1_Load runs as at start-up) with its folders pointed at a
    /// temporary folder the way the configuration dialog stores them (with a trailing separator),
    /// registry settings writes off (the MRU list is still written to the mono registry), and a
    /// SessionJobDialogs for everything modal.
    /// </summary>
    public sealed class SessionJobApp : IDisposable
    {
        public const string Unsaved = "<New Unsaved Session>";
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "tc-session-" + Guid.NewGuid().ToString("N"));
        public readonly SessionJobDialogs Dialogs = new SessionJobDialogs();
        public readonly frmTallySystem Form;

        public SessionJobApp()
        {
            Directory.CreateDirectory(Dir);
            SessionJobConfig.Set("EnableRegistryWrites", false);
            try
            {
                Form = new frmTallySystem();
                Form.Show();
                Application.DoEvents();
                if (frmTallySystem.mainFormControl != Form)
                    throw new InvalidOperationException("main window did not finish Form1_Load; " + Dialogs.ShownText + " " + string.Join(" ", Dialogs.Unhandled.Select(e => e.StackTrace)));
                SessionJobConfig.Set("SendCFGToRedis", false);
                SessionJobConfig.Set("OpenFolder", Dir + Path.DirectorySeparatorChar);
                SessionJobConfig.Set("BackupFilesFolder", Path.Combine(Dir, "backup") + Path.DirectorySeparatorChar);
                SessionJobConfig.Set("LibraryFolder", Path.Combine(Dir, "lib") + Path.DirectorySeparatorChar);
                Directory.CreateDirectory(SessionJobConfig.LibraryFolder);
                SessionJobConfig.MRUList.Clear();
                Click("newToolStripMenuItem");
                Dialogs.Shown.Clear();
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        public string PathOf(string fileName) { return Path.Combine(Dir, fileName); }

        public T Field<T>(string name)
        {
            return (T)typeof(frmTallySystem).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).GetValue(Form);
        }

        /// <summary>Clicks a menu item of the shown main window, given its field name.</summary>
        public void Click(string menuItemField)
        {
            Field<ToolStripMenuItem>(menuItemField).PerformClick();
            Application.DoEvents();
        }

        /// <summary>Clicks a File-menu item that opens a file dialog, and picks <paramref name="file"/> in it.</summary>
        public void ClickAndPick(string menuItemField, string file)
        {
            Dialogs.FileToPick = file;
            Click(menuItemField);
        }

        /// <summary>
        /// Fills the tables the way a session load does: grids unbound (RemoveDataSources), rows
        /// added, then UpdateUIAfterSessionLoad binds the grids again.
        /// </summary>
        public void Build(Action addRows)
        {
            Form.RemoveDataSources();
            addRows();
            Form.UpdateUIAfterSessionLoad();
            Application.DoEvents();
        }

        /// <summary>Adds a TSI the way the configuration dialog's "add TSI to session" does.</summary>
        public static TSISystem AddTsi(string name, string id, string ip)
        {
            TSISystem tsi = new TSISystem();
            tsi.Name = name;
            tsi.InterfaceNumber = id;
            tsi.IPAddress = ip;
            Tables.Add(TSISystemList.tsiSystemList, tsi);
            return tsi;
        }

        /// <summary>Adds a source row the way the source grid does (DA device first, then the row with its signal and copy destination).</summary>
        public void AddSource(string name)
        {
            Form.AddInternalDAResourceDevice();
            Source src = new Source();
            src.Name = name;
            Form.PopulateSourceTableEntry(src, Tables.sourceList.Count);
        }

        /// <summary>Adds a destination row the way the TSC importer does.</summary>
        public static void AddDestination(string name, string deviceOutput)
        {
            Destination d = new Destination();
            d.Name = name;
            d.DeviceOutput = deviceOutput;
            Tables.Add(Tables.destList, d);
            Tables.destList.ApplyFilter();
        }

        /// <summary>Writes the current tables to <paramref name="file"/> with the program's own writer.</summary>
        public void SaveTo(string file)
        {
            Exception ex = null;
            bool ok = new Session(Form).SaveSession(file, ref ex, Form);
            if (!ok)
                throw new InvalidOperationException("SaveSession failed for " + file, ex);
        }

        /// <summary>A session file holding the given TSIs (name, ip), written by the program.</summary>
        public string WriteSessionFile(string fileName, params string[] tsiNameIpPairs)
        {
            Click("newToolStripMenuItem");
            Build(() =>
            {
                for (int i = 0; i < tsiNameIpPairs.Length; i += 2)
                    AddTsi(tsiNameIpPairs[i], (i / 2 + 1).ToString(), tsiNameIpPairs[i + 1]);
            });
            string file = PathOf(fileName);
            SaveTo(file);
            Click("newToolStripMenuItem");
            return file;
        }

        public static TSISystem Tsi(string name)
        {
            return TSISystemList.tsiSystemList.GetUnsortedList().Cast<TSISystem>().FirstOrDefault(t => t.Name == name);
        }

        public static string[] TsiNames()
        {
            return TSISystemList.tsiSystemList.GetUnsortedList().Cast<TSISystem>().Select(t => t.Name).ToArray();
        }

        public void Dispose()
        {
            Session.Modified = false;
            if (Form != null)
            {
                EditingJobApp.WaitForTreeRefreshes(Form);
                Form.Dispose();
            }
            Application.DoEvents();
            Dialogs.Dispose();
            try
            {
                Directory.Delete(Dir, true);
                // Paths the program joins with '\\' end up beside Dir under mono.
                foreach (string stray in Directory.GetFileSystemEntries(Path.GetDirectoryName(Dir), Path.GetFileName(Dir) + "*"))
                {
                    if (File.Exists(stray)) File.Delete(stray); else Directory.Delete(stray, true);
                }
            }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }
        }
    }
}
