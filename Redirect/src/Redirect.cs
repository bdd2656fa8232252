/*
 * Launches aware.exe from the wrapper's own directory with this program's arguments re-quoted,
 * copies the child's standard output and error line by line to the console on two threads, and
 * returns the child's exit code. Each Redirect pairs one child stream with one console writer;
 * Main joins both threads after the child exits and only then sets the exit code, so trailing
 * output is not lost.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Threading;
using System.Text;

namespace com.renbeNor.aware.presentation.batch
{    
	public class Redirect
    {
      TextWriter _writer;
      StreamReader _reader;
      
      Redirect(StreamReader reader, TextWriter writer)
        {
          _reader = reader;
          _writer = writer;
        }
      public static void Main(String[] args)
        {
          StringBuilder argumentsBuilder = new StringBuilder();
          for (int i = 0; i < args.Length; i++){
              argumentsBuilder.Append(QuoteArgument(args[i]));
              argumentsBuilder.Append(" ");
          }

          Process process = new Process();
          process.StartInfo.Arguments = argumentsBuilder.ToString().Trim();
		  process.StartInfo.UseShellExecute = false;
		  process.StartInfo.RedirectStandardError = true;
          process.StartInfo.RedirectStandardOutput = true;
          // aware.exe is the program beside this wrapper, whatever the current directory.
          process.StartInfo.FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "aware.exe");
          process.Start();

          Redirect errRedirect = new Redirect(process.StandardError, Console.Error);
          Redirect outRedirect = new Redirect(process.StandardOutput, Console.Out);

          // One thread per stream lets both pipes drain at once, so the child never stalls writing
          // to a full pipe that nobody is reading.
          Thread errorThread = new Thread(new ThreadStart(errRedirect.Pipe));
          Thread outThread = new Thread(new ThreadStart(outRedirect.Pipe));

          errorThread.Start();
          outThread.Start();

          process.WaitForExit();
          errorThread.Join();
          outThread.Join();
          Environment.ExitCode = process.ExitCode;
        }

      static string QuoteArgument(string arg)
        {
          StringBuilder quoted = new StringBuilder("\"");
          int backslashes = 0;
          foreach (char ch in arg ?? string.Empty)
            {
              if (ch == '\\') { backslashes++; continue; }
              // Backslashes before a quote are doubled plus one to escape it; elsewhere they stay
              // literal, so a\"b becomes a\\\"b.
              quoted.Append('\\', ch == '"' ? backslashes * 2 + 1 : backslashes);
              quoted.Append(ch);
              backslashes = 0;
            }
          // Trailing backslashes are doubled so they cannot escape the closing quote; a null
          // argument becomes "".
          quoted.Append('\\', backslashes * 2);
          return quoted.Append('"').ToString();
        }

      void Pipe()
        {
          string line = null;

          // ReadLine returns null once the child closes the stream, which ends the thread.
          while ((line = _reader.ReadLine()) != null)
            {
              _writer.WriteLine(line);
            }
        }
	}
}
