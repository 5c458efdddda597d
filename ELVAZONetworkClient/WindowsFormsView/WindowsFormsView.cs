/*
 * Runs the client's Windows Forms UI on a dedicated STA thread while the session drives it from
 * another thread. Every call is marshalled onto that thread through the screen form's Invoke,
 * which blocks the caller until the UI work returns. Calls that need the user's choice (login,
 * screen) show their window and then block the caller on an AutoResetEvent until the windows call
 * ChooseAction. Message boxes and file dialogs run modally inside the Invoke instead. Init must
 * run first, because every other call goes through screenForm.
 */
using ELVAZO.NetworkClient.Model;
using ELVAZO.NetworkClient.Model.Actions;
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace ELVAZO.NetworkClient.WindowsFormsView
{
    /// <summary>
    /// Windows Forms view of the client. The windows live on a thread of their own; the adapter's
    /// session calls in from the caller's thread and waits there for the user's action.
    /// </summary>
    public class WindowsFormsView : INetworkClientView
    {
        private static readonly IElvazoClientLog logger = ElvazoClientLogger.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private Thread uiThread = null;
        private ScreenForm screenForm = null;
        private LoginForm loginForm = null;
        private Form statusForm = null;
        private Progressbar.ucProgressbar progressbar = null;
        /// <summary>
        /// Auto-reset, so each Set releases exactly one WaitForAction; a choice made before anyone
        /// waits stays signalled and the next wait returns at once.
        /// </summary>
        private readonly AutoResetEvent actionChosen = new AutoResetEvent(false);
        /// <summary>
        /// Written on the UI thread before actionChosen is set and read by the waiting thread
        /// afterwards; a second choice before the wait overwrites the first.
        /// </summary>
        private ScreenAction chosenAction = null;

        public void Init(SessionData sessionData)
        {
            // Keeps Init from returning before screenForm exists and has a window handle.
            var ready = new ManualResetEvent(false);
            uiThread = new Thread(() =>
            {
                Application.EnableVisualStyles();
                screenForm = new ScreenForm(this);
                // Reading Handle forces the window handle to be created; without it, Invoke from
                // another thread throws before Application.Run has shown the form.
                var handle = screenForm.Handle;
                ready.Set();
                Application.Run(screenForm);
            });
            uiThread.Name = "UI";
            // A background thread does not keep the process alive if Uninit is never called.
            uiThread.IsBackground = true;
            // Windows Forms needs a single-threaded apartment for file dialogs, drag and drop and
            // the clipboard.
            uiThread.SetApartmentState(ApartmentState.STA);
            uiThread.Start();
            ready.WaitOne();
        }

        public void Uninit()
        {
            // Nothing to close if Init never ran or Uninit already ran.
            if (uiThread == null)
            {
                return;
            }
            Run(() =>
            {
                loginForm?.Close();
                statusForm?.Close();
                screenForm.CloseScreen();
            });
            // Returns only once Application.Run has returned on the UI thread; the thread is then
            // cleared so a second Uninit does nothing.
            uiThread.Join();
            uiThread = null;
        }

        public ScreenAction RequestLoginData(LoginInformation loginInformation, SessionData sessionData)
        {
            // The login form is shown modeless, so Invoke returns at once and the caller then
            // blocks in WaitForAction until the login form calls ChooseAction.
            Run(() =>
            {
                loginForm = new LoginForm(this, loginInformation, sessionData);
                loginForm.Show();
            });
            return WaitForAction();
        }

        public void HideLogin(SessionData sessionData)
        {
            Run(() =>
            {
                loginForm?.Close();
                // Cleared so a later Uninit does not close the already closed form again.
                loginForm = null;
            });
        }

        public void Setup(SessionData sessionData)
        {
            Run(() => screenForm.Setup(sessionData));
        }

        public int BuildScreenAndCalcContainerSize(SessionData sessionData)
        {
            return Run(() =>
            {
                screenForm.ShowScreen(sessionData);
                return screenForm.CalcContainerSize();
            });
        }

        /// <summary>
        /// Shows the screen or message and waits for the user's answer. The session log gets the markers
        /// of the log viewer's performance analysis: BUILD_SCREEN_START, SCREEN, USER_START, USER_END.
        /// </summary>
        public ScreenAction RequestScreen(SessionData sessionData)
        {
            var screen = sessionData.Screens.LastOrDefault();
            logger.Key("TIME BUILD_SCREEN_START");
            logger.Key("SCREEN {0} {1}", screen?.ProgramName, screen?.MaskName);
            // A message is answered modally: ShowDialog blocks inside the Invoke, so the caller
            // gets the answer straight back and actionChosen is not used.
            if (sessionData.Message != null)
            {
                return Run(() =>
                {
                    using (var messageForm = new MessageForm(sessionData.Message))
                    {
                        messageForm.Shown += (sender, e) => logger.Key("TIME USER_START");
                        // The screen is the owner only while it is visible; otherwise the dialog
                        // has no owner.
                        messageForm.ShowDialog(screenForm.Visible ? screenForm : null);
                        logger.Key("TIME USER_END");
                        return new MessageAction { Answer = messageForm.Answer };
                    }
                });
            }
            Run(() =>
            {
                HideStatus();
                screenForm.ShowScreen(sessionData);
                // The status window is closed first so it does not cover the screen. The caller
                // then waits outside the UI thread, so the message loop keeps running while the
                // user works.
                screenForm.WaitingForAction = true;
            });
            logger.Key("TIME USER_START");
            var action = WaitForAction();
            logger.Key("TIME USER_END");
            return action;
        }

        public ScreenAction ShowDialog(SessionData sessionData, ScreenDialog screenDialog)
        {
            return Run(() =>
            {
                var save = screenDialog as ScreenDialogSave;
                using (FileDialog dialog = save != null ? (FileDialog)new SaveFileDialog() : new OpenFileDialog())
                {
                    dialog.Title = screenDialog.Title;
                    // Only a save dialog gets filter, filter index, file name and start folder; an
                    // open dialog gets just the title.
                    if (save != null)
                    {
                        dialog.Filter = save.Filter;
                        dialog.FilterIndex = save.FilterIndex;
                        dialog.FileName = save.Filename;
                        dialog.InitialDirectory = save.InitialDir;
                    }
                    if (dialog.ShowDialog(screenForm) != DialogResult.OK)
                    {
                        // Cancel or close yields null, not an action.
                        return null;
                    }
                    return new DialogAction { File = dialog.FileName, FilterIndex = dialog.FilterIndex };
                }
            });
        }

        public void ShowStatus(SessionData sessionData)
        {
            Run(() =>
            {
                if (sessionData.Status == null)
                {
                    HideStatus();
                    return;
                }
                // The status window is built once and reused until HideStatus closes it.
                if (statusForm == null)
                {
                    progressbar = new Progressbar.ucProgressbar();
                    progressbar.Dock = DockStyle.Fill;
                    statusForm = new Form();
                    statusForm.BackColor = System.Drawing.Color.Black;
                    statusForm.ClientSize = new System.Drawing.Size(542, 135);
                    statusForm.Controls.Add(progressbar);
                    statusForm.FormBorderStyle = FormBorderStyle.None;
                    statusForm.StartPosition = FormStartPosition.CenterScreen;
                    statusForm.ShowInTaskbar = false;
                    statusForm.Padding = new Padding(1);
                    statusForm.TopMost = true;
                }
                // Title comes from the newest screen, or the fixed client name when no screen
                // exists yet.
                progressbar.Title = sessionData.Screens.Count > 0 ? sessionData.Screens[sessionData.Screens.Count - 1].ProgramTitle : "ELVAZO Network Client";
                progressbar.Message = sessionData.Status.Text;
                progressbar.Maximum = sessionData.Status.MaxSteps;
                progressbar.Value = sessionData.Status.CurrentStep;
                statusForm.Show();
                // Paints the changed progress at once instead of waiting for a later paint
                // message.
                statusForm.Update();
            });
        }

        public void DisplayError(SessionData sessionData, string message)
        {
            Run(() =>
            {
                // Errors go into the visible screen; before it is shown they appear in a
                // standalone message box.
                if (screenForm.Visible)
                {
                    screenForm.ShowAttention(message);
                }
                else
                {
                    MessageBox.Show(message, "ELVAZO Network Client", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            });
        }

        /// <summary>
        /// Called on the UI thread by the windows when the user has chosen what to do.
        /// </summary>
        internal void ChooseAction(ScreenAction action)
        {
            logger.DebugFormat("Die Aktion {0} wurde gewählt.", action);
            chosenAction = action;
            actionChosen.Set();
        }

        private ScreenAction WaitForAction()
        {
            actionChosen.WaitOne();
            return chosenAction;
        }

        private void HideStatus()
        {
            // A form closed after Show is disposed, so the field is cleared and ShowStatus builds
            // a new one next time.
            statusForm?.Close();
            statusForm = null;
        }

        private void Run(Action action)
        {
            // Wraps the action in a function returning a dummy 0 so both overloads share one
            // Invoke path.
            Run(() =>
            {
                action();
                return 0;
            });
        }

        private T Run<T>(Func<T> function)
        {
            try
            {
                // Invoke runs the function on the UI thread, blocks until it ends and rethrows its
                // exception here. Every failure, including one thrown by the function itself, is
                // wrapped in WindowsFormsViewException.
                return (T)screenForm.Invoke(function);
            }
            catch (Exception ex)
            {
                throw new WindowsFormsViewException("Fehler in der Anzeige des ELVAZO Network Client.", ex);
            }
        }
    }
}
