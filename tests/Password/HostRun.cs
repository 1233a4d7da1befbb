/*
 * Opens the host window with a single plug-in picked by its ModuleName metadata, selects its only
 * root node, and gives tests ways to find, type into and click controls by name. The recording
 * host captures the texts of both messages and notifications instead of showing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces;
using JalmenexHost;

namespace Tests.Password
{
    /// <summary>The host program's window with one plug-in module, its node selected; the host's messages are recorded.</summary>
    internal sealed class HostRun : IDisposable
    {
        public HostRun(string moduleName, Device device)
        {
            Host = new RecordingHost(device);
            // Keeps only modules whose metadata has a ModuleName equal to the argument; Equals
            // compares the boxed value.
            var modules = ModuleLoader.Load(Host, AppDomain.CurrentDomain.BaseDirectory)
                .Where(module => module.Metadata.TryGetValue("ModuleName", out var name) && Equals(name, moduleName));
            Form = new HostForm(Host, modules);
            Form.Show();
            // Single requires exactly one root node, so exactly one module must match.
            Node = Form.Tree.Nodes.Cast<TreeNode>().Single();
            Form.Tree.SelectedNode = Node;
            Pump();
        }

        public RecordingHost Host { get; }

        public HostForm Form { get; }

        public TreeNode Node { get; }

        public Control Content => ((TreeNodeEx)Node).NodeContainer.Content;

        /// <summary>The panel's one child control: the password control the presenter chose.</summary>
        public Control Shown => Content.Controls.Cast<Control>().Single();

        public IEnumerable<Control> All => Descendants(Form);

        /// <summary>
        /// Depth-first, each control listed before its own children.
        /// </summary>
        private static IEnumerable<Control> Descendants(Control control) =>
            control.Controls.Cast<Control>().SelectMany(child => new[] { child }.Concat(Descendants(child)));

        public T Find<T>(string name) where T : Control => (T)Form.Controls.Find(name, true).Single();

        public void Type(string box, string text)
        {
            // Only sets Text; unlike Click, it pumps no messages.
            Find<TextBox>(box).Text = text;
        }

        public void Click(string button)
        {
            Find<Button>(button).PerformClick();
            Pump();
        }

        public void Pump()
        {
            // Several passes let messages posted while handling earlier ones run too.
            for (var i = 0; i < 5; i++)
            {
                Application.DoEvents();
            }
        }

        public void Dispose()
        {
            Form.Close();
            Form.Dispose();
        }
    }

    internal sealed class RecordingHost : ModuleHost
    {
        public RecordingHost(Device device)
            : base(device)
        {
        }

        public List<string> Messages { get; } = new List<string>();

        /// <summary>
        /// Both overrides record into Messages; ShowNotification keeps only the description.
        /// </summary>
        public override void ShowMessage(string messageText, MessageBoxButtons buttons, JalmenexSystemImages image) => Messages.Add(messageText);

        public override void ShowNotification(string caption, string description, JalmenexSystemImages image) => Messages.Add(description);
    }
}
