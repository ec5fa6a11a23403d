using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.ManagementConsole;
using POP3.conneX.Snapin;

/// <summary>
/// Test helper for the snap-in: answers the modal windows the snap-in opens, creates the views as
/// the console does, and runs the service under the service-manager stand-in.
/// </summary>
public static class Ui
{
    private static readonly List<System.Windows.Forms.Timer> Running = new List<System.Windows.Forms.Timer>();
    private static readonly HashSet<Form> Handled = new HashSet<Form>();

    /// <summary>
    /// Runs body; each modal window it opens goes to answer, message boxes are answered with reply
    /// and their texts returned.
    /// </summary>
    public static List<string> Run(System.Action body, DialogResult reply = DialogResult.OK, Action<Form> answer = null)
    {
        List<string> texts = new List<string>();
        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
        timer.Tick += delegate
        {
            if (Running.Last() != timer) return; // the innermost Run answers
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                if (!form.Visible || !form.Modal || !Handled.Add(form)) continue;
                FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                if (text != null)
                {
                    texts.Add((string)text.GetValue(form));
                    form.DialogResult = reply;
                }
                // answered from the message loop, not inside the tick, so that the windows it opens are answered too
                else if (answer != null) form.BeginInvoke((MethodInvoker)delegate { answer(form); });
                else form.Close();
            }
        };
        Running.Add(timer);
        timer.Start();
        try { body(); }
        finally { timer.Dispose(); Running.Remove(timer); }
        return texts;
    }

    public static T Find<T>(Control parent, Func<T, bool> match = null) where T : Control
    {
        return All<T>(parent).First(c => match == null || match(c));
    }

    public static IEnumerable<T> All<T>(Control parent) where T : Control
    {
        foreach (Control c in parent.Controls)
        {
            if (c is T) yield return (T)c;
            foreach (T inner in All<T>(c)) yield return inner;
        }
    }

    /// <summary>Clicks the button, showing its tab first as a user would.</summary>
    public static void Click(Control parent, string text)
    {
        Button button = Find<Button>(parent, b => b.Text.Replace("&", "") == text);
        for (Control c = button; c != null; c = c.Parent)
            if (c is TabPage) ((TabControl)c.Parent).SelectedTab = (TabPage)c;
        for (int i = 0; i < 40 && !button.FindForm().Enabled; i++) { Application.DoEvents(); Thread.Sleep(50); }
        button.PerformClick();
    }

    public static T Field<T>(object target, string name)
    {
        return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
    }

    /// <summary>The snap-in's node of that name, and its view created as the console does.</summary>
    public static FormView View(string node)
    {
        ScopeNode scope = Node(node);
        return FormView.Create(scope, scope.ViewDescriptions[0]);
    }

    /// <summary>The snap-in's node of that name, without its view.</summary>
    public static ScopeNode Node(string node)
    {
        return new POP3conneXSnapIn().RootNode.Children.First(n => n.DisplayName == node);
    }

    public static void Action(ScopeNode node, string tag)
    {
        Hosts.Call(node, "OnAction", node.ActionsPaneItems.First(a => (string)a.Tag == tag), new AsyncStatus());
    }

    /// <summary>The service run by the service-manager stand-in, as the README starts it.</summary>
    public class ServiceHost : IDisposable
    {
        private readonly Process host;

        public ServiceHost()
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            host = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(bin, "ServiceManager.exe") + "\" \"" + Path.Combine(bin, "sharpService.exe") + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
            host.StandardOutput.ReadLine();
        }

        public void Dispose()
        {
            host.Kill();
            host.WaitForExit();
        }
    }
}
