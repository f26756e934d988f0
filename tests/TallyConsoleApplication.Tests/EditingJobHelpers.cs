using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using TallyConsoleApplication;

/// <summary>
/// The main window started as Program.Main starts it, shown under Xvfb on the test thread. Modal
/// dialogs the program opens are answered by a UI timer: message boxes with a chosen button
/// (OK/No by default), other dialogs by the handler a test registered for their type, or closed.
/// </summary>
internal sealed class EditingJobApp : IDisposable
{
    public readonly frmTallySystem Form;
    public readonly List<string> Messages = new List<string>();
    public readonly List<string> Unexpected = new List<string>();
    public readonly List<Exception> Errors = new List<Exception>();
    readonly Dictionary<Type, Func<Form, bool>> handlers = new Dictionary<Type, Func<Form, bool>>();
    readonly Dictionary<Form, DateTime> deadlines = new Dictionary<Form, DateTime>();
    readonly Dictionary<Form, DateTime> handled = new Dictionary<Form, DateTime>();
    readonly Queue<string> answers = new Queue<string>();
    readonly HashSet<Form> seen = new HashSet<Form>();
    readonly SynchronizationContext previousContext;
    readonly System.Windows.Forms.Timer dialogTimer = new System.Windows.Forms.Timer { Interval = 40 };

    const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

    public static EditingJobApp Start()
    {
        return new EditingJobApp();
    }

    EditingJobApp()
    {
        Application.ThreadException += OnThreadException;
        dialogTimer.Tick += (s, e) => AnswerDialogs();
        dialogTimer.Start();

        // As Program.Main: visual styles, then the main window, with the UI thread's WinForms
        // synchronization context that Application.Run would install (the Load handler is async).
        previousContext = SynchronizationContext.Current;
        SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
        Application.EnableVisualStyles();
        Form = new frmTallySystem();
        Form.Show();
        WaitFor(() => frmTallySystem.mainFormControl == Form && Form.Visible, 20000);
        Pump(300);
    }

    /// <summary>
    /// File > New: the test host's own command line (an "IP:port" endpoint) reaches the start-up
    /// merge as a file name, so the jobs start from a fresh session as the user would.
    /// </summary>
    public EditingJobApp WithNewSession()
    {
        Session.Modified = false;
        Click("newToolStripMenuItem");
        return this;
    }

    void OnThreadException(object sender, ThreadExceptionEventArgs e)
    {
        Errors.Add(e.Exception);
    }

    /// <summary>Answer the next message box with this button text (Yes, No, OK, Cancel ...).</summary>
    public void Answer(string button) { answers.Enqueue(button); }

    /// <summary>Run handle(dialog) once when a modal dialog of type T opens; it is closed afterwards if still open.</summary>
    public void OnDialog<T>(Action<T> handle) where T : Form
    {
        handlers[typeof(T)] = f => { handle((T)f); return true; };
    }

    /// <summary>Poll done(dialog) on every tick while a dialog of type T is open, until it returns true (10 s at most).</summary>
    public void OnDialogUntil<T>(Func<T, bool> done) where T : Form
    {
        handlers[typeof(T)] = f => done((T)f);
    }

    /// <summary>
    /// Clicks a dialog button from the message loop (not inside the dialog handler), so a message
    /// box the click opens is answered like any other.
    /// </summary>
    public static void ClickButton(Control dialog, string text)
    {
        Button button = Buttons(dialog).First(b => b.Text.Replace("&", "") == text);
        dialog.BeginInvoke((MethodInvoker)button.PerformClick);
    }

