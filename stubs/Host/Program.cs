// Part of the stand-in for the IDE (not in the project): starts the main window over the plug-ins beside the program.
// "--offline" starts with the device not connected (the menu Прибор switches it too).
using System;
using System.Linq;
using System.Windows.Forms;

namespace JalmenexHost
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            var host = new ModuleHost(new Device { Offline = args.Contains("--offline") });
            Application.Run(new HostForm(host, ModuleLoader.Load(host, AppDomain.CurrentDomain.BaseDirectory)));
        }
    }
}
