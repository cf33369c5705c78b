// The host's part, and no more: loads the plug-in through its DllMain, starts the activity and shows it.
using System;
using System.Windows;
using System.Windows.Controls;
using NovelGeneralCreatorNS;

namespace ResliceShowHost
{
    public static class Program
    {
        /// <summary>
        /// WPF windows and controls need a single-threaded apartment thread, so Main is marked
        /// STAThread.
        /// </summary>
        [STAThread]
        public static int Main()
        {
            // A class name that yields null makes the cast give null, and the Init call below then
            // throws; any object of another type makes the cast throw.
            INovelGeneralCreator creator = new NovelGeneralFactoryNS.DllMain().CreateGFCreator();
            NovelGeneralActivity.NovelGeneralActivity activity = (NovelGeneralActivity.NovelGeneralActivity)creator.CreateObject("ResliceShowActivity");
            // A nonzero Init ends the host with exit code 1 before any window is built.
            if (activity.Init() != 0)
            {
                return 1;
            }

            DockPanel content = new DockPanel();
            UIElement panel = (UIElement)activity.ActivityPanel;
            DockPanel.SetDock(panel, Dock.Top);
            content.Children.Add(panel);
            // The display widget is added last, so the DockPanel gives it all the space left below
            // the panel docked at the top.
            content.Children.Add((UIElement)activity.ActivityDisplayWidget);
            Window window = new Window { Title = activity.ActivityDisplayName, Width = 1000, Height = 700, Content = content };

            // The steps run before Application.Run shows the window. Run returns the exit code
            // once the window closes.
            activity.RunProcessingSteps();
            return new Application().Run(window);
        }
    }
}
