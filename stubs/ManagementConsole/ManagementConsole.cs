// Stand-in for Microsoft Management Console 3.0 (Microsoft.ManagementConsole.dll): only the types
// and members the snap-in calls. Views and their controls are created as the console does, property
// sheets are real modal dialogs (a tab per page; OK calls OnOK on each page, Apply calls OnApply,
// Cancel asks QueryCancel then calls OnCancel), message boxes and context menus are WinForms ones,
// and actions reach OnAction / OnSelectionAction. Console.cs is the console window itself.
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.ManagementConsole
{
    /// <summary>Progress of an asynchronous call; the stand-in calls everything synchronously.</summary>
    public class AsyncStatus
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class SnapInHelpTopicAttribute : Attribute
    {
        public SnapInHelpTopicAttribute(string helpTopic) { HelpTopic = helpTopic; }
        public string HelpTopic { get; private set; }
        public bool ApplicationBaseRelative { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class SnapInLinkedHelpTopicAttribute : Attribute
    {
        public SnapInLinkedHelpTopicAttribute(string helpTopic) { HelpTopic = helpTopic; }
        public string HelpTopic { get; private set; }
        public bool ApplicationBaseRelative { get; set; }
    }

    /// <summary>
    /// Only None, Properties and Refresh are defined in this stub, while MMC's StandardVerbs also
    /// has Copy, Cut, Delete, Paste, Print and Rename.
    /// </summary>
    [Flags]
    public enum StandardVerbs
    {
        None = 0,
        Properties = 0x20,
        Refresh = 0x40
    }

    public class Action
    {
        private bool enabled = true;

        public Action(string displayName, string description, int imageIndex, object tag)
        {
            DisplayName = displayName;
            Description = description;
            ImageIndex = imageIndex;
            Tag = tag;
        }

        public string DisplayName { get; set; }
        public string Description { get; set; }
        public int ImageIndex { get; set; }
        public object Tag { get; set; }
        public bool Enabled
        {
            get { return enabled; }
            set { if (enabled != value) { enabled = value; Console.Changed(); } }
        }
    }

    public class ActionsPaneItemCollection : Collection<Action>
    {
        protected override void InsertItem(int index, Action item) { base.InsertItem(index, item); Console.Changed(); }
        protected override void ClearItems() { base.ClearItems(); Console.Changed(); }
    }

    public class SnapIn
    {
        public ScopeNode RootNode { get; set; }
    }

    public class ScopeNode
    {
        public ScopeNode()
        {
            Children = new Collection<ScopeNode>();
            ViewDescriptions = new Collection<FormViewDescription>();
            ActionsPaneItems = new ActionsPaneItemCollection();
        }

        public string DisplayName { get; set; }
        public Collection<ScopeNode> Children { get; private set; }
        public Collection<FormViewDescription> ViewDescriptions { get; private set; }
        public ActionsPaneItemCollection ActionsPaneItems { get; private set; }
        public StandardVerbs EnabledStandardVerbs { get; set; }

        protected internal virtual void OnAction(Action action, AsyncStatus status) { }
        protected internal virtual void OnRefresh(AsyncStatus status) { }
        protected internal virtual void OnAddPropertyPages(PropertyPageCollection propertyPageCollection) { }

        /// <summary>
        /// This stub shows the sheet modally, so the console is blocked until it closes. MMC shows
        /// property sheets modelessly.
        /// </summary>
        public void ShowPropertySheet(string title)
        {
            PropertyPageCollection pages = new PropertyPageCollection();
            OnAddPropertyPages(pages);
            PropertySheet.Show(title, pages);
        }
    }

    public class FormViewDescription
    {
        public string DisplayName { get; set; }
        public Type ViewType { get; set; }
        public Type ControlType { get; set; }
    }

    public interface IFormViewControl
    {
        void Initialize(FormView view);
    }

    public class FormView
    {
        public FormView()
        {
            SelectionData = new SelectionData(this);
        }

        public Control Control { get; internal set; }
        public ScopeNode ScopeNode { get; internal set; }
        public SelectionData SelectionData { get; private set; }

        /// <summary>Creates the view of a node as the console does: control, IFormViewControl.Initialize, OnInitialize.</summary>
        public static FormView Create(ScopeNode node, FormViewDescription description)
        {
            FormView view = (FormView)Activator.CreateInstance(description.ViewType);
            view.ScopeNode = node;
            view.Control = (Control)Activator.CreateInstance(description.ControlType);
            view.Control.CreateControl(); // the console hosts the control before the view starts: Load has run
            IFormViewControl formViewControl = view.Control as IFormViewControl;
            if (formViewControl != null) formViewControl.Initialize(view);
            view.OnInitialize(new AsyncStatus());
            return view;
        }

        protected internal virtual void OnInitialize(AsyncStatus status) { }
        protected internal virtual void OnSelectionAction(Action action, AsyncStatus status) { }
        protected internal virtual void OnRefresh(AsyncStatus status) { }
        protected internal virtual void OnAddPropertyPages(PropertyPageCollection propertyPageCollection) { }

        /// <summary>The context menu of the selection (itemSelected) or of the scope node.</summary>
        public void ShowContextMenu(Point screenPoint, bool itemSelected)
        {
            ContextMenuStrip menu = new ContextMenuStrip();
            foreach (ToolStripItem item in Console.Items(this, itemSelected)) menu.Items.Add(item);
            menu.Show(screenPoint);
        }
    }

    public class SelectionData
    {
        private readonly FormView view;

        internal SelectionData(FormView view)
        {
            this.view = view;
            ActionsPaneItems = new ActionsPaneItemCollection();
        }

        public ActionsPaneItemCollection ActionsPaneItems { get; private set; }
        public StandardVerbs EnabledStandardVerbs { get; set; }
        public string HelpTopic { get; set; }
        public string DisplayName { get; set; }
        public object SelectionObject { get; private set; }

        /// <summary>
        /// This stub keeps only the selection object and ignores multiSelection, nodeTypes and
        /// sharedData, which MMC takes as part of the selection it reports to the console.
        /// </summary>
        public void Update(object selectionObject, bool multiSelection, object nodeTypes, object sharedData)
        {
            SelectionObject = selectionObject;
            Console.Changed();
        }

        public void Clear()
        {
            SelectionObject = null;
            DisplayName = null;
            Console.Changed();
        }

        public void ShowPropertySheet(string title)
        {
            PropertyPageCollection pages = new PropertyPageCollection();
            view.OnAddPropertyPages(pages);
            PropertySheet.Show(title, pages);
        }
    }

    public class PropertyPageCollection : Collection<PropertyPage>
    {
    }

    public class PropertyPage
    {
        public string Title { get; set; }
        public Control Control { get; set; }
        public string HelpTopic { get; set; }
        public bool Dirty { get; set; }
        public PropertySheet ParentSheet { get; internal set; }

        protected internal virtual void OnInitialize() { }
        protected internal virtual bool OnApply() { return true; }
        protected internal virtual bool OnOK() { return true; }
        protected internal virtual bool QueryCancel() { return true; }
        protected internal virtual void OnCancel() { }
        protected internal virtual void OnDestroy() { }
    }

    /// <summary>A modal dialog with a tab per page and OK, Cancel and Apply.</summary>
    public class PropertySheet
    {
        private readonly Form form = new Form();
        private readonly TabControl tabs = new TabControl();
        private readonly PropertyPageCollection pages;

        private PropertySheet(string title, PropertyPageCollection pages)
        {
            this.pages = pages;
            form.Text = title;
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.StartPosition = FormStartPosition.CenterScreen;
            form.MinimizeBox = form.MaximizeBox = false;
            tabs.Dock = DockStyle.Fill;
            int width = 300, height = 200;
            foreach (PropertyPage page in pages)
            {
                page.ParentSheet = this;
                width = Math.Max(width, page.Control.Width + 16);
                height = Math.Max(height, page.Control.Height + 40);
                TabPage tab = new TabPage(page.Title);
                page.Control.Dock = DockStyle.Fill;
                tab.Controls.Add(page.Control);
                tabs.TabPages.Add(tab);
            }
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 34 };
            buttons.Controls.Add(NewButton("Apply", delegate { Apply(); }));
            buttons.Controls.Add(NewButton("Cancel", delegate { Cancel(); }));
            buttons.Controls.Add(NewButton("OK", delegate { OK(); }));
            form.Controls.Add(tabs);
            form.Controls.Add(buttons);
            form.ClientSize = new Size(width, height + buttons.Height);
            form.FormClosing += delegate(object sender, FormClosingEventArgs e) { if (e.CloseReason == CloseReason.UserClosing && form.DialogResult == DialogResult.None) e.Cancel = !Cancel(); };
        }

        private static Button NewButton(string text, EventHandler click)
        {
            Button button = new Button { Text = text };
            button.Click += click;
            return button;
        }

        /// <summary>Shows the pages as a modal property sheet.</summary>
        public static PropertySheet Show(string title, PropertyPageCollection pages)
        {
            PropertySheet sheet = new PropertySheet(title, pages);
            foreach (PropertyPage page in pages) page.OnInitialize();
            Timer timer = new Timer { Interval = 250 };
            timer.Tick += delegate { Reenable(); };
            timer.Start();
            sheet.form.ShowDialog();
            timer.Dispose();
            foreach (PropertyPage page in pages) page.OnDestroy();
            return sheet;
        }

        /// <summary>
        /// Mono leaves the windows under a modal dialog disabled when the dialog is disposed instead
        /// of closed (RoutingRoules does so); once no later modal dialog is open they are enabled again.
        /// </summary>
        private static void Reenable()
        {
            Form[] forms = new Form[Application.OpenForms.Count];
            ((System.Collections.ICollection)Application.OpenForms).CopyTo(forms, 0);
            for (int i = 0; i < forms.Length; i++)
            {
                bool blocked = false;
                for (int j = i + 1; j < forms.Length; j++) blocked |= forms[j].Visible && forms[j].Modal;
                if (!forms[i].Enabled && !blocked) forms[i].Enabled = true;
            }
        }

        public PropertyPage GetPropertyPage(int pageIndex)
        {
            return pages[pageIndex];
        }

        public void SetActivePage(int pageIndex)
        {
            tabs.SelectedIndex = pageIndex;
        }

        public DialogResult ShowDialog(Advanced.MessageBoxParameters parameters)
        {
            return MessageBox.Show(form, parameters.Text, parameters.Caption, parameters.Buttons, parameters.Icon);
        }

        public bool OK()
        {
            foreach (PropertyPage page in pages)
                if (!page.OnOK()) return false;
            Close(DialogResult.OK);
            return true;
        }

        public bool Apply()
        {
            foreach (PropertyPage page in pages)
                if (!page.OnApply()) return false;
            return true;
        }

        public bool Cancel()
        {
            foreach (PropertyPage page in pages)
                if (!page.QueryCancel()) return false;
            foreach (PropertyPage page in pages) page.OnCancel();
            Close(DialogResult.Cancel);
            return true;
        }

        private void Close(DialogResult result)
        {
            form.DialogResult = result;
            form.Close();
        }
    }
}

namespace Microsoft.ManagementConsole.Advanced
{
    public class MessageBoxParameters
    {
        public string Caption { get; set; }
        public string Text { get; set; }
        public MessageBoxIcon Icon { get; set; }
        public MessageBoxButtons Buttons { get; set; }
    }
}
