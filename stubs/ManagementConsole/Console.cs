// Example program that plays the console's part for the Microsoft.ManagementConsole stand-in: a
// window with the snap-in's scope tree, the selected node's view and its actions (node actions and
// standard verbs, then those of the selection in the view).
//   mono Microsoft.ManagementConsole.exe <snap-in.dll>
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Microsoft.ManagementConsole
{
    public class Console : Form
    {
        private static int version;
        private readonly TreeView tree = new TreeView { Dock = DockStyle.Left, Width = 220, HideSelection = false };
        private readonly Panel viewPanel = new Panel { Dock = DockStyle.Fill };
        private readonly FlowLayoutPanel actions = new FlowLayoutPanel { Dock = DockStyle.Right, Width = 200, FlowDirection = FlowDirection.TopDown, AutoScroll = true };
        private readonly Dictionary<ScopeNode, FormView> views = new Dictionary<ScopeNode, FormView>();
        private FormView current;
        private int shown = -1;

        [STAThread]
        static void Main(string[] args)
        {
            Assembly assembly = Assembly.LoadFrom(args[0]);
            foreach (Type type in assembly.GetTypes())
                if (type.IsSubclassOf(typeof(SnapIn)) && !type.IsAbstract)
                {
                    Application.Run(new Console((SnapIn)Activator.CreateInstance(type)));
                    return;
                }
            throw new ArgumentException(args[0] + " holds no snap-in.");
        }

        public Console(SnapIn snapIn)
        {
            Text = "Console Root - " + snapIn.RootNode.DisplayName;
            Size = new Size(1200, 760);
            Controls.Add(viewPanel);
            Controls.Add(new Splitter { Dock = DockStyle.Left });
            Controls.Add(tree);
            Controls.Add(actions);
            tree.Nodes.Add(TreeNodeOf(snapIn.RootNode));
            tree.ExpandAll();
            tree.AfterSelect += delegate { ShowNode((ScopeNode)tree.SelectedNode.Tag); };
            Timer timer = new Timer { Interval = 500, Enabled = true };
            timer.Tick += delegate { if (shown != version) ShowActions(); };
            tree.SelectedNode = tree.Nodes[0];
        }

        /// <summary>Something the actions pane shows has changed.</summary>
        internal static void Changed()
        {
            version++;
        }

        private static TreeNode TreeNodeOf(ScopeNode node)
        {
            TreeNode treeNode = new TreeNode(node.DisplayName) { Tag = node };
            foreach (ScopeNode child in node.Children) treeNode.Nodes.Add(TreeNodeOf(child));
            return treeNode;
        }

        private void ShowNode(ScopeNode node)
        {
            viewPanel.Controls.Clear();
            current = null;
            if (node.ViewDescriptions.Count > 0)
            {
                if (!views.TryGetValue(node, out current))
                    views[node] = current = FormView.Create(node, node.ViewDescriptions[0]);
                current.Control.Dock = DockStyle.Fill;
                viewPanel.Controls.Add(current.Control);
            }
            ShowActions();
        }

        private void ShowActions()
        {
            shown = version;
            actions.Controls.Clear();
            if (tree.SelectedNode == null) return;
            ScopeNode node = (ScopeNode)tree.SelectedNode.Tag;
            actions.Controls.Add(new Label { Text = node.DisplayName, Font = new Font(Font, FontStyle.Bold), AutoSize = true });
            AddButtons(Items(node, current, false));
            if (current != null && current.SelectionData.SelectionObject != null)
            {
                actions.Controls.Add(new Label { Text = current.SelectionData.DisplayName, Font = new Font(Font, FontStyle.Bold), AutoSize = true });
                AddButtons(Items(current, true));
            }
        }

        private void AddButtons(List<ToolStripItem> items)
        {
            foreach (ToolStripItem item in items)
            {
                ToolStripItem action = item;
                Button button = new Button { Text = action.Text, Enabled = action.Enabled, Width = 180 };
                button.Click += delegate { action.PerformClick(); };
                actions.Controls.Add(button);
            }
        }

        /// <summary>The actions of the selection in a view (itemSelected), or of the view's scope node.</summary>
        internal static List<ToolStripItem> Items(FormView view, bool itemSelected)
        {
            return Items(view.ScopeNode, view, itemSelected);
        }

        private static List<ToolStripItem> Items(ScopeNode node, FormView view, bool itemSelected)
        {
            List<ToolStripItem> items = new List<ToolStripItem>();
            if (itemSelected)
            {
                SelectionData selection = view.SelectionData;
                foreach (Action action in selection.ActionsPaneItems)
                    items.Add(Item(action.DisplayName, action.Enabled, delegate { view.OnSelectionAction(action, new AsyncStatus()); }));
                if ((selection.EnabledStandardVerbs & StandardVerbs.Refresh) != 0)
                    items.Add(Item("Refresh", true, delegate { view.OnRefresh(new AsyncStatus()); }));
                if ((selection.EnabledStandardVerbs & StandardVerbs.Properties) != 0)
                    items.Add(Item("Properties", true, delegate { selection.ShowPropertySheet(selection.DisplayName + " - Properties"); }));
                return items;
            }
            foreach (Action action in node.ActionsPaneItems)
                items.Add(Item(action.DisplayName, action.Enabled, delegate { node.OnAction(action, new AsyncStatus()); }));
            if ((node.EnabledStandardVerbs & StandardVerbs.Refresh) != 0)
                items.Add(Item("Refresh", true, delegate { node.OnRefresh(new AsyncStatus()); }));
            if ((node.EnabledStandardVerbs & StandardVerbs.Properties) != 0)
                items.Add(Item("Properties", true, delegate { node.ShowPropertySheet(node.DisplayName + " - Properties"); }));
            return items;
        }

        private static ToolStripItem Item(string text, bool enabled, EventHandler click)
        {
            return new ToolStripMenuItem(text, null, click) { Enabled = enabled };
        }
    }
}
