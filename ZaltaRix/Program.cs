/*
 * Loads the assembly named by the first argument from the launcher's own folder, runs the first
 * type with a public Main, passes it the remaining arguments, and returns its integer result.
 */
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Linq;

namespace ELVAZO.NetworkClient.ZaltaRix
{
    class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length > 0)
            {
                string appPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                // Module names resolve against the executable's folder, not the working directory.
                string modulPath = Path.Combine(appPath, args[0]);

                var assembly = Assembly.LoadFile(modulPath);
                var type = assembly.GetTypes().FirstOrDefault(t => t.GetMethod("Main") != null);
                var method = type.GetMethod("Main");
                // The arguments after the module name are passed as Main's single string array.
                var result = method.Invoke(type, new object[] { args.Skip(1).ToArray() });

                // A void Main returns null, so the exit code falls back to 0.
                if (result is int)
                    return (int)result;
            }
            else
            {
                MessageBox.Show("Dieses Programm kann nicht direkt gestartet werden.",
                      Application.ProductName,
                      MessageBoxButtons.OK,
                      MessageBoxIcon.Error);
            }

            return 0;
        }
    }
}