    void AnswerDialogs()
    {
        // Dialogs the program keeps and shows again (hidden, not closed) count as new each time.
        seen.RemoveWhere(f => f.IsDisposed || !f.Visible);
        foreach (Form f in handled.Keys.Where(f => f.IsDisposed || !f.Visible).ToList()) handled.Remove(f);
        foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
        {
            if (f == Form || !f.Visible || !f.Modal)
                continue;
            DateTime closeBy;
            if (handled.TryGetValue(f, out closeBy))
            {
                // Handled by a test; closed here only if it is still open 5 s later.
                if (DateTime.Now > closeBy) { Unexpected.Add("dialog left open: " + f.GetType().Name); handled.Remove(f); f.DialogResult = DialogResult.Cancel; }
                continue;
            }
            if (seen.Contains(f))
                continue;
            Func<Form, bool> handle;
            if (handlers.TryGetValue(f.GetType(), out handle))
            {
                if (!deadlines.ContainsKey(f)) deadlines[f] = DateTime.Now.AddSeconds(10);
                bool done = true;
                try { done = handle(f); }
                catch (Exception ex) { Errors.Add(ex); }
                if (!done && DateTime.Now < deadlines[f])
                    continue;
                deadlines.Remove(f);
                handlers.Remove(f.GetType());
                if (done) { handled[f] = DateTime.Now.AddSeconds(5); continue; }
                Unexpected.Add("dialog handler timed out: " + f.GetType().Name);
                seen.Add(f);
                f.DialogResult = DialogResult.Cancel;
                continue;
            }
            seen.Add(f);
            if (f.GetType().FullName.Contains("MessageBox"))
            {
                string text = MessageText(f);
                Messages.Add(text);
                string want = answers.Count > 0 ? answers.Dequeue() : null;
                Button b = Buttons(f).FirstOrDefault(x => want != null && x.Text.Replace("&", "") == want)
                    ?? Buttons(f).FirstOrDefault(x => x.Text.Replace("&", "") == "OK")
                    ?? Buttons(f).FirstOrDefault(x => x.Text.Replace("&", "") == "No")
                    ?? Buttons(f).FirstOrDefault(x => x.Text.Replace("&", "") == "Cancel");
                if (b != null) b.PerformClick(); else f.Close();
            }
            else
            {
                Unexpected.Add(f.GetType().Name + ": " + f.Text);
                f.DialogResult = DialogResult.Cancel;
            }
        }
    }

    static IEnumerable<Button> Buttons(Control c)
    {
        foreach (Control k in c.Controls)
        {
            if (k is Button) yield return (Button)k;
            foreach (Button b in Buttons(k)) yield return b;
        }
    }

    static string MessageText(Form box)
    {
        FieldInfo fi = box.GetType().GetFields(All).FirstOrDefault(x => x.FieldType == typeof(string) && x.Name.Contains("text"));
        string text = fi != null ? (string)fi.GetValue(box) : null;
        return box.Text + ": " + (text ?? "");
    }

    public static IEnumerable<Control> Descendants(Control c)
    {
        foreach (Control k in c.Controls)
        {
            yield return k;
            foreach (Control d in Descendants(k)) yield return d;
        }
    }

    public void Pump(int ms = 50)
    {
        Stopwatch sw = Stopwatch.StartNew();
        do { Application.DoEvents(); Thread.Sleep(5); } while (sw.ElapsedMilliseconds < ms);
    }

    public void WaitFor(Func<bool> condition, int timeoutMs = 5000)
    {
        Stopwatch sw = Stopwatch.StartNew();
        while (!condition())
        {
            if (sw.ElapsedMilliseconds > timeoutMs)
                throw new TimeoutException("condition not reached in " + timeoutMs + " ms");
            Application.DoEvents();
            Thread.Sleep(5);
        }
    }

    /// <summary>A field of the main window (or a static one of its class), as the program's own code reaches it.</summary>
    public T Field<T>(string name) { return (T)Get(Form, name); }

