/*
 * Starts the application by placing one XMangaer control in a plain form, sizing the form's client
 * area to that control, and running the form.
 */
using System;
using System.Windows.Forms;

namespace MainPocessor
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            XMangaer manager = new XMangaer();
            Form mainForm = new Form();
            mainForm.ClientSize = manager.Size;
            mainForm.Controls.Add(manager);
            Application.Run(mainForm);
        }
    }
}
