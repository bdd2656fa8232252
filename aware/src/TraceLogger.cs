using com.renbeNor.aware.domain;
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

/// <summary>
/// Writes trace messages to the application's log file.
/// </summary>
public class TraceLogger
{
	private static string inst_log_file;
	private TraceSwitch trace_debug=new TraceSwitch(StringDecoder.Decode("\u00165=\t-3.92"), "");
	private FileStream log=null;
	private static string log_file_name=StringDecoder.Decode(";-;(?t65=");
	private static TraceLogger instance=null;
	private static TraceLevel DEFAULT_TRACE_LEVEL=TraceLevel.Warning;
	private static string create_obj_err=null;
	private static bool valid=false;

	private TraceLogger()
	{
		if(!valid) Initialize();
		trace_debug.Level=TraceLevel.Off;

		try
		{
			Directory.CreateDirectory(Path.GetDirectoryName(inst_log_file));
		}
		catch(Exception ex)
		{
			create_obj_err=StringDecoder.Decode("") + inst_log_file + StringDecoder.Decode("") + ex.Message;
			return;
		}

		if(File.Exists(inst_log_file))
		{
			try
			{
				File.Delete(inst_log_file);
			}
			catch(Exception ex)
			{
				create_obj_err=StringDecoder.Decode("") + inst_log_file + StringDecoder.Decode("") + ex.Message;
				return;
			}
		}

		try 
		{
			log=new FileStream(inst_log_file, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
		}
		catch(Exception ex)
		{
			create_obj_err=StringDecoder.Decode("") + inst_log_file + StringDecoder.Decode("") + ex.Message;
			return;
		}
		
		bool invalid=false;
		trace_debug.Level=GetTraceSwitch(ref invalid);
		if(invalid)
		{
			LogWarning(StringDecoder.Decode(""));
		}
	}

	/// <summary>
	/// Releases the file log for this instance of the application.
	/// </summary>
	[MethodImpl(MethodImplOptions.Synchronized)] 
	public void Close()
	{
		if(null!=log)
		{
			log.Close();
			log=null;
		}
		valid=false;
		instance=null;
	}

	/// <summary>
	/// Generates an instance of the class. That is, the first call to this function initializes
	/// the underlying object. Subsequent calls return the same underlying object.
	/// </summary>
	[MethodImpl(MethodImplOptions.Synchronized)] 
	public static TraceLogger GetInstance()
	{
		if(null==instance)
		{
			instance=new TraceLogger();
			if(null!=create_obj_err)
			{
				string message=create_obj_err;
				create_obj_err=null;
				throw new CategorizedException(message);
			}
		}
		return instance;
	}

	/// <summary>
	/// Puts a message in the log file at an error level. 
	/// </summary>
	[MethodImpl(MethodImplOptions.Synchronized)] 
	public void LogError(string str)
	{
		object[] objs={str};
		ValidationException.RequireNonNull(objs);
		Output(trace_debug.TraceError, str, StringDecoder.Decode("\u001F((5("));
		StringBuilder sb=new StringBuilder();
		StackTrace stackTrace=new StackTrace(true);
		int numFrames=stackTrace.FrameCount;
		for(int i=0; i<numFrames; i++)
		{
			StackFrame sf=stackTrace.GetFrame(i);
			sb.Append(StringDecoder.Decode("zzzz"));
			sb.Append(sf.ToString());
		}
		WriteLine(trace_debug.TraceError, sb.ToString());
	}

	/// <summary>
	/// Puts a message in the log file at a warning level.
	/// </summary>
	[MethodImpl(MethodImplOptions.Synchronized)] 
	public void LogWarning(string str)
	{
		object[] objs={str};
		ValidationException.RequireNonNull(objs);
		Output(trace_debug.TraceWarning, str, StringDecoder.Decode("\r;(434="));
	}

	/// <summary>
	/// Puts a message in the log file at a verbosity level defined by a scope.
	/// </summary>
	[MethodImpl(MethodImplOptions.Synchronized)] 
	public void LogVerbose(string str, int scope)
	{
		object[] objs={str};
		ValidationException.RequireNonNull(objs);
		Output(trace_debug.TraceVerbose, str, StringDecoder.Decode("\u00134<5"), scope);
	}

	/// <summary>
	/// Puts a message in the log file at a verbosity level defined by level 0.
	/// </summary>
	[MethodImpl(MethodImplOptions.Synchronized)] 
	public void LogMessage(string str)
	{
		this.LogVerbose(str, 0);
	}

	/// <summary>
	/// Puts a message in the log file at an information level.
	/// </summary>
	[MethodImpl(MethodImplOptions.Synchronized)] 
	public void LogInfo(string str)
	{
		object[] objs={str};
		ValidationException.RequireNonNull(objs);
		Output(trace_debug.TraceInfo, str, StringDecoder.Decode("\u001B9.354"));
	}
			
	/// <summary>
	/// Checks a message and the text it is labelled with.
	/// </summary>
	[MethodImpl(MethodImplOptions.Synchronized)] 
	public void LogPlain(string str, string tag)
	{
		object[] objs={str, tag};
		ValidationException.RequireNonNull(objs);
	}

	private void Initialize()
	{
		create_obj_err=null;
		inst_log_file=AwareEnvironment.DataDir 
			+ Path.DirectorySeparatorChar + log_file_name;
		valid=true;
	}

	private void Output(bool trace, string str, string tag)
	{
		Output(trace, str, tag, 0);
	}

	private void Output(bool trace, string str, string tag, int scope)
	{
		Trace.WriteLine((trace?(""):StringDecoder.Decode("r45.z65==?>sz")) + str, tag);
		if(trace && null!=log)
		{
			StringBuilder buf=new StringBuilder(String.Empty);
			int i;
			for(i=0; i<scope; i++)
			{
				buf.Append(StringDecoder.Decode("z"));
			}

			string currentTime=(scope<=0) ? DateTime.Now.ToString("HH:mm:ss") : DateTime.Now.ToString(StringDecoder.Decode("\u0012\u0012`77`))t<<<"));
			StreamWriter writer=new StreamWriter(log);
			writer.WriteLine(buf.ToString() + currentTime + StringDecoder.Decode("z\u0001") + tag + StringDecoder.Decode("\u0007z") + str);
			writer.Flush();
		}
	}

	private void WriteLine(bool trace, string str)
	{
		Trace.WriteLine(str);
		if(trace && null!=log)
		{
			StreamWriter writer=new StreamWriter(log);
			writer.WriteLine(str);
			writer.Flush();
		}
	}

	private bool isEqual(string a, string b)
	{
		return 0==String.Compare(a, b, true);
	}

	private TraceLevel GetTraceSwitch(ref bool invalid)
	{
		TraceLevel level=DEFAULT_TRACE_LEVEL;

		string level_str=AwareEnvironment.CommandLine.LogLevel;
		if(null != level_str)
		{
			if(isEqual(level_str, StringDecoder.Decode("\u001F((5(")))
			{
				level=TraceLevel.Error;
			}
			else if(isEqual(level_str, StringDecoder.Decode("\r;(434=")))
			{
				level=TraceLevel.Warning;
			}
			else if(isEqual(level_str, StringDecoder.Decode("\u001B9.354")))
			{
				level=TraceLevel.Info;
			}
			else if(isEqual(level_str, StringDecoder.Decode("\u00134<5")))
			{
				level=TraceLevel.Verbose;
			}
			else if(isEqual(level_str, StringDecoder.Decode("\u0015<<")))
			{
				level=TraceLevel.Off;
			}
			else
			{
				invalid=true;
			}
		}

		return level;
	}
}
