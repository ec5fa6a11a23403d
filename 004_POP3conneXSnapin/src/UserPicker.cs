/*
 * Reads the directory entries through ActiveDirectory.GetUsers, lists them in a modal three-column
 * dialog built in code, and returns the row the user confirms through two out parameters.
 */
using System;
using System.Windows.Forms;
using POP3.conneX.Snapin;

namespace VELTADOR.POP3conneX
{
    /// <summary>
    /// Picks one recipient from the users, groups and public folders of the directory.
    /// </summary>
    public class UserPicker
    {
        /// <summary>
        /// True with the chosen entry's name and mail address; false when the directory cannot be
        /// read or nothing is chosen.
        /// </summary>
        public static bool PickerSelect(out string result, out string displayName)
        {
            // Both outputs are set first, so every false return leaves them empty.
            result = string.Empty;
            displayName = string.Empty;
            string[] UserName, UserEmail, UserType;
            try
            {
                // A false result and any exception are treated alike: no dialog is shown.
                if (!ActiveDirectory.GetUsers(out UserName, out UserEmail, out UserType)) return false;
            }
            catch
            {
                return false;
            }

            Form picker = new Form();
            picker.Text = "VELTADOR POP3conneX - Select a recipient";
            picker.StartPosition = FormStartPosition.CenterParent;
            picker.ClientSize = new System.Drawing.Size(520, 380);
            ListView list = new ListView { View = View.Details, FullRowSelect = true, MultiSelect = false, Dock = DockStyle.Fill };
            list.Columns.Add("Name", 180);
            list.Columns.Add("E-mail", 220);
            list.Columns.Add("Type", 100);
            // The three arrays are read as parallel, index i of each giving one row's Name, E-mail
            // and Type.
            for (int i = 0; i < UserName.Length; i++)
                list.Items.Add(new ListViewItem(new string[] { UserName[i], UserEmail[i], UserType[i] }));
            Button ok = new Button { Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
            // A double-click sets the dialog result, which closes the modal form just as OK does.
            list.DoubleClick += delegate { picker.DialogResult = DialogResult.OK; };
            picker.Controls.Add(list);
            picker.Controls.Add(ok);
            picker.AcceptButton = ok;

            // Cancel, the close box, or OK with no row selected all give false.
            if (picker.ShowDialog() != DialogResult.OK || list.SelectedItems.Count == 0) return false;
            // result takes the Name column and displayName the E-mail column.
            result = list.SelectedItems[0].SubItems[0].Text;
            displayName = list.SelectedItems[0].SubItems[1].Text;
            return true;
        }
    }
}
