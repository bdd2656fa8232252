
/// <summary>
/// Callbacks for starting the application or reacting when another instance runs.
/// </summary>
public interface ISingleInstanceHost
{
  void AlreadyRunning();
  void RunApplication();
}
