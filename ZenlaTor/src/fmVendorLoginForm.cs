using System;
using System.Windows.Forms;

namespace ZenlaTor
{
    /// <summary>
    /// Вход в систему для клиента, собранного под марку поставщика: тот же диалог, что LoginForm,
    /// со значком поставщика.
    /// </summary>
    public class fmVendorLoginForm : LoginForm
    {
        public fmVendorLoginForm(ref OptionsClass config)
            : base(ref config)
        {
            this.Name = "fmVendorLoginForm";
            this.Icon = Properties.Resources.vendor_icon;
        }
    }
}
