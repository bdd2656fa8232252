/*
 * Runs an external program, chosen by a subclass through GetProcessStartInfo, to write a source
 * file's text into a temporary file. It then collapses whitespace runs into a new read-only file
 * and returns that file's path. Standard output is read on a second thread into applicationOutput
 * and passed to ProcessApplicationOutput once the process exits with code 0. The process and the
 * thread each get the shared timeout; after it, the process is killed and the thread gets one more
 * wait. Failures are logged, temporary files deleted and NoExtractFile returned, except
 * CategorizedException and ValidationException, which are rethrown.
 */
using com.renbeNor.aware.domain;
public abstract class ProcessConverter : TextConverter
{
	/// <summary>
	/// Default constructor
	/// </summary>
	public ProcessConverter()
	{
		// The static timeout is set by the first instance constructed and then reused by all.
		if(!initialized)
		{
			Initialize();
		}
		applicationOutput = null;
	}

	/// <summary>
	/// Implements Convert To Text for Files
	/// </summary>
	/// <param name="sourceLocation">the absolute path to the source file</param>
	/// <returns>a absolute path to the converted text file</returns>
	public override string ConvertToText(string sourceLocation)
	{
		System.Diagnostics.Process process = null;
		System.Threading.Thread errorThread = null; 
		string returnValue = null;
		string mtTempDocPath = null;

		ValidationException.RequireNonNull(new object[] { sourceLocation });

		try
		{
			if(System.IO.File.Exists(sourceLocation) == false)
			{
				TraceLogger.GetInstance().LogMessage(StringDecoder.Decode(""));
				return AwareEnvironment.NoExtractFile;
			}
			// GetTempFileName creates an empty file for the tool to write into; the finally block
			// deletes it on every path.
			mtTempDocPath = System.IO.Path.GetTempFileName();

			System.Diagnostics.ProcessStartInfo processStartInfo = GetProcessStartInfo(sourceLocation, mtTempDocPath);
            
			// A missing tool executable returns NoExtractFile before anything is started.
			if(System.IO.File.Exists(processStartInfo.FileName) == false)
			{
				TraceLogger.GetInstance().LogMessage(StringDecoder.Decode(""));
				return AwareEnvironment.NoExtractFile;
			}

			processStartInfo.CreateNoWindow = true;
			processStartInfo.ErrorDialog = false;
			processStartInfo.RedirectStandardError = false;
			processStartInfo.RedirectStandardInput = false;
			// Only standard output is redirected, and redirection needs UseShellExecute to be
			// false.
			processStartInfo.RedirectStandardOutput = true;
			processStartInfo.UseShellExecute = false;
			processStartInfo.WorkingDirectory = System.IO.Path.GetDirectoryName(processStartInfo.FileName);

			process = new System.Diagnostics.Process();
			process.StartInfo = processStartInfo;

			process.Start();

			outputReader = process.StandardOutput;

			// Reading standard output on another thread keeps the tool from blocking on a full
			// pipe while this thread waits for it to exit.
			errorThread = new System.Threading.Thread(new System.Threading.ThreadStart(ReadOutput));
			errorThread.Name = StringDecoder.Decode("\u001954,?()354\u000E2(?;>");
			errorThread.Start();

			// timeout is 60000 ms, so a run gets up to one minute before KillProcess.
			process.WaitForExit(timeout);

			if(process.HasExited == false)
			{
				this.KillProcess(process);
			}

			errorThread.Join(timeout);
			if(errorThread.IsAlive == true)
			{
				this.StopThread(errorThread);
			}

			// A nonzero exit code is logged and returns NoExtractFile; the finally block still
			// deletes the temporary file and closes the process.
			if(process.ExitCode != 0)
			{
				TraceLogger.GetInstance().LogMessage(string.Concat(StringDecoder.Decode(""), sourceLocation, StringDecoder.Decode("`z"), process.ExitCode, 
					StringDecoder.Decode("t")));
				return AwareEnvironment.NoExtractFile;
			}

			process.Close();
			process = null;
			errorThread = null;

			ProcessApplicationOutput(applicationOutput);

			// If NormalizeWhitespace returns null, SetAttributes throws and the catch turns the
			// result into NoExtractFile.
			returnValue = this.NormalizeWhitespace(mtTempDocPath);
			System.IO.File.SetAttributes(returnValue, System.IO.FileAttributes.ReadOnly);
		}
		catch(System.Exception generalException)
		{
			TraceLogger.GetInstance().LogMessage(StringDecoder.Decode("") + generalException.Message + StringDecoder.Decode("t"));

			if(returnValue != null)
			{
				System.IO.File.Delete(returnValue);
				returnValue = null;
			}

			// Only these two types reach the caller; every other exception ends as NoExtractFile.
			if(generalException is CategorizedException || generalException is ValidationException)
			{
				throw generalException;
			}
		}
		finally
		{
			if((mtTempDocPath != null) && (System.IO.File.Exists(mtTempDocPath) == true))
			{
				System.IO.File.Delete(mtTempDocPath);
			}

			if(process != null && process.HasExited == false)
			{
				this.KillProcess(process);
			}

			if((errorThread!=null) && (errorThread.IsAlive == true))
			{
				this.StopThread(errorThread);
			}
			if(process != null)
			{
				process.Close();
			}

			if(returnValue == null)
			{
				returnValue = AwareEnvironment.NoExtractFile;
			}
		}
		return returnValue;
	}

