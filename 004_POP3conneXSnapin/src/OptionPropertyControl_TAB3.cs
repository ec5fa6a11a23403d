using System.Windows.Forms;

namespace POP3.conneX.Snapin
{
    /// <summary>
    /// The third options tab holds no fields, so its page has nothing to write.
    /// </summary>
    public class OptionPropertyControl_TAB3 : UserControl
    {
        public OptionPropertyControl_TAB3(OptionPropertyPage_TAB3 parentPropertyPage)
        {
        }
    }
}
