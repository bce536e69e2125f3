/*
 * A fluent writer whose methods return the same instance so calls chain. Text goes to the
 * TextWriter given at creation, or to System.Console when none was given. Colour changes always go
 * to the global System.Console state, whichever writer is used. Instances come only from the
 * static Console factory because the constructor is private.
 */
using System;
using System.IO;


namespace Cydedex.ConsoleHelper
{
    public class ConsoleStream
    {
        TextWriter Output
        {
            get;
        }
        /// <summary>
        /// True when no writer was supplied, so Write and WriteLine go to System.Console directly.
        /// </summary>
        bool IsStd
        {
            get
            {
                return Output == null;
            }
        }
        public ConsoleStream Color(ConsoleColor color, ConsoleColor? bg = null)
        {
            System.Console.ForegroundColor = color;
            if (bg.HasValue)
            {
                Bg(bg.Value);
            }
            return this;
        }
        public ConsoleStream Bg(ConsoleColor bg)
        {
            System.Console.BackgroundColor = bg;
            return this;
        }
        /// <summary>
        /// Restores the console's default colours, not whatever was set before the last Color call.
        /// </summary>
        public ConsoleStream ResetColor()
        {
            System.Console.ResetColor();
            return this;
        }
        public ConsoleStream Write(string value)
        {
            if (IsStd)
            {
                System.Console.Write(value);
            } 
            else
            {
                Output.Write(value);
            }
            return this;
        }
        public ConsoleStream WriteLine(string value = null)
        {
            if (IsStd)
            {
                System.Console.WriteLine(value);
            }
            else
            {
                Output.WriteLine(value);
            }
            return this;
        }
        public ConsoleStream WriteC(ConsoleColor color, string value)
        {
            return WriteC(color, null, value);
        }
        public ConsoleStream WriteCLine(ConsoleColor color, string value)
        {
            return WriteCLine(color, null, value);
        }
        /// <summary>
        /// Sets the colours, writes, then resets, so a colour set earlier in the chain is lost
        /// after this call. A null bg leaves the background as it is during the write.
        /// </summary>
        public ConsoleStream WriteC(ConsoleColor color, ConsoleColor? bg, string value)
        {
            return Color(color, bg)
                .Write(value)
                .ResetColor();
        }
        public ConsoleStream WriteCLine(ConsoleColor color, ConsoleColor? bg, string value)
        {
            return Color(color, bg)
                .WriteLine(value)
                .ResetColor();
        }
        public ConsoleStream Error(string value)
        {
            return WriteC(ConsoleColor.White, ConsoleColor.Red, value);
        }
        public ConsoleStream Warning(string value)
        {
            return WriteC(ConsoleColor.White, ConsoleColor.DarkYellow, value);
        }
        public ConsoleStream Green(string value)
        {
            return WriteC(ConsoleColor.Green, value);
        }
        public ConsoleStream Red(string value)
        {
            return WriteC(ConsoleColor.Red, value);
        }
        public ConsoleStream Yellow(string value)
        {
            return WriteC(ConsoleColor.Yellow, value);
        }
        public ConsoleStream Inverted(string value)
        {
            // Swaps the current colours: with grey text on black it writes black text on grey,
            // then resets to the defaults.
            return WriteC(System.Console.BackgroundColor, System.Console.ForegroundColor, value);
        }
        /// <summary>
        /// This is the only way to create a stream, and a null output selects standard output.
        /// </summary>
        public static ConsoleStream Console(TextWriter output=null)
        {
            return new ConsoleStream(output);
        }
        private ConsoleStream(TextWriter output)
        {
            Output = output;
        }
        /// <summary>
        /// A getter with a side effect: each read writes one line break.
        /// </summary>
        public ConsoleStream Lf
        {
            get
            {
                this.WriteLine();
                return this;
            }
        }
        public ConsoleStream Tab
        {
            get
            {
                this.Write("\t");
                return this;
            }
        }
    }
}
