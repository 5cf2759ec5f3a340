using System;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Arsenal.Core.Utils
{
    /// <summary>
    /// A small progress window on its own UI thread, so it keeps drawing while the caller's thread
    /// works. Closing it by hand cancels cancelToken (and with it a download in WC) and makes
    /// CheckIfIsClosed true.
    /// </summary>
    public class VMProgressBar
    {
        Window window;
        TextBlock status;
        ProgressBar bar;
        bool closedByUser, closing;

        public CancellationTokenSource cancelToken { get; set; }
        public WebClient WC { get; set; }

        public void BeginWaiting()
        {
            var ready = new ManualResetEventSlim();
            var thread = new Thread(() =>
            {
                status = new TextBlock { Margin = new Thickness(0, 0, 0, 8), TextWrapping = TextWrapping.Wrap };
                bar = new ProgressBar { Height = 16, IsIndeterminate = true };
                var panel = new StackPanel { Margin = new Thickness(12) };
                panel.Children.Add(status);
                panel.Children.Add(bar);
                window = new Window
                {
                    Width = 360, SizeToContent = SizeToContent.Height, Content = panel, Topmost = true,
                    ResizeMode = ResizeMode.NoResize, WindowStartupLocation = WindowStartupLocation.CenterScreen, ShowInTaskbar = false
                };
                window.Closed += (s, e) =>
                {
                    if (!closing)
                    {
                        closedByUser = true;
                        cancelToken?.Cancel();
                        WC?.CancelAsync();
                    }
                    Dispatcher.CurrentDispatcher.InvokeShutdown();
                };
                window.Show();
                ready.Set();
                Dispatcher.Run();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            ready.Wait();
        }

        public void EndWaiting()
        {
            closing = true;
            Update(() => window.Close());
        }

        public void SetTytle(string title) => Update(() => window.Title = title);
        public void ChangeStatus(string text) => Update(() => status.Text = text);
        public void SetInderterminate() => Update(() => bar.IsIndeterminate = true);
        public void SetProgressMaxValue(int max) => Update(() => { bar.IsIndeterminate = false; bar.Maximum = max; });
        public void ChangeProgress(int value) => Update(() => bar.Value = value);
        public bool CheckIfIsClosed() => closedByUser;

        void Update(Action action)
        {
            if (window != null && !window.Dispatcher.HasShutdownStarted)
                window.Dispatcher.BeginInvoke(action);
        }
    }
}
