// Stand-in for the vendor's common library (Zalnonor.Common): process, folder and error-report helpers.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace Zalnonor.Common
{
    public static class Utils
    {
        /// <summary>The assembly whose title names the program in logs and reports.</summary>
        public static Assembly LogAssembly { get; set; }

        public static string LogAssemblyTitle
        {
            get { return AssemblyAttributes.AssemblyTitle(LogAssembly ?? Assembly.GetEntryAssembly() ?? typeof(Utils).Assembly); }
        }

        /// <summary>
        /// Number of running processes of this program, this one included (1 for a first instance).
        /// Where a runtime host starts the program (Mono), a process counts when it runs the same
        /// host as this one (the first word of its command line) and an argument of its command line
        /// is the program's file, so wrappers such as xvfb-run don't count; elsewhere, by process name.
        /// </summary>
        public static int GetInstanceIndex()
        {
            Assembly entry = Assembly.GetEntryAssembly();
            if (entry != null && Directory.Exists("/proc"))
            {
                string program = Path.GetFileName(entry.Location);
                string host = Path.GetFileName(File.ReadAllText("/proc/self/cmdline").Split('\0')[0]);
                int running = 0;
                foreach (string processFolder in Directory.GetDirectories("/proc"))
                {
                    int id;
                    if (!int.TryParse(Path.GetFileName(processFolder), NumberStyles.None, CultureInfo.InvariantCulture, out id))
                    {
                        continue;
                    }
                    try
                    {
                        string[] arguments = File.ReadAllText(Path.Combine(processFolder, "cmdline")).Split('\0');
                        if (Path.GetFileName(arguments[0]) != host)
                        {
                            continue;
                        }
                        foreach (string argument in arguments)
                        {
                            if (argument.Length != 0 && Path.GetFileName(argument) == program)
                            {
                                running++;
                                break;
                            }
                        }
                    }
                    catch (IOException)
                    {
                    }
                    catch (UnauthorizedAccessException)
                    {
                    }
                    catch (ArgumentException)
                    {
                    }
                }
                return Math.Max(running, 1);
            }
            using (Process current = Process.GetCurrentProcess())
            {
                Process[] processes = Process.GetProcessesByName(current.ProcessName);
                foreach (Process p in processes)
                {
                    p.Dispose();
                }
                return Math.Max(processes.Length, 1);
            }
        }

        /// <summary>
        /// A writable folder of the current user for the given assembly, under the application data
        /// folder: its company (when it names one), then the assembly name. It is created when missing.
        /// </summary>
        public static string GetUserFolderForAssembly(Assembly assembly)
        {
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create);
            string company = AssemblyAttributes.AssemblyCompany(assembly);
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                company = company.Replace(c, '_');
            }
            if (company.Trim().Length != 0)
            {
                folder = Path.Combine(folder, company.Trim());
            }
            folder = Path.Combine(folder, assembly.GetName().Name);
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Builds the text report of an exception (program, version, platform, time and the full
        /// exception chain), writes it to a file in the assembly's user folder and returns it.
        /// </summary>
        public static string CreateExceptionReport(Assembly assembly, Exception exception)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(AssemblyAttributes.AssemblyTitle(assembly) + " " + AssemblyAttributes.AssemblyVersion(assembly));
            sb.AppendLine(GetPlatformString());
            sb.AppendLine(DateTime.Now.ToString("u", CultureInfo.InvariantCulture));
            sb.AppendLine();
            sb.Append(ProcessExceptionMessage(exception));
            string report = sb.ToString();
            try
            {
                string folder = Path.Combine(GetUserFolderForAssembly(assembly), "ExceptionReports");
                Directory.CreateDirectory(folder);
                string file = Path.Combine(folder, DateTime.Now.ToString("yyyyMMdd-HHmmss-fff", CultureInfo.InvariantCulture) + ".txt");
                File.WriteAllText(file, report, Encoding.UTF8);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
            return report;
        }

        /// <summary>
        /// The exception chain: type, message and stack trace of each exception, outermost first.
        /// </summary>
        public static string ProcessExceptionMessage(Exception exception)
        {
            StringBuilder sb = new StringBuilder();
            for (Exception e = exception; e != null; e = e.InnerException)
            {
                if (sb.Length != 0)
                {
                    sb.AppendLine().AppendLine("--->");
                }
                sb.AppendLine(e.GetType().FullName + ": " + e.Message);
                if (e.StackTrace != null)
                {
                    sb.AppendLine(e.StackTrace);
                }
            }
            return sb.ToString();
        }

        /// <summary>Runtime and operating system the program runs on.</summary>
        public static string GetPlatformString()
        {
            string runtime = ".NET " + Environment.Version;
            Type mono = Type.GetType("Mono.Runtime");
            if (mono != null)
            {
                MethodInfo displayName = mono.GetMethod("GetDisplayName", BindingFlags.NonPublic | BindingFlags.Static);
                runtime = "Mono " + (displayName != null ? displayName.Invoke(null, null) : Environment.Version);
            }
            return runtime + " - " + Environment.OSVersion.VersionString;
        }

        /// <summary>Opens the URL with the program the system has for it.</summary>
        public static void OpenUrl(string url)
        {
            using (Process.Start(new ProcessStartInfo(url) { UseShellExecute = true }))
            {
            }
        }
    }
}
