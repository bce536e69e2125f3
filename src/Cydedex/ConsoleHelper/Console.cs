/*
 * Static shortcuts that start a fluent ConsoleStream chain. Each call builds a new stream and
 * performs its first action on it, so the rest of the chain continues on that same stream. The
 * stream writes to standard output, or to a given writer via Out and OutError. Colour calls change
 * the process-wide console colours whatever the target writer is.
 */
using System;
using System.IO;

namespace Cydedex.ConsoleHelper
{
    public static class Console
    {
        /// <summary>
        /// When bg is null only the foreground changes, and the colour stays in effect for later
        /// writes until ResetColor.
        /// </summary>
        public static ConsoleStream Color(ConsoleColor color, ConsoleColor? bg = null)
        {
            return ConsoleStream
                .Console()
                .Color(color, bg);
        }
        public static ConsoleStream Bg(ConsoleColor bg)
        {
            return ConsoleStream
                .Console()
                .Bg(bg);
        }
        public static ConsoleStream ResetColor()
        {
            return ConsoleStream
                .Console()
                .ResetColor();
        }
        public static ConsoleStream Write(string value)
        {
            return ConsoleStream
                .Console()
                .Write(value);
        }
        /// <summary>
        /// A null value writes just a line break, as Lf does.
        /// </summary>
        public static ConsoleStream WriteLine(string value = null)
        {
            return ConsoleStream
                .Console()
                .WriteLine(value);
        }
        /// <summary>
        /// The colour applies to this one write and is then reset to the console defaults, not to
        /// the colours set before.
        /// </summary>
        public static ConsoleStream WriteC(ConsoleColor color, string value)
        {
            return ConsoleStream
                .Console()
                .WriteC(color, value);
        }
        public static ConsoleStream WriteCLine(ConsoleColor color, string value)
        {
            return ConsoleStream
                .Console()
                .WriteCLine(color, value);
        }
        public static ConsoleStream WriteC(ConsoleColor color, ConsoleColor? bg, string value)
        {
            return ConsoleStream
                .Console()
                .WriteC(color, bg, value);
        }
        public static ConsoleStream WriteCLine(ConsoleColor color, ConsoleColor? bg, string value)
        {
            return ConsoleStream
                .Console()
                .WriteCLine(color, bg, value);
        }
        /// <summary>
        /// Writes white on red to standard output with no line break. OutError.Error sends the same
        /// styling to the error stream.
        /// </summary>
        public static ConsoleStream Error(string value)
        {
            return ConsoleStream
                .Console()
                .Error(value);
        }
        public static ConsoleStream Warning(string value)
        {
            return ConsoleStream
                .Console()
                .Warning(value);
        }
        public static ConsoleStream Green(string value)
        {
            return ConsoleStream
                .Console()
                .Green(value);
        }
        public static ConsoleStream Red(string value)
        {
            return ConsoleStream
                .Console()
                .Red(value);
        }
        public static ConsoleStream Yellow(string value)
        {
            return ConsoleStream
                .Console()
                .Yellow(value);
        }
        public static ConsoleStream Inverted(string value)
        {
            return ConsoleStream
                .Console()
                .Inverted(value);
        }
        /// <summary>
        /// Every later call in the chain writes to output, and a null output means standard output.
        /// </summary>
        public static ConsoleStream Out(TextWriter output)
        {
            return ConsoleStream.Console(output);
        }
        /// <summary>
        /// Each read returns a new stream bound to the standard error writer.
        /// </summary>
        public static ConsoleStream OutError
        {
            get
            {
                return Out(System.Console.Error);
            }
        }
        /// <summary>
        /// Reading this property writes a line break to standard output as a side effect, then
        /// returns the stream for chaining.
        /// </summary>
        public static ConsoleStream Lf
        {
            get
            {
                return ConsoleStream.Console().Lf;
            }
        }
        /// <summary>
        /// Like Lf, reading it writes a tab character before returning the stream.
        /// </summary>
        public static ConsoleStream Tab
        {
            get
            {
                return ConsoleStream.Console().Tab;
            }
        }
    }
}
