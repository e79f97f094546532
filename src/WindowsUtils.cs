/*
 * Shows, hides and raises WPF windows, animating Opacity over one second unless
 * OSVersion.OlderThanVista() reports true, in which case windows appear or close at once. Fading
 * out keeps the target window in a static field, because the Completed handler gets no window
 * argument and reads that field to close it.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace DrateRia
{
    public static class WindowsUtils
    {
        private static Window _currentWindow;

        public static void FadeToTop(Window window)
        {
            bool showWithoutAnimation = OSVersion.OlderThanVista();
            if (showWithoutAnimation)
            {
                window.Opacity = 1;
                window.Show();
            }
            else
            {
                //animate in
                Storyboard sb = new Storyboard();
                DoubleAnimation da = new DoubleAnimation(0, 1, new Duration(TimeSpan.FromSeconds(1)));
                Storyboard.SetTarget(da, window);
                Storyboard.SetTargetProperty(da, new PropertyPath(UIElement.OpacityProperty));
                sb.Children.Add(da);
                window.Show();
                // Show runs before Begin, and the animation's From value of 0 replaces whatever
                // Opacity the window had.
                sb.Begin();
            }            
        }
        public static void FadeOut(Window window)
        {
            bool showWithoutAnimation = OSVersion.OlderThanVista();
            if (showWithoutAnimation)
            {
                window.Close();
            }
            else
            {
                // One fade-out at a time: a second call before the first finishes overwrites this
                // field, and the handler closes whichever window was stored last.
                _currentWindow = window;
                //animate out
                Storyboard sb = new Storyboard();
                DoubleAnimation da = new DoubleAnimation(1, 0, new Duration(TimeSpan.FromSeconds(1)));
                Storyboard.SetTarget(da, window);
                Storyboard.SetTargetProperty(da, new PropertyPath(UIElement.OpacityProperty));
                sb.Children.Add(da);
                sb.Completed += FadeOutCompleted;
                sb.Begin();
            }
        }

        private static void FadeOutCompleted(object sender, EventArgs e)
        {
            _currentWindow.Close();
        }

        public static void BringToTop(Window window)
        {
            try
            {
                if (window != null)
                {
                    // Setting Topmost true and then false lifts the window above others without
                    // leaving it pinned on top. Null windows and any exceptions are ignored.
                    window.Topmost = true;
                    window.Show();
                    window.Focus();
                    window.Topmost = false;
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