	/// <summary>
	/// This method is for any additional processing of the process' output
	/// </summary>
	/// <param name="output">the standard output of the process</param>
	protected virtual void ProcessApplicationOutput(string output)
	{
	}

	private static void Initialize()
	{
		timeout = 60000;
		initialized = true;
	}

	private string NormalizeWhitespace(string source)
	{
		System.IO.StreamReader readFile = null;
		System.IO.StreamWriter writeFile = null;
		string mtTempDocPath = null;

		try
		{
			mtTempDocPath = TextConverter.CreateFileName();

			readFile = System.IO.File.OpenText(source);
			writeFile = System.IO.File.CreateText(mtTempDocPath);

			bool whitespace = false;
			// Only the first character of each whitespace run is written, as a single space. For
			// example, "a \t\r\nb" becomes "a b".
			for (int i = readFile.Read(); i >= 0; i = readFile.Read())
			{
				if(whitespace == false)
				{
					if(this.IsWhitespace(i) == true)
					{
						writeFile.Write(' ');
						whitespace = true;
					}
					else
					{
						writeFile.Write((char)i);
					}
				}
				else
				{
					if(this.IsWhitespace(i)==false)
					{
						writeFile.Write((char)i);
						whitespace = false;
					}
				}
			}

			readFile.Close();
			writeFile.Close();
			return mtTempDocPath;
		}
		catch(System.Exception generalException)
		{
			if(readFile!=null)
			{
				readFile.Close();
			}
			if(writeFile!=null)
			{
				writeFile.Close();
			}
			if((mtTempDocPath != null) && (System.IO.File.Exists(mtTempDocPath) == true))
			{
				System.IO.File.Delete(mtTempDocPath);
			}

			if(generalException is CategorizedException || generalException is ValidationException)
			{
				throw generalException;
			}
		}
		return null;
	}

	private bool IsWhitespace(int input)
	{
		// Every code up to 32 (space and control characters) and every code from 127 up, including
		// all non-ASCII characters, counts as whitespace.
		return (input <= 32) || (input >= 127);
	}

	private void ReadOutput() 
	{
		// Runs on the reader thread and blocks until the process closes its standard output.
		applicationOutput = outputReader.ReadToEnd();
	}

	private void KillProcess(System.Diagnostics.Process process) 
	{
		TraceLogger.GetInstance().LogMessage(StringDecoder.Decode(""));

		process.Kill();
		// Waits up to another minute after Kill; a process that still has not exited is only
		// logged.
		process.WaitForExit(60000);

		if(process.HasExited == false)
		{
			TraceLogger.GetInstance().LogMessage(StringDecoder.Decode(""));
		}
	}

	private void StopThread(System.Threading.Thread thread) 
	{
		TraceLogger.GetInstance().LogMessage(StringDecoder.Decode(""));
		thread.Join(60000);

		if(thread.IsAlive == true)
		{
			TraceLogger.GetInstance().LogMessage(StringDecoder.Decode(""));
		}
		
		// When the reader has set nothing, applicationOutput gets a decoded default string.
		if(applicationOutput == null)
		{
			applicationOutput = StringDecoder.Decode("");
		}
	}

	protected abstract System.Diagnostics.ProcessStartInfo GetProcessStartInfo(string sourceLocation, string destinationLocation);
	private static bool initialized = false;
	/// <summary>
	/// Shared by all instances and set by Initialize; also used for the thread join.
	/// </summary>
	private static int timeout;
	/// <summary>
	/// Set in ConvertToText after Start and read by ReadOutput on the reader thread.
	/// </summary>
	private System.IO.StreamReader outputReader;
	private string applicationOutput;

}
