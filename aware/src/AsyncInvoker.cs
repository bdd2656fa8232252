using System;
using System.Threading;
using System.Windows.Forms;

/// <summary>
/// Runs an action away from the thread of a control; an exception the action throws is handed
/// to the program's error handling on the control's thread, which shows it.
/// </summary>
public class AsyncInvoker
{
	public delegate void AsyncAction(params object[] args);

	private delegate void Failure(Exception e);

	private Control sender;

	public AsyncInvoker(Control sender)
	{
		ValidationException.RequireNonNull(new object[] { sender });
		this.sender = sender;
	}

	public void InvokeAsync(AsyncAction action, object[] args)
	{
		ValidationException.RequireNonNull(new object[] { action });
		Thread thread = new Thread(delegate()
		{
			try
			{
				action(args);
			}
			catch (Exception e)
			{
				sender.BeginInvoke(new Failure(Raise), new object[] { e });
			}
		});
		thread.IsBackground = true;
		thread.Start();
	}

	private static void Raise(Exception e)
	{
		Application.OnThreadException(e);
	}
}
