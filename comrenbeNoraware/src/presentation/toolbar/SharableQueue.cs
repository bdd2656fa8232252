using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;

using com.renbeNor.aware.exceptions;

namespace com.renbeNor.aware.presentation.toolbar
{
	/// <summary>
	/// This class encapsulates a queue based on the file
	/// system (persistent).  It guarantees atomic operations
	/// and insures that the queue is sharable by multiple
	/// processes.
	/// </summary>
	public class SharableQueue
	{
		/// <summary>
		/// This error code (the HRESULT of ERROR_SHARING_VIOLATION) is used
		/// to identify when a file open IOException is due to
		/// a placing a file lock before continuing.  Unlike the error
		/// message, it is the same for every runtime and language.
		/// </summary>
		private const int INUSE_ERR = unchecked((int)0x80070020);

		/// <summary>
		/// This is the path of the object being serialized and deserialized and
		/// used to synchronize access.
		/// </summary>
		private string _path;

		/// <summary>
		/// This is a private class that I'm using to avoid the mess
		/// of trying to sign assemblies for remoting.
		/// </summary>
		private class LocalTypeBinder : SerializationBinder 
		{
			/// <summary>
			/// Overridden SerializationBinder method.  Only the queue list, the types
			/// of this assembly and simple value types may be bound.
			/// </summary>
			/// <param name="assemblyName">The assembly of the type, used when the
			/// type is not found locally.</param>
			/// <param name="typeName">The name of the type to bind.</param>
			/// <returns>The bound type.</returns>
			public override Type BindToType(string assemblyName, string typeName)
			{
				// The unqualified lookup comes first; the assembly-qualified name reaches types in
				// other assemblies, which must still pass IsQueueType.
				Type type = Type.GetType(typeName);
				if (type == null && assemblyName != null)
				{
					type = Type.GetType(typeName + ", " + assemblyName);
				}
				if (type != null && IsQueueType(type))
				{
					return type;
				}
				throw new SerializationException("Unexpected type in queue file.");
			}

			/// <summary>
			/// Determines whether the given type may appear in the queue file.
			/// </summary>
			/// <param name="type">The type to check.</param>
			/// <returns>True if the type may be bound.</returns>
			private static bool IsQueueType(Type type)
			{
				// Every type in this assembly is allowed, which covers ViewerLaunch entries.
				return type == typeof(ArrayList) || type == typeof(object[]) ||
					type == typeof(Uri) || type == typeof(string) || type.IsPrimitive ||
					type.Assembly == typeof(SharableQueue).Assembly;
			}
		}

		/// <summary>
		/// THis constructs a sharable queue given its file system path.  This file
		/// need not already exist.
		/// </summary>
		/// <param name="queuePath">The file name of the queue.</param>
		public SharableQueue(string queuePath)
		{
			// args must be non-null
			FatalException.CheckNullArgs(queuePath);

			_path = queuePath;
		}

		/// <summary>
		/// This method adds the given object, which must be serializable to
		/// the queue. 
		/// </summary>
		/// <param name="obj">The serializable object to queue.</param>
		public void Enqueue(Object obj)
		{
			// The whole read-modify-write runs under FileShare.None, so other processes wait in
			// Lock until the stream is closed.
			using (FileStream stream = Lock())
			{
				// use the binary format to copy the information to the file.
				BinaryFormatter bf = new BinaryFormatter();
				bf.Binder = new LocalTypeBinder();

				// check to see if the data is valid, we can only handle lists
				// which are deserializable.
				IList queue = null;
				// A newly created or empty file is treated as an empty queue.
				if (stream.Length > 0)
				{
					queue = (IList) bf.Deserialize(stream);
				}
				else
				{
					queue = new ArrayList();
				}

				// add the given object to the queue which could contain anything.
				queue.Add(obj);

				// reserialize by writing the updated list.
				stream.SetLength(0);
				// The file is truncated before rewriting, so a shorter list leaves no stale bytes
				// behind.
				stream.Seek(0, SeekOrigin.Begin);
				bf.Serialize(stream, queue);
			}
		}

		/// <summary>
		/// This method removes the given object from the queue, if present.  Once the
		/// remove has been confirmed, it can no longer be guaranteed the file contents
		/// are safe.
		/// </summary>
		/// <param name="obj">The object to remove.</param>
		/// <returns>The object, if found and removed, null otherwise.</returns>
		public Object Remove(Object obj)
		{
			Object removed = null;
			using (FileStream stream = Lock())
			{
				// use the binary format to copy the information to the file.
				BinaryFormatter bf = new BinaryFormatter();
				bf.Binder = new LocalTypeBinder();

				// check to see if the data is valid, we can only handle lists
				// which are deserializable.
				if (stream.Length > 0)
				{
					IList queue = (IList) bf.Deserialize(stream);
					for (int i = 0; i < queue.Count; ++i)
					{
						// Only the first equal entry is removed; duplicates remain queued.
						if (queue[i].Equals(obj))
						{
							removed = queue[i];
							queue.RemoveAt(i);

							// reserialize by writing the updated list.
							stream.SetLength(0);
							stream.Seek(0, SeekOrigin.Begin);
							// The file is rewritten only when an entry was actually removed.
							bf.Serialize(stream, queue);
							break;
						}
					}
				}

				// Returning inside using still closes the stream, which releases the lock.
				return removed;
			}
		}

		/// <summary>
		/// This method attempts to synchronize access to this queue across processes.
		/// If the queue is locked, this method will wait until it is unlocked, and then
		/// lock the queue.
		/// </summary>
		/// <returns>The opened queue file.</returns>
		private FileStream Lock()
		{
			FileStream stream = null;
			while (stream == null)
			{
				try
				{
					// open the queue file, we want the least access possible and the
					// most sharing, we just don't want anyone deleting the file.
					stream = new FileStream(_path, FileMode.OpenOrCreate,
						FileAccess.ReadWrite, FileShare.None);
				}
				catch (IOException error)
				{
					// Another process holds the file (a sharing violation), so we
					// loop until we can open the file.
					if (error.HResult == INUSE_ERR)
					{
						// There is no retry limit; the call blocks until the holder closes the
						// file.
						Thread.Sleep(1000);
					}
					else
					{
						throw error;
					}
				}
			}

			return stream;
		}

		/// <summary>
		/// Accessor for this queues path.
		/// </summary>
		public string Path
		{
			get
			{
				return _path;
			}
		}
	}
}
