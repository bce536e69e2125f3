/*
 * Command-line entry point that runs named methods from a C# task file. Main validates the parsed
 * arguments and dispatches to one command. Commands that need the tasks compile the source with
 * CodeDom into a DLL in the working directory, load it with Assembly.LoadFrom, and find the DTasks
 * class and its public static members by reflection. Failures are printed by PrintError or
 * Cmd_Help and returned as the ReturnCode number, which becomes the exit code.
 */
using Cydedex.ConsoleHelper;
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Reflection;
using System.Text;
using System.Linq;
using Console = Cydedex.ConsoleHelper.Console;

namespace DCSharp
{
    internal class Program
    {
        const string Version = "1.0.3";
        /// <summary>
        /// Without flags, both a task file and a task name are required and any further arguments
        /// go to the task. With flags, a task name or extra arguments are rejected as Bad_Params.
        /// </summary>
        static int Main(string[] arguments)
        {
            var args = Arguments.Parse(arguments);
            if (args.Flagslen == 0)
            {
                if (string.IsNullOrEmpty(args.Taskfile) || string.IsNullOrEmpty(args.Task))
                {
                    return Cmd_Help(ReturnCode.Bad_Params);
                }
                return Cmd_Task(args.Taskfile, args.Task, args.Params);
            }
            else
            {
                if (!string.IsNullOrEmpty(args.Task))
                {
                    return Cmd_Help(ReturnCode.Bad_Params);
                }
                if (args.Paramslen > 0)
                {
                    return Cmd_Help(ReturnCode.Bad_Params);
                }
                // Flags are already lowercased, so "--LIST" matches too. The task file may be
                // empty here, and each command reports its own error for that.
                if (args.Flagslen == 1)
                {
                    switch (args.Mainflag)
                    {
                        case "--compile": return Cmd_Compile(args.Taskfile, true);
                        case "--list": return Cmd_List(args.Taskfile);
                        case "--init": return Cmd_Init(args.Taskfile);
                        case "--description": return Cmd_Description(args.Taskfile);
                        case "--version": if (!string.IsNullOrEmpty(args.Taskfile)) { return Cmd_Help(ReturnCode.Bad_Params); }
                            return Cmd_Version();
                        default: return Cmd_Help(ReturnCode.Bad_Flag);
                    }
                }
                // With two flags only "--init --force", in that order, is accepted; more than two
                // flags fall through to Bad_Params.
                if (args.Flagslen == 2)
                {
                    switch (args.Mainflag)
                    {
                        case "--init":
                            if (args.Flags[1] != "--force") { return Cmd_Help(ReturnCode.Bad_Flag); }
                            return Cmd_Init(args.Taskfile, true);
                        default: return Cmd_Help(ReturnCode.Bad_Flag);
                    }

                }
                return Cmd_Help(ReturnCode.Bad_Params);
            }

        }

        static int Cmd_Version()
        {
            Console.WriteLine(Version);
            return 0;
        }
        /// <summary>
        /// Prints to standard error unless err is Ok. Without a message the enum name is used with
        /// underscores as spaces, e.g. Task_Not_Found prints "Error: Task Not Found". The code
        /// comes back as an int so callers can return it directly.
        /// </summary>
        static int PrintError(ReturnCode err, string errmsg = null)
        {
            if (err != ReturnCode.Ok)
            { Console.OutError.Error($"Error: {errmsg ?? err.ToString().Replace('_', ' ')}").WriteLine(); }
            return (int)err;
        }
        /// <summary>
        /// Writes a starter file with a DTasks class, a Description constant and one bool-returning
        /// task, the shapes the other commands look for. Without force an existing file is left
        /// untouched; with force it is overwritten.
        /// </summary>
        static int Cmd_Init(string taskfile, bool force = false)
        {
            if (string.IsNullOrEmpty(taskfile)) { return Cmd_Help(ReturnCode.Bad_Params); }
            if (!force && File.Exists(taskfile))
            {
                return PrintError(ReturnCode.File_Exists, $"File {taskfile} exists");
            }
            using (var file = new StreamWriter(taskfile, false, Encoding.UTF8))
            {
                file.WriteLine("/* DSharp Task File */");
                file.WriteLine();
                file.WriteLine("using System;");
                file.WriteLine();
                file.WriteLine("public class DTasks");
                file.WriteLine("{");
                file.WriteLine("    public const string Description=\"DTasks Description\";");
                file.WriteLine("    public static bool ATask()");
                file.WriteLine("    {");
                file.WriteLine("       Console.WriteLine(\"Hello, world!\");");
                file.WriteLine("       return true;");
                file.WriteLine("    }");
                file.WriteLine("}");
                file.Close();
            }

            return 0;
        }

