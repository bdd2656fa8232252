using System.Windows.Forms;

public partial class SettingsForm : Form
{
    public partial struct StringOption
    {
        public StringOption(string str, SettingsForm.mr checkEnum)
        {
            this.a = str;
            bvz = checkEnum;
        }
    }
}
