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
          StringBuilder arrglistBuilder = new StringBuilder();
          for (int i = 0; i < args.Length; i++){
              arrglistBuilder.Append(QuoteArgument(args[i]));
              arrglistBuilder.Append(" ");
          }

          Process p = new Process();
          p.StartInfo.Arguments = arrglistBuilder.ToString().Trim();
		  p.StartInfo.UseShellExecute = false;
		  p.StartInfo.RedirectStandardError = true;
          p.StartInfo.RedirectStandardOutput = true;
          // aware.exe is the program beside this wrapper, whatever the current directory.
          p.StartInfo.FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "aware.exe");
          p.Start();

          Redirect errRedirect = new Redirect(p.StandardError, Console.Error);
          Redirect outRedirect = new Redirect(p.StandardOutput, Console.Out);

          // Each stream gets its own thread; reading them in turn could deadlock once the unread
          // pipe's buffer fills and the child blocks.
          Thread errorThread = new Thread(new ThreadStart(errRedirect.Pipe));
          Thread outThread = new Thread(new ThreadStart(outRedirect.Pipe));

          errorThread.Start();
          outThread.Start();

          p.WaitForExit();
          // Joining after exit lets both readers drain buffered lines until end of stream.
          errorThread.Join();
          outThread.Join();
          Environment.ExitCode = p.ExitCode;
        }

      /// <summary>
      /// Wraps one argument in double quotes so the child's command-line parser rebuilds it
      /// unchanged; an empty or null argument becomes "" and is still passed.
      /// </summary>
      static string QuoteArgument(string arg)
        {
          StringBuilder quoted = new StringBuilder("\"");
          int backslashes = 0;
          foreach (char ch in arg ?? string.Empty)
            {
              if (ch == '\\') { backslashes++; continue; }
              // Backslashes before a quote are doubled and one more escapes the quote: a\"b
              // becomes "a\\\"b".
              quoted.Append('\\', ch == '"' ? backslashes * 2 + 1 : backslashes);
              quoted.Append(ch);
              backslashes = 0;
            }
          // Trailing backslashes are doubled so they don't escape the closing quote: C:\dir\
          // becomes "C:\dir\\".
          quoted.Append('\\', backslashes * 2);
          return quoted.Append('"').ToString();
        }

      void Pipe()
        {
          string line = null;

          while ((line = _reader.ReadLine()) != null)
            {
              _writer.WriteLine(line);
            }
        }
	}
}