    public static object Get(object target, string name)
    {
        Type t = target as Type ?? target.GetType();
        for (; t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, All | BindingFlags.DeclaredOnly);
            if (f != null) return f.GetValue(f.IsStatic ? null : target);
            PropertyInfo p = t.GetProperty(name, All | BindingFlags.DeclaredOnly);
            if (p != null) return p.GetValue(target is Type ? null : target);
        }
        throw new MissingMemberException(target.ToString(), name);
    }

    public static void Set(object target, string name, object value)
    {
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, All | BindingFlags.DeclaredOnly);
            if (f != null) { f.SetValue(target, value); return; }
        }
        throw new MissingMemberException(target.ToString(), name);
    }

    /// <summary>Sets a setting of the program's Config class (internal), as the configuration dialog would.</summary>
    public static void SetConfig(string name, object value)
    {
        Type config = typeof(frmTallySystem).Assembly.GetType("TallyConsoleApplication.Config");
        PropertyInfo p = config.GetProperty(name, All);
        if (p != null) p.SetValue(null, value);
        else config.GetField(name, All).SetValue(null, value);
    }

    /// <summary>Calls a method of the main window by name (the one whose parameter count matches).</summary>
    public object Call(string method, params object[] args) { return Invoke(Form, method, args); }
    /// <summary>The WM_ACTIVATE that Mono's X11 driver sends the main window when a window manager activates it.</summary>
    public void Activate() { Invoke(Form, "WndProc", Message.Create(Form.Handle, 0x6, (IntPtr)1, IntPtr.Zero)); }

    public static object Invoke(object target, string method, params object[] args)
    {
        Type type = target as Type ?? target.GetType();
        for (Type t = type; t != null; t = t.BaseType)
        {
            MethodInfo m = t.GetMethods(All | BindingFlags.DeclaredOnly)
                .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
            if (m != null)
            {
                try { return m.Invoke(m.IsStatic ? null : target, args); }
                catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
            }
        }
        throw new MissingMethodException(type.Name, method);
    }

    /// <summary>
    /// Adds rows to a table with its grids unbound meanwhile, as the program's bulk loaders do
    /// (the TSC import unbinds the source grid). Under mono a bound grid reacts to the first row
    /// of an empty list by adding a second, new row while the list is still inserting the first.
    /// </summary>
    public void AddRows(object table, params object[] rows)
    {
        MethodInfo unfiltered = table.GetType().GetMethod("GetUnfilteredList", Type.EmptyTypes);
        object list = unfiltered != null ? unfiltered.Invoke(table, null) : table;
        List<DynamicTableGridView> bound = frmTallySystem.gridViewList.Where(g => g.DataSource == list).ToList();
        foreach (DynamicTableGridView g in bound) g.DataSource = null;
        foreach (object row in rows) Tables.Add(table, row);
        foreach (DynamicTableGridView g in bound) g.DataSource = list;
        Pump();
    }

    /// <summary>
    /// Clicks a menu item of the main window as the user would. The Edit and Insert items follow
    /// the grid selection through a 500 ms timer, so the click waits until the item is enabled.
    /// </summary>
    // File > Validate Configuration; the messages its error list shows.
    public List<string> ValidationErrors()
    {
        List<string> errors = new List<string>();
        OnDialogUntil<frmSessionValidate>(dlg =>
        {
            DataGridView grid = (DataGridView)Get(dlg, "errorGridView");
            if (grid.Rows.Count == 0) return false;
            foreach (DataGridViewRow row in grid.Rows)
                errors.Add(Convert.ToString(row.Cells[3].Value));
            ClickButton(dlg, "OK");
            return true;
        });
        Click("validateConfigurationToolStripMenuItem");
        return errors;
    }

    public void Click(string menuItemField)
    {
        ToolStripItem item = Field<ToolStripItem>(menuItemField);
        try { WaitFor(() => item.Enabled, 3000); }
        catch (TimeoutException) { throw new InvalidOperationException(menuItemField + " stayed disabled"); }
        item.PerformClick();
        Pump(50);
    }

    /// <summary>Waits for the window's source and UMD tree refreshes: each calls BeginInvoke on the window 500 ms after it
    /// starts, which throws on a disposed window and, off the UI thread, ends the test host (or hangs it at its exit).</summary>
    public static void WaitForTreeRefreshes(frmTallySystem form)
    {
        Stopwatch sw = Stopwatch.StartNew();
        while ((bool)Get(form, "sourceDisplayThreadRunning") || (bool)Get(form, "umdDisplayThreadRunning"))
        {
            if (sw.ElapsedMilliseconds > 10000) return;
            Application.DoEvents();
            Thread.Sleep(5);
        }
    }

    public void Dispose()
    {
        try
        {
            Session.Modified = false;
            WaitForTreeRefreshes(Form);
            Form.Close();
            Pump(100);
        }
        finally
        {
            dialogTimer.Stop();
            dialogTimer.Dispose();
            Application.ThreadException -= OnThreadException;
            // Disposing the window's grids runs their tree updates once more; what that throws
            // at exit is not part of the job under test.
            try { if (!Form.IsDisposed) Form.Dispose(); } catch (Exception) { }
            SynchronizationContext.SetSynchronizationContext(previousContext);
        }
    }
}
