/*
 * Full-screen, borderless main window that hosts two page controls and switches between them by
 * bringing one to the front of the z-order. Each switch raises a cancelable PageChanging, then
 * PageClosed for the old page, then PageOpened for the new one. The current page is kept as an
 * integer index that is cast to and from ApplicationPages, so enum values must match positions in
 * pageControls. The public dialog and page methods marshal onto the UI thread with Invoke. While
 * open, a Windows Forms timer calls WinAPI.SendInput once a minute, and painting draws a vertical
 * gray-black-gray gradient covered by a repeating vertical-line texture.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Renridor.CardioGX;
using Renridor.CardioGX.Communication;
using Renridor.CardioGX.Engine;
using Renridor.CardioGX.Settings;
using Renridor.CardioGX.UI;
using Renridor.CardioGX.UI.SessionTool.SelectSession;
using Renridor.CardioGX.UI.Controls;
using Renridor.CardioGX.UI.Controls.Dialogs;
using Renridor.CardioGX.UI.SessionTool;

namespace Renridor.CardioGX.UI.SessionTool
{
    public class MainWinForm : Form
    {
        #region Events

        /// <summary>
        /// Carries the requested target page; a PageChanging handler sets Cancel to stop the switch
        /// before any state changes or other events fire.
        /// </summary>
        public class PageChangingEventArgs : System.ComponentModel.CancelEventArgs
        {
            #region Fields (1)

            private ApplicationPages page;

            #endregion

            public PageChangingEventArgs(ApplicationPages page)
            {
                this.page = page;
            }

            public ApplicationPages Page
            {
                get { return page; }
            }
        }

        /// <summary>
        /// PageOpened receives the new page and PageClosed receives the page being left, both
        /// wrapped in the engine's generic event args.
        /// </summary>
        public event EventHandler<Renridor.CardioGX.Engine.EventArgs<ApplicationPages>> PageOpened;
        public event EventHandler<Renridor.CardioGX.Engine.EventArgs<ApplicationPages>> PageClosed;
        /// <summary>
        /// Event occurs before changing page
        /// </summary>
        public event EventHandler<PageChangingEventArgs> PageChanging;

        #endregion

             #region Fields (10)

        /// <summary>
        /// Also sets the texture bitmap size; InitBackground writes pixels at indexes 0 to 2, so a
        /// value below 3 would make SetPixel throw.
        /// </summary>
        private const int lineDensity = 3; //Pixels between background lines
        /// <summary>
        /// In milliseconds, so the timer ticks every 60 seconds.
        /// </summary>
        private const int inputTimerInterval = 60000;

        /// <summary>
        /// Array position equals the ApplicationPages value, because ChangePageInternal indexes
        /// this array with the cast enum.
        /// </summary>
        private System.Windows.Forms.Control[] pageControls;
        /// <summary>
        /// Starts at 0, the first element of pageControls (pageSessionSettings).
        /// </summary>
        private int currentPageIndex = 0;
        /// <summary>
        /// Re-entrancy guard so a second connection-lost message is swallowed while one is already
        /// open.
        /// </summary>
        private bool connectionLostDialogShown = false;
        private bool notificationDialogShown = false;
        /// <summary>
        /// Created on first use and reused for later notifications, so its size and settings
        /// persist between calls.
        /// </summary>
        private DialogForm notification_frm = null;

        /// <summary>
        /// Built once in InitBackground and reused on every paint.
        /// </summary>
        private TextureBrush paintLineBrush;

        private IContainer components;


        #endregion

        #region Constructors (1)

        public MainWinForm()
        {
            // The form paints its own background in OnPaint; ResizeRedraw repaints the whole area
            // on resize so the gradient stretches, and double buffering avoids flicker.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

            InitializeComponent();

            // Must follow InitializeComponent, which creates the page controls that get wired
            // here.
            InitializePages();
            InitBackground();

            this.inputTimer.Interval = MainWinForm.inputTimerInterval;
            this.inputTimer.Tick += new System.EventHandler(this.timer_Tick);
            this.inputTimer.Start();
        }

       

        private void InitializePages()
        {
            // Order fixes the index mapping: 0 is the session settings page, 1 is the exercise
            // page.
            pageControls = new Control[] { pageSessionSettings, pageExercise };

            pageSessionSettings.Closed += CloseForm;
            pageSessionSettings.Next += PageNext;
            pageSessionSettings.Back += PageBack;

            // The exercise page has no Next handler, so it is the last page reachable.
            pageExercise.Closed += CloseForm;
            pageExercise.Back += PageBack;
        }

        #endregion

        #region Private methods (14)
       

        /// <summary>
        /// Windows Forms timer, so this runs on the UI thread each interval until OnFormClosing
        /// stops it.
        /// </summary>
        private void timer_Tick(object sender, System.EventArgs e)
        {            
            WinAPI.SendInput();
        }

        /// <summary>
        /// Activated fires each time the window regains activation, so full-screen is reapplied
        /// after every focus return.
        /// </summary>
        private void MainWinForm_Activated(object sender, System.EventArgs e)
        {
            WinAPI.SetFullScreen(Handle);
        }

        private void CloseForm(object sender, System.EventArgs e)
        {
            if (InvokeRequired)
            {
                // CloseForm in this class contains Close() method, which is to be called from
                // Main UI thread, thus marshal (Invoke) calls.
                Invoke(new System.EventHandler(this.CloseForm), sender, e);
            }
            else
            {
                // In UI thread context, safe to call Close.
                this.Close();
            }

            
        }

        /// <summary>
        /// Returns the same value as the Page property.
        /// </summary>
        public ApplicationPages CurrentPage
        {
            get
            {
                return (ApplicationPages)this.currentPageIndex;
            }
        }

        /// <summary>
        /// When called from another thread, Invoke blocks the caller until the user closes the
        /// modal dialog and hands back its result.
        /// </summary>
        public DialogResult ShowConfirmationDialog(string dialogText, string buttonYesText, string buttonNoText)
        {           
            if (this.InvokeRequired)
            {
                return (DialogResult)this.Invoke(new ShowConfirmationDialogDelegate(this.ShowConfirmationDialogInternal), dialogText, buttonYesText, buttonNoText);
            }

            return this.ShowConfirmationDialogInternal(dialogText, buttonYesText, buttonNoText);
        }

        private DialogResult ShowConfirmationDialogInternal(string dialogText, string buttonYesText, string buttonNoText)
        {

            // A new dialog is built for every call, with rounded corners of radius 3.
            DialogForm dialog = new DialogForm();

            ((InfoForm)dialog).Radius = 3;
            dialog.SetButtonsText(buttonYesText, buttonNoText);
            ((ChildDialogForm)dialog).DialogText = dialogText;

            // Centers using the first open form's location but this form's ClientSize; for a form
            // at (0,0) with a 1024x768 client area and a 400x200 dialog, the dialog goes to
            // (312,284).
            Form mainForm = Application.OpenForms.Count > 0? Application.OpenForms[0]: null;
            if (mainForm != null)
            {
                // set location of dialog in the middle of main form
                dialog.Location = new Point(mainForm.Location.X + (ClientSize.Width - dialog.Width) / 2, mainForm.Location.Y + (ClientSize.Height - dialog.Height) / 2);
            }

            return dialog.ShowDialog();
        }     

        public DialogResult ShowConnectionLostErrorDialog(string dialogText, string dialogHeader)
        {
            if (this.InvokeRequired)
            {
                return (DialogResult)this.Invoke(new ShowErrorDialogDelegate(this.ShowConnectionLostErrorDialogInternal), dialogText, dialogHeader);
            }

            return this.ShowConnectionLostErrorDialogInternal(dialogText, dialogHeader);
        }

        private DialogResult ShowConnectionLostErrorDialogInternal(string dialogText, string dialogHeader)
        {
            // If one is already showing, OK is returned at once without showing a second message
            // box.
            if (this.connectionLostDialogShown)
                return DialogResult.OK;
            try
            {
                this.connectionLostDialogShown = true;
                return AlphaMessageBox.Show(this, dialogText, dialogHeader, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
            }
            finally
            {
                // The flag is cleared in finally, so an exception from the message box still
                // allows later messages.
                this.connectionLostDialogShown = false;
            }
        }

        /// <summary>
        /// Show notification dialog with the given text and dialog button text.
        /// </summary>
        public DialogResult ShowNotificationDialog(string dialogText, string buttonRetryText)
        {           
            if (this.InvokeRequired)
            {
                return (DialogResult)this.Invoke(new ShowNotificationDialogDelegate(this.ShowNotificationDialogInternal), dialogText, buttonRetryText);
            }

            return this.ShowNotificationDialogInternal(dialogText, buttonRetryText);
        }

        private DialogResult ShowNotificationDialogInternal(string dialogText, string buttonRetryText)
        {
            // A nested request while the notification is open returns OK immediately instead of
            // stacking dialogs.
            if (this.notificationDialogShown)
                return DialogResult.OK;

            // Built without buttons, so it closes only through code that holds the shared
            // instance.
            if (notification_frm == null)
            {
                notification_frm = new DialogForm(DialogFormButtons.None);
                ((InfoForm)notification_frm).Radius = 3;
            }
            
            ((ChildDialogForm)notification_frm).DialogText = dialogText;

            Form mainForm = Application.OpenForms.Count > 0? Application.OpenForms[0]: null;
            if (mainForm != null)
            {
                // set location of dialog in the middle of main form
                notification_frm.Location = new Point(mainForm.Location.X + (ClientSize.Width - notification_frm.Width) / 2, mainForm.Location.Y + (ClientSize.Height - notification_frm.Height) / 2);
                // Owning it to the main form keeps it above that form and lets it minimize with
                // it.
                notification_frm.Owner = mainForm;
            }
            try
            {
                this.notificationDialogShown = true;
                // TopMost keeps the notification above other top-level windows while it is modal.
                notification_frm.TopMost = true;
                return notification_frm.ShowDialog();   
            }
            finally
            {
                this.notificationDialogShown = false;
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Base runs first so FormClosing subscribers can cancel; cleanup happens only when the
            // close goes ahead.
            base.OnFormClosing(e);
            if (!e.Cancel)
            {
                inputTimer.Stop();
                inputTimer.Dispose();

                // The exercise page is disposed only if it is the page showing when the form
                // closes.
                if (currentPageIndex == (int)ApplicationPages.EXERCISE)
                {
                    pageExercise.DisposePage();
                }
            }

        }

        public PageExercise PageExercise
        {
            get
            {
                return pageExercise;
            }
        }

        public PageSelectSession PageSelectSession
        {
            get
            {
                return pageSessionSettings;
            }
        }

        private void PageNext(object sender, System.EventArgs e)
        {
            // With two pages, index 1 is the last, so Next there does nothing.
            if (currentPageIndex >= pageControls.Length - 1)
                return;
            else
            {
                ApplicationPages nextPage = (ApplicationPages)(this.currentPageIndex + 1);
                ChangePage(nextPage);
            }
        }

        private void PageBack(object sender, System.EventArgs e)
        {
            // Back on the first page does nothing.
            if (this.currentPageIndex <= 0)
                return;
            else
            {
                ApplicationPages nextPage = (ApplicationPages)(this.currentPageIndex - 1);
                ChangePage(nextPage);
            }
        }

        /// <summary>
        /// Same value as CurrentPage.
        /// </summary>
        public ApplicationPages Page
        {
            get
            {
                return (ApplicationPages)this.currentPageIndex;
            }
        }

        /// <summary>
        /// Delegate for change page.
        /// Used to show page from the main window.
        /// </summary>
        private delegate void ChangePageDelegate(ApplicationPages page);

        /// <summary>
        /// Change page in the context of the main window thread.
        /// </summary>
        public void ChangePage(ApplicationPages page)
        {
            // Lets worker threads change pages; Invoke blocks until the switch and all its event
            // handlers finish.
            if (this.InvokeRequired)
            {
                this.Invoke(new ChangePageDelegate(this.ChangePageInternal), page);
            }
            else
            {
                this.ChangePageInternal(page);
            }
        }

        /// <summary>
        /// The page must be a valid index into pageControls, since the array is indexed without a
        /// range check.
        /// </summary>
        private void ChangePageInternal(ApplicationPages page)
        {
            if (PageChanging != null)
            {
                PageChangingEventArgs e = new PageChangingEventArgs(page);
                //handle pageChanging event
                PageChanging(this, e);
                // Cancelling here leaves currentPageIndex unchanged and raises neither PageClosed
                // nor PageOpened.
                if (e.Cancel)
                    return; //operation cancelled by the handler
            }

            if (PageClosed != null)
            {
                // Reports the page being left, read before currentPageIndex is overwritten.
                PageClosed(this, new Renridor.CardioGX.Engine.EventArgs<ApplicationPages>((ApplicationPages)this.currentPageIndex));
            }

            currentPageIndex = (int)page;
            // Both pages stay in Controls; only the z-order decides which one is visible.
            this.pageControls[currentPageIndex].BringToFront();

            if (PageOpened != null)
            {
                PageOpened(this, new Renridor.CardioGX.Engine.EventArgs<ApplicationPages>(page));
            }
        }

        private void InitBackground()
        {
            // Three stops: gray at the top, black at the midpoint, gray at the bottom.
            blend.Colors = new Color[]
            {
                gradientColorTop, 
                gradientColorMiddle, 
                gradientColorBottom
            };
            blend.Positions = new float[] { 0f, 0.5f, 1f };

            if (paintLineBrush == null)
            {
                // A 3x3 tile with only column 0 set to lineColor, so tiling gives a one-pixel
                // vertical line every 3 pixels.
                Bitmap lineBitmap = new Bitmap(MainWinForm.lineDensity, MainWinForm.lineDensity);
                lineBitmap.SetPixel(0, 0, lineColor);
                lineBitmap.SetPixel(1, 0, Color.Transparent);
                lineBitmap.SetPixel(2, 0, Color.Transparent);

                lineBitmap.SetPixel(0, 1, lineColor);
                lineBitmap.SetPixel(1, 1, Color.Transparent);
                lineBitmap.SetPixel(2, 1, Color.Transparent);

                lineBitmap.SetPixel(0, 2, lineColor);
                lineBitmap.SetPixel(1, 2, Color.Transparent);
                lineBitmap.SetPixel(2, 2, Color.Transparent);

                paintLineBrush = new TextureBrush(lineBitmap, new Rectangle(0, 0, MainWinForm.lineDensity, MainWinForm.lineDensity));
            }
        }        

        private void PaintBackGround(PaintEventArgs e)
        {
            // Skips painting when the client area has zero width or height, because GDI+ rejects a
            // gradient brush built on an empty rectangle.
            if (this.ClientRectangle != Rectangle.Empty && this.ClientRectangle.Width != 0 && this.ClientRectangle.Height != 0)
            {
                // The two constructor colors are replaced by the three-stop blend on the next
                // line.
                using (LinearGradientBrush brush = new LinearGradientBrush(this.ClientRectangle, gradientColorTop, gradientColorMiddle, LinearGradientMode.Vertical))
                {
                    brush.InterpolationColors = blend;
                    e.Graphics.FillRectangle(brush, this.ClientRectangle);
                }
            }
        }

        private void PaintLines(PaintEventArgs e)
        {
            if (paintLineBrush != null)
            {
                // The texture tiles from the brush origin across the whole client area, over the
                // gradient.
                e.Graphics.FillRectangle(paintLineBrush, this.ClientRectangle);
            }
        }

        #endregion //Private methods

        #region Overrides

        /// <summary>
        /// Gradient first, then lines on top, then base raises Paint so handlers and children draw
        /// above both.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            PaintBackGround(e);
            PaintLines(e);
            base.OnPaint(e);
        }

        protected override void Dispose(bool disposing)
        {
            // Releases designer-created components; the pages are released through the base
            // Control disposal.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Defaults (6)

        /// <summary>
        /// Gray edges fading to black in the middle; lineColor is a dark gray just above black.
        /// </summary>
        private System.Drawing.Color gradientColorTop = Color.FromArgb(102, 102, 102);
        private System.Drawing.Color gradientColorMiddle = Color.FromArgb(0, 0, 0);
        private System.Drawing.Color gradientColorBottom = Color.FromArgb(102, 102, 102);
        private System.Drawing.Color lineColor = Color.FromArgb(50, 50, 50);


        #endregion //Defaults

        #region Blend and Timer (3)

        System.Drawing.Drawing2D.ColorBlend blend = new System.Drawing.Drawing2D.ColorBlend();
        /// <summary>
        /// A Windows Forms timer, so Tick is raised on the UI thread.
        /// </summary>
        System.Windows.Forms.Timer inputTimer = new System.Windows.Forms.Timer();

        #endregion //End Blend and Timer

        #region Windows Form Designer generated code

        #region Control declarations
        private Renridor.CardioGX.UI.SessionTool.SelectSession.PageSelectSession pageSessionSettings;
        private Renridor.CardioGX.UI.Controls.PageExercise pageExercise;
        #endregion

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainWinForm));
            this.pageSessionSettings = new Renridor.CardioGX.UI.SessionTool.SelectSession.PageSelectSession();
            this.pageExercise = new Renridor.CardioGX.UI.Controls.PageExercise();
            this.SuspendLayout();
            // 
            // pageSessionSettings
            // 
            this.pageSessionSettings.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.pageSessionSettings, "pageSessionSettings");
            this.pageSessionSettings.Name = "pageSessionSettings";
            // 
            // pageExercise
            // 
            this.pageExercise.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.pageExercise, "pageExercise");
            this.pageExercise.Name = "pageExercise";
            // 
            // MainWinForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            resources.ApplyResources(this, "$this");
            this.ControlBox = false;
            this.Controls.Add(this.pageSessionSettings);
            this.Controls.Add(this.pageExercise);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MainWinForm";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Activated += new System.EventHandler(this.MainWinForm_Activated);
            this.ResumeLayout(false);
        }

        #endregion

        #region Delegates
        /// <summary>
        /// Signatures match the Internal methods so Invoke can call them with their arguments.
        /// </summary>
        private delegate DialogResult ShowConfirmationDialogDelegate(string dialogText, string buttonYesText, string buttonNoText);
        private delegate DialogResult ShowErrorDialogDelegate(string dialogText, string dialogHeader);
        private delegate DialogResult ShowNotificationDialogDelegate(string dialogText, string buttonRetryText);
        #endregion
    }
}
