/*
 * xUnit tests that drive the client's toast window, heartbeat and relogin, notice polling and file
 * sync against a local ToolServer. Most steps call a session's timer handler by name through
 * Client.Tick instead of waiting for its interval. The tests then poll with Client.WaitFor. Every
 * test shares static client state in ClientMainPanelValue, so the constructor resets it before
 * each test.
 */
using System;
using System.IO;
using System.Windows.Forms;
using ClientSupport;
using DraviVex;
using ToolBoxClient;
using Xunit;

namespace Tests
{
    public class SessionTests : IDisposable
    {
        public SessionTests()
        {
            new LogRecord();
            ToolServer.Start();
            Home.SetLanguage("en_us");
            // Clears the last toast so that a WaitFor checking tbMessageBox != null cannot pass on
            // a toast left over from an earlier test.
            ClientMainPanelValue.tbMessageBox = null;
        }

        // Ends the toasts a test leaves open, their timers stopped, so that none closes a later test's toast.
        // Dispose, not Close: under Mono a message box on another thread may leave a toast disabled, and Close skips it.
        public void Dispose()
        {
            foreach (CGToolBoxForm toast in Client.OpenForms(f => f is CGToolBoxForm))
            {
                toast.aliveTimer.Enabled = false;
                toast.Invoke(new Action(toast.Dispose));
            }
        }

        [Fact]
        public void ToastShowsAtTheCornerAndClosesAfterFiveSecondsOrOnTheCross()
        {
            CGToolBoxForm.Show("first");
            Client.WaitFor(() => ClientMainPanelValue.tbMessageBox != null && ClientMainPanelValue.tbMessageBox.Visible);
            CGToolBoxForm toast = ClientMainPanelValue.tbMessageBox;
            Assert.Equal("first", Client.ToastText());
            // The toast sits one pixel inside the bottom-right of the working area. On a 1920-wide
            // area, toast.Right must be 1919.
            Assert.Equal(Screen.PrimaryScreen.WorkingArea.Right - 1, toast.Right);
            Assert.Equal(Screen.PrimaryScreen.WorkingArea.Bottom - 1, toast.Bottom);
            // Seven seconds leaves a margin over the five-second auto-close named in the test.
            Client.WaitFor(() => toast.IsDisposed, 7);

            CGToolBoxForm.Show("second");
            // Requires a different instance, because the disposed first toast may still be in the
            // static field.
            Client.WaitFor(() => ClientMainPanelValue.tbMessageBox != toast && Client.Shown(ClientMainPanelValue.tbMessageBox));
            CGToolBoxForm second = ClientMainPanelValue.tbMessageBox;
            Button cross = Client.Field<Button>(second, "buttonclose");
            // The click runs through Invoke so that the close handler runs on the toast's own UI
            // thread.
            second.Invoke(new Action(cross.PerformClick));
            Client.WaitFor(() => second.IsDisposed, 2);
        }

