/*
 * Takes the first two non-flag arguments as the task file and the task name by passing 2 as
 * varslen to the base parser. Any further non-flag arguments stay in Params.
 */
using Cydedex.ConsoleHelper;
using System;
using System.Threading.Tasks;

namespace DCSharp
{
    public class Arguments : Cydedex.ConsoleHelper.Arguments
    {
        public string Taskfile
        {
            get;
        }
        public string Task
        {
            get;
        }

        public Arguments(string[] args) : base(args, 2)
        {
            Taskfile = Varslen > 0 ? Vars[0] : "";
            Task = Varslen > 1 ? Vars[1] : "";
            // Adds ".cs" unless the name already ends with it in any case: "build" becomes
            // "build.cs", while "Tasks.CS" stays as it is.
            if (!string.IsNullOrEmpty(Taskfile) && !Taskfile.EndsWith(".cs", StringComparison.OrdinalIgnoreCase))
            {
                Taskfile = $"{Taskfile}.cs";
            }
        }

        public static Arguments Parse(string[] args)
        {
            return new Arguments(args);
        }
    }
}
