/*
 * Gives the UI tests one background STA thread running a WinForms message loop, so forms are
 * created and driven on the thread that owns them. Run starts that thread on first use, marshals
 * each test body onto it through a hidden host control, and rethrows any failure on the calling
 * thread. A 50 ms timer on the same loop closes open message boxes, recording their text in
 * Messages. The same timer types a path into a save dialog when SaveAs is set. Get, Click and Call
 * reach fields and methods of forms by reflection, and Db wraps Data for direct database setup.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AutoMeter.Tests
{
    /// <summary>
    /// Runs test bodies on one WinForms thread, drives the forms' own controls and answers their message boxes.
    /// </summary>
    public static class Ui
    {
        /// <summary>
        /// Created on the UI thread. Invoke through it is what moves work onto that thread, so it
        /// must have a handle before Run uses it.
        /// </summary>
        static Control host;
        /// <summary>
        /// Filled by the timer on the UI thread and cleared at the start of each Run.
        /// </summary>
        public static readonly List<string> Messages = new List<string>();

        static void Start()
        {
            // Start blocks on this event until the host has its handle and the timer runs, so the
            // first Invoke never races the thread's setup.
            var ready = new ManualResetEvent(false);
            var thread = new Thread(() =>
            {
                host = new Control();
                host.CreateControl();
                var timer = new System.Windows.Forms.Timer { Interval = 50 };
                timer.Tick += (s, e) => AnswerDialogs();
                timer.Start();
                ready.Set();
                // With no form, Application.Run keeps the loop alive until the process ends;
                // IsBackground lets the process exit anyway.
                Application.Run();
            });
            thread.IsBackground = true;
            // WinForms controls and common dialogs need a single-threaded apartment.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.WaitOne();
        }

        /// <summary>The path to type into the next save dialog.</summary>
        public static string SaveAs;

        static void AnswerDialogs()
        {
            // A copy is iterated because closing a form changes Application.OpenForms during the
            // loop.
            foreach (Form form in ToArray(Application.OpenForms))
            {
                // The dialog's wrapper form is matched by its internal type name, and only while a
                // test has set SaveAs.
                if (form.GetType().FullName == "System.Windows.Forms.CommonDialog+DialogForm" && SaveAs != null)
                {
                    var boxes = new List<Control>();
                    foreach (Control c in form.Controls) if (c is ComboBox) boxes.Add(c);
                    // The second combo box is taken as the file name field. SaveAs is cleared so
                    // only the next dialog receives the path.
                    boxes[1].Text = SaveAs;
                    SaveAs = null;
                    foreach (Control c in form.Controls) if (c is Button && c.Text == "Save") ((Button)c).PerformClick();
                    continue;
                }
                // Message boxes are recognised by type name, their text is read from a private
                // field, and they are closed as if OK were pressed.
                if (form.GetType().Name != "MessageBoxForm") continue;
                Messages.Add((string)form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form));
                form.DialogResult = DialogResult.OK;
                form.Close();
            }
        }

        static Form[] ToArray(FormCollection forms)
        {
            var list = new Form[forms.Count];
            for (int i = 0; i < forms.Count; i++) list[i] = forms[i];
            return list;
        }

        /// <summary>Runs the body on the UI thread, with the message list cleared first.</summary>
        public static void Run(Action body)
        {
            if (host == null) Start();
            Exception error = null;
            host.Invoke((MethodInvoker)(() =>
            {
                Messages.Clear();
                // The exception is caught inside the delegate and rethrown after Invoke returns,
                // with the original kept as the inner exception.
                try { body(); } catch (Exception e) { error = e; }
            }));
            if (error != null) throw new Exception(error.Message, error);
        }

        public static T Get<T>(object owner, string field)
        {
            // Finds instance fields, public or not, on the runtime type of owner. A wrong name
            // makes GetField return null, and GetValue on that null then throws.
            return (T)owner.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(owner);
        }

        /// <summary>Clicks a button or menu item that the form holds in a field.</summary>
        public static void Click(object owner, string field)
        {
            object control = Get<object>(owner, field);
            // Calling the protected OnClick raises the Click handlers directly, for buttons and
            // menu items alike.
            control.GetType().GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
        }

        public static void Call(object owner, string method, params object[] args)
        {
            // Finds the method by name on the runtime type; args must match its parameters in
            // count and type.
            owner.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(owner, args);
        }
    }

    /// <summary>Reads and writes the test database through the program's own Data class.</summary>
    public static class Db
    {
        public static void Exec(params string[] sqls)
        {
            // Each statement runs separately through Data.ExecuteNoneQuery, in the order given.
            foreach (string sql in sqls) dataConection.Data.ExecuteNoneQuery(sql);
        }

        public static DataTable Table(string sql)
        {
            return dataConection.Data.GetDataTable(sql);
        }

        public static void Clear(params string[] tables)
        {
            // Removes every row but keeps the table.
            foreach (string table in tables) Exec("delete from " + table);
        }

        public static void Meter(string number, string name, string dept, string group, double factor, double current)
        {
            // Inserts one meter row: the text columns are quoted, and the multiplier and current
            // reading are written as numbers.
            Exec("insert into 抄表_电表编号 (电表编号,电表名称,部门编号,分组ID,互感倍率,当前读数) values('" + number + "','" + name + "','" + dept + "','" + group + "'," + factor + "," + current + ")");
        }
    }
}