        [Fact]
        public void LostHeartbeatShowsTheToastAndReloginRestoresOrEndsTheSession()
        {
            Assert.Equal(1, ToolServer.Login("secret"));
            CGNetSession session = Client.Session();
            // With the server down, the next heartbeat fails and the session switches from the
            // alive timer to the relogin timer.
            ToolServer.Stop();
            try
            {
                Client.Tick(session, "aliveTimer_Elapsed");
                Client.WaitFor(() => Client.TimerOf(session, "autoReloginTimer").Enabled && ClientMainPanelValue.tbMessageBox != null);
                Assert.Equal(new MulitLanguage().GetText("UserOffline_Tip"), Client.ToastText());
                Assert.False(Client.TimerOf(session, "aliveTimer").Enabled);

                Client.TimerOf(session, "autoReloginTimer").Interval = 200;    // no answer: it keeps trying
                // At 200 ms, 700 ms allows about three failed relogin attempts. The timer must
                // still be running after them.
                System.Threading.Thread.Sleep(700);
                Assert.True(Client.TimerOf(session, "autoReloginTimer").Enabled);
            }
            finally
            {
                // Restarts the server in finally so that later tests have it even when an
                // assertion here fails.
                ToolServer.Start();
            }
            // Once the server is back, a relogin succeeds and the two timers swap back.
            Client.WaitFor(() => Client.TimerOf(session, "aliveTimer").Enabled && !Client.TimerOf(session, "autoReloginTimer").Enabled);
            // Stops the heartbeat so it cannot tick during the rest of the test.
            session.enableAliveTimer(false);

            Form main = null;
            System.Threading.Thread ui = new System.Threading.Thread(() => { main = new Form(); Application.Run(main); });
            ui.Start();
            Client.WaitFor(() => main != null && main.IsHandleCreated);
            ClientMainPanelValue.mainPanel = main;
            // A wrong password makes the next relogin fail. The test expects that failure to
            // dispose the main window and clear mainPanel.
            ClientMainPanelValue.upwd = "wrong";
            Client.AnswerMessageBoxes(() =>
            {
                session.enableAutoReloginTimer(true);
                Client.WaitFor(() => main.IsDisposed);
                session.enableAutoReloginTimer(false);
            });
            Assert.Null(ClientMainPanelValue.mainPanel);
            Assert.True(ui.Join(5000), "the main window's message loop did not end");
        }

        [Fact]
        public void NoticeShowsOncePerId()
        {
            CGNetSession session = Client.Session();
            // The server answers the notice poll from this file. Status 0 with id 7 should raise a
            // toast showing the content.
            File.WriteAllText(Path.Combine(ToolServer.Folder, "notice.json"), "{\"status\":0,\"data\":{\"id\":7,\"content\":\"Maintenance at noon\"}}");
            Client.Tick(session, "updateNoticeTimer_Elapsed");
            Client.WaitFor(() => ClientMainPanelValue.tbMessageBox != null);
            CGToolBoxForm first = ClientMainPanelValue.tbMessageBox;
            Assert.Equal("Maintenance at noon", Client.ToastText());

            Client.Tick(session, "updateNoticeTimer_Elapsed");
            // Repeating id 7 must not replace the toast. The 500 ms pause gives a wrong toast time
            // to appear.
            System.Threading.Thread.Sleep(500);
            Assert.Same(first, ClientMainPanelValue.tbMessageBox);

            File.WriteAllText(Path.Combine(ToolServer.Folder, "notice.json"), "{\"status\":0,\"data\":{\"id\":8,\"content\":\"New tools\"}}");
            Client.Tick(session, "updateNoticeTimer_Elapsed");
            Client.WaitFor(() => ClientMainPanelValue.tbMessageBox != first);
            Assert.Equal("New tools", Client.ToastText());
        }

        [Fact]
        public void SyncFetchesEveryFileThenOnlyNewOnes()
        {
            Assert.Equal(1, ToolServer.Login("secret"));
            string project = Home.NewFolder();
            Home.BindProjectDrive(project + "/");
            string files = Path.Combine(ToolServer.Folder, "files");
            File.WriteAllText(Path.Combine(files, "a.rps"), "a");
            CGNetSession session = Client.Session();

            Client.Tick(session, "SynchroniseDataTimer_Elapsed");
            string rps = Path.Combine(project, "rps");
            Assert.Equal("a", File.ReadAllText(Path.Combine(rps, "a.rps")));
            // Backdating the local copy makes any re-download visible, because a rewrite would
            // change its write time.
            DateTime old = new DateTime(2000, 1, 1);
            File.SetLastWriteTime(Path.Combine(rps, "a.rps"), old);

            File.WriteAllText(Path.Combine(files, "b.rps"), "b");
            Client.Tick(session, "SynchroniseDataTimer_Elapsed");
            Assert.Equal("b", File.ReadAllText(Path.Combine(rps, "b.rps")));
            // An unchanged write time shows the second sync fetched only b.rps.
            Assert.Equal(old, File.GetLastWriteTime(Path.Combine(rps, "a.rps")));
        }
    }
}
