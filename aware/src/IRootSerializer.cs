/*
 * Writes a root object to a stream through a supplied remoting formatter.
 */
using System.Runtime.Remoting.Messaging;

public interface IRootSerializer {
  void SerializeRoot(IRemotingFormatter formatter, System.IO.Stream stream);
}
