using System.Drawing;
using System.Windows.Forms;

namespace GMO
{
    /// <summary>
    /// Small window that stays open while the ruler is on and says how to use it. The ruler draws
    /// the distances on the map itself.
    /// </summary>
    class RullerForm : Form
    {
        private Label label1;

        internal RullerForm()
        {
            label1 = new Label();
            label1.Dock = DockStyle.Fill;
            label1.Padding = new Padding(6);
            label1.Text = "Щёлкните по карте, чтобы поставить точку линейки.\n" +
                "Расстояние от первой точки показано у последней.\n" +
                "Правая кнопка мыши убирает последнюю точку.\n" +
                "Повторное нажатие кнопки линейки выключает её.";
            Controls.Add(label1);
            Text = "Линейка";
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ClientSize = new Size(320, 80);
            ShowInTaskbar = false;
            TopMost = true;
        }
    }
}