        static int Cmd_List(string taskfile)
        {
            int err = Cmd_Compile(taskfile);
            if (err != 0) { return err; }
            try
            {
                var DTasks = GetDTasksClass(taskfile, out err);
                if (DTasks == null)
                {
                    return err;
                }
                // Names are printed one per line whatever each method's parameters or return type,
                // so not every listed method need be runnable as a task.
                var methods = DTasks.GetMethods(BindingFlags.Public | BindingFlags.Static);
                if (methods == null)
                {
                    return PrintError(ReturnCode.Task_Not_Found);
                }
                foreach (var item in methods)
                {
                    Console.WriteLine(item.Name);
                }
                return 0;
            }
            catch
            {
                return PrintError(ReturnCode.Open_DLL);
            }

        }
        /// <summary>
        /// Reads the existing DLL without compiling first. GetValue(null) works because Description
        /// is static, and it may be a const as in the Init template.
        /// </summary>
        static int Cmd_Description(string taskfile)
        {
            try
            {
                int err;
                var DTasks = GetDTasksClass(taskfile, out err);
                if (DTasks == null)
                {
                    return err;
                }
                var Description = DTasks.GetField("Description", BindingFlags.Public | BindingFlags.Static);
                if (Description == null)
                {
                    return PrintError(ReturnCode.No_Description_Found);
                }
                Console.Yellow(Description.GetValue(null).ToString()).WriteLine();
                return 0;
            }
            catch
            {
                return PrintError(ReturnCode.Open_DLL);
            }
        }
        /// <summary>
        /// Loads the DLL named after the task file and looks up a type whose full name is DTasks,
        /// so it must be in no namespace. On failure it prints the error, sets err to its code and
        /// returns null; on success err is 0.
        /// </summary>
        static Type GetDTasksClass(string taskfile, out int err)
        {
            string output = GetDllFile(taskfile);
            var asm = SafeAssign(() => Assembly.LoadFrom(output));
            if (asm == null)
            {
                err = PrintError(ReturnCode.Open_DLL);
                return null;
            }
            var DTasks = SafeAssign(() => asm.GetType("DTasks"));
            err = DTasks == null ? PrintError(ReturnCode.DTasks_Class_Not_Found) : 0;
            return DTasks;
        }
        static int Cmd_Task(string taskfile, string task, string[] parametros)
        {
            int err = Cmd_Compile(taskfile);
            if (err != 0) { return err; }
            var DTasks = GetDTasksClass(taskfile, out err);
            if (err != 0) { return err; }
            // Only a public static method with exactly this name is found. An overloaded name
            // makes GetMethod throw, which SafeAssign turns into Task_Not_Found.
            var metodo = SafeAssign(() => DTasks.GetMethod(task, BindingFlags.Public | BindingFlags.Static));
            if (metodo == null)
            {
                return PrintError(ReturnCode.Task_Not_Found);
            }
            // Remaining arguments are passed as strings, so the task needs that many string
            // parameters. A wrong count or type, an exception inside the task, a non-bool result
            // or a void method all give null here and end as Task_InnerException.
            var rtn = SafeAssign(() => (bool?)metodo.Invoke(null, parametros.Cast<object>().ToArray()));
            if (!rtn.HasValue)
            {
                return PrintError(ReturnCode.Task_InnerException);
            }
            if (rtn.Value)
            {
                return 0;
            }
            else
            {
                return PrintError(ReturnCode.Task_Returns_Error);
            }
        }

