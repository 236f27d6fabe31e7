using System;
using System.Net;
using System.Windows.Forms;

namespace lorvaNix
{
    /// <summary>
    /// Asks for the network address of the monitor to read over Wi-Fi. ipAddress holds the address when OK was pressed with a
    /// valid one, and stays empty when the dialog was cancelled.
    /// </summary>
    public class frmFindMonitors : Form
    {
        public string ipAddress = string.Empty;

        private readonly TextBox _address = new TextBox();

        public frmFindMonitors()
        {
            Text = "Find Monitor";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new System.Drawing.Size(300, 100);

            Label label = new Label { Text = "Monitor IP address:", Left = 12, Top = 15, Width = 120 };
            _address.SetBounds(135, 12, 150, 20);
            Button ok = new Button { Text = "OK", Left = 129, Top = 60, Width = 75 };
            Button cancel = new Button { Text = "Cancel", Left = 210, Top = 60, Width = 75, DialogResult = DialogResult.Cancel };
            ok.Click += ok_Click;
            Controls.AddRange(new Control[] { label, _address, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        private void ok_Click(object sender, EventArgs e)
        {
            IPAddress address;
            if (!IPAddress.TryParse(_address.Text.Trim(), out address))
            {
                MessageBox.Show("Enter the monitor's IP address, e.g. 192.168.1.20.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            ipAddress = address.ToString();
            DialogResult = DialogResult.OK;
        }
    }
}
