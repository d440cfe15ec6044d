/*
 * Lists server messages in two columns, the local time each was added and the text. updateMessages
 * appends rows and scrolls to the newest. The closing flag is set only by this class's Close, and
 * FormClosing lets the form close only when the flag is set or the reason is not a user close.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ZenlaTor
{
    /// <summary>
    /// Сообщения сервера, пришедшие с обновлением (fmUpdateInfoToClientClass.messages), с временем
    /// получения. Закрытие окна его только прячет: MainForm показывает его снова при новых
    /// сообщениях.
    /// </summary>
    public class fmServerMessageForm : Form
    {
        private System.ComponentModel.IContainer components = null;
        private ListView MessagesListView;
        private ColumnHeader TimeColumn;
        private ColumnHeader MessageColumn;
        /// <summary>
        /// While false, a close by the user is cancelled and the form is hidden instead.
        /// </summary>
        private bool closing = false;

        public fmServerMessageForm()
        {
            InitializeComponent();
            this.Icon = MainForm.formIcon;
        }

        public void updateMessages(List<string> messages)
        {
            // A null or empty list changes nothing; it also keeps EnsureVisible from getting -1.
            if (messages == null || messages.Count == 0) return;
            MessagesListView.BeginUpdate();
            foreach (string message in messages)
            {
                // The timestamp is the moment the message is added here, not a time sent by the
                // server.
                ListViewItem item = new ListViewItem(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"));
                item.SubItems.Add(message);
                MessagesListView.Items.Add(item);
            }
            MessagesListView.EndUpdate();
            MessagesListView.EnsureVisible(MessagesListView.Items.Count - 1);
        }

        /// <summary>
        /// Hides Form.Close instead of overriding it, so the flag is set only when the call goes
        /// through a fmServerMessageForm reference.
        /// </summary>
        public new void Close()
        {
            closing = true;
            base.Close();
        }

        private void fmServerMessageForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Other close reasons, such as application exit, are not cancelled.
            if (!closing && e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.MessagesListView = new System.Windows.Forms.ListView();
            this.TimeColumn = new System.Windows.Forms.ColumnHeader();
            this.MessageColumn = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // MessagesListView
            // 
            this.MessagesListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.TimeColumn, this.MessageColumn });
            this.MessagesListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MessagesListView.FullRowSelect = true;
            this.MessagesListView.Name = "MessagesListView";
            this.MessagesListView.View = System.Windows.Forms.View.Details;
            // 
            // TimeColumn
            // 
            this.TimeColumn.Text = "Время";
            this.TimeColumn.Width = 130;
            // 
            // MessageColumn
            // 
            this.MessageColumn.Text = "Сообщение";
            this.MessageColumn.Width = 400;
            // 
            // fmServerMessageForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(550, 250);
            this.Controls.Add(this.MessagesListView);
            this.Name = "fmServerMessageForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Сообщения сервера";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.fmServerMessageForm_FormClosing);
            this.ResumeLayout(false);
        }
    }
}