        /// <summary>
        /// Builds only when the source is at least as new as the DLL, or when force is set. A
        /// missing DLL counts as DateTime.MinValue, so it is always built. A skipped build returns
        /// 0 without printing anything.
        /// </summary>
        static int Cmd_Compile(string taskfile, bool force = false)
        {
            if (!File.Exists(taskfile))
            {
                return PrintError(ReturnCode.File_Not_Exists, $"Task file {taskfile} not found.");
            }
            string output = GetDllFile(taskfile);
            DateTime dteTaskFile = File.GetLastWriteTimeUtc(taskfile);
            DateTime dteOutput = DateTime.MinValue;
            if (File.Exists(output))
            {
                dteOutput = File.GetLastWriteTimeUtc(output);
            }
            if (!force && dteTaskFile < dteOutput)
            {
                return 0;
            }

            var cp = new CompilerParameters();
            cp.GenerateExecutable = false;
            cp.OutputAssembly = output;
            cp.ReferencedAssemblies.Add("System.dll");
            var compiler = CodeDomProvider.CreateProvider("CSharp");
            var result = compiler.CompileAssemblyFromSource(cp, new string[] { File.ReadAllText(taskfile) });
            if (result.Errors.HasErrors)
            {
                // Console here is the Cydedex helper, so Error writes a white-on-red heading to
                // standard output, and the compiler messages follow there too.
                Console.Error("Errors:");
                foreach (var error in result.Errors)
                {
                    Console.WriteLine(error.ToString());
                }
                return (int)ReturnCode.Compile_Errors;
            }
            // A successful build ends by printing the Description field and returns that result. A
            // task file without the field compiles but yields No_Description_Found, which also
            // stops Cmd_List and Cmd_Task.
            return Cmd_Description(taskfile);
        }
        /// <summary>
        /// Drops the directory: "scripts/build.cs" gives "build.dll" in the working directory, so
        /// task files with the same name share one DLL.
        /// </summary>
        static string GetDllFile(string taskfile)
        {
            return Path.GetFileNameWithoutExtension(taskfile) + ".dll";
        }
        /// <summary>
        /// Runs fn and swallows any exception, returning default(T), which is null for the
        /// reference and nullable types used here.
        /// </summary>
        static T SafeAssign<T>(Func<T> fn)
        {
            T assign = default(T);
            try
            {
                assign = fn();
            }
            catch { }
            return assign;
        }

        /// <summary>
        /// Prints usage to standard output and returns the given code, e.g. 1 for Bad_Params.
        /// </summary>
        static int Cmd_Help(ReturnCode returncode)
        {
            Console.WriteLine($"Dinamic CSharp {Version}");
            Console.WriteLine("Usage:");
            Console.Tab.Write("DCSharp <").Yellow("taskfile")
                .Write("[.cs]>").Green(" <task>").WriteLine(" <arguments>");
            Console.Tab.Write("DCSharp <").Yellow("taskfile")
                .Write("[.cs]>").WriteLine(" --compile");
            Console.Tab.Write("DCSharp <").Yellow("taskfile")
                .Write("[.cs]>").WriteLine(" --list");
            Console.Tab.Write("DCSharp <").Yellow("taskfile")
                .Write("[.cs]>").WriteLine(" --init [--force]");
            Console.Tab.Write("DCSharp <").Yellow("taskfile")
                .Write("[.cs]>").WriteLine(" --description");
            Console.Tab.Write("DCSharp ").WriteLine(" --version");
            return (int)returncode;
        }
    }
}
