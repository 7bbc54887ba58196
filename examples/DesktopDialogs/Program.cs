/*
 * Shows the garvaNor desktop dialogs for a few seconds and exits by itself: an ssDialogForm holding
 * an ssMessage (HTML with icon), an ssHelp (picture and label), a daldaLioControl grid with two
 * columns, the single buttons ssSave/ssNew/ssDelete/ssExit and an ssOkCancel pair. Each button
 * takes its icon from the ssCommon resources, so a missing resource fails here at once.
 *
 *   dotnet build examples/DesktopDialogs && xvfb-run -a mono examples/DesktopDialogs/bin/Debug/DesktopDialogs.exe [seconds]
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using garvaNor;
using garvaNor.Controls.DesktopControls;
using DevExpress.XtraGrid.Columns;

namespace DesktopDialogs
{
   static class Program
   {
      [STAThread]
      static int Main(string[] args)
      {
         int seconds = args.Length > 0 ? int.Parse(args[0]) : 4;

         var dialog = new ssDialogForm();
         dialog.Text = "garvaNor desktop dialogs";
         dialog.ClientSize = new Size(520, 400);
         dialog.StartPosition = FormStartPosition.Manual;
         dialog.Location = new Point(20, 20);

         var message = new ssMessage();
         message.Dock = DockStyle.Top;
         message.Height = 110;
         message.cHeading = "ssMessage";
         message.cMessage = "This text is HTML drawn by ssWebBrowser, with the OK icon at its left.";
         message.cIconFile = new Icon(garvaNor.Properties.Resources.Ok, 32, 32).ToBitmap();

         var help = new ssHelp();
         help.Dock = DockStyle.Top;
         help.Height = 36;
         help.pictureEdit.Image = new Icon(garvaNor.Properties.Resources.New, 32, 32).ToBitmap();
         help.label.Text = "ssHelp: a picture at the left and a label filling the rest.";

         var grid = new daldaLioControl();
         grid.Dock = DockStyle.Fill;
         var view = (daldaLioViewControl)grid.ViewCollection[0];
         view.OptionsView.ColumnAutoWidth = false;
         foreach (var name in new[] { "Code", "Name", "City" })
         {
            var column = new GridColumn();
            column.Name = column.FieldName = name;
            column.Caption = name;
            column.Width = 12 * (int)column.AppearanceCell.Font.Size;
            view.Columns.Add(column);
         }

         var buttons = new FlowLayoutPanel();
         buttons.Dock = DockStyle.Bottom;
         buttons.Height = 34;
         buttons.Controls.Add(new ssSave());
         buttons.Controls.Add(new ssNew());
         buttons.Controls.Add(new ssDelete());
         buttons.Controls.Add(new ssExit());
         var okCancel = new ssOkCancel();
         buttons.Controls.Add(okCancel);
         okCancel.Ok.Click += delegate { dialog.Close(); };
         okCancel.Cancel.Click += delegate { dialog.Close(); };

         dialog.Controls.Add(grid);
         dialog.Controls.Add(buttons);
         dialog.Controls.Add(help);
         dialog.Controls.Add(message);

         var timer = new Timer();
         timer.Interval = seconds * 1000;
         timer.Tick += delegate { timer.Stop(); dialog.Close(); };
         dialog.Shown += delegate { timer.Start(); };

         Application.Run(dialog);
         Console.WriteLine("shown: ssDialogForm, ssMessage, ssHelp, daldaLioControl ({0} columns), ssSave, ssNew, ssDelete, ssExit, ssOkCancel ({1} / {2})",
            view.Columns.Count, okCancel.Ok.Text, okCancel.Cancel.Text);
         return 0;
      }
   }
}
