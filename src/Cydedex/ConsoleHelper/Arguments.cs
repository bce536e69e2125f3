/*
 * Splits raw command-line arguments into flags (anything starting with "--", lowercased), the
 * first varslen non-flag arguments as vars, and the remaining non-flag arguments as params,
 * keeping each count and the first flag. Parse only wraps the constructor.
 */
using System;
using System.Linq;

namespace Cydedex.ConsoleHelper
{
    public class Arguments
    {
        public string[] Flags
        {
            get;
        }
        public string[] Params
        {
            get;
        }
        public string[] Vars
        {
            get;
        }
        public int Flagslen
        {
            get;
        }
        public int Paramslen
        {
            get;
        }
        public int Varslen
        {
            get;
        }
        public string Mainflag
        {
            get;
        }
        public Arguments(string[] args, int varslen = 0)
        {
            Flags = args.Where(a => a.StartsWith("--")).Select(a => a.ToLower()).ToArray();
            Flagslen = Flags.Length;
            Params = args.Where(a => !a.StartsWith("--")).ToArray();
            // Example: {"a.cs", "--List", "x"} with varslen 1 gives Flags {"--list"}, Vars
            // {"a.cs"}, Params {"x"}. Where a flag sits does not matter, and Mainflag is null when
            // there is no flag.
            Vars = Params.Take(varslen).ToArray();
            Params = Params.Skip(varslen).ToArray();
            Varslen = Vars.Length;
            Paramslen = Params.Length;
            Mainflag = Flags.FirstOrDefault();
        }

        public static Arguments Parse(string[] args, int varslen = 0)
        {
            return new Arguments(args, varslen);
        }
    }
}
