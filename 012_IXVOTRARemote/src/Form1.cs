/*
 * Defines an empty 800 by 450 Windows Forms window whose only resource is a component container,
 * which Dispose releases.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace IXVOTRA.Remote
{
    public class Form1 : Form
    {
        private IContainer components = null;

        public Form1()
        {
            InitializeComponent();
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
            components = new Container();
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(800, 450);
            Text = "Form1";
        }
    }
}
