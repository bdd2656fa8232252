using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Text;

using System.Runtime.Serialization.Formatters.Soap;
using com.renbeNor.aware.domainFacade;

namespace com.renbeNor.aware.presentation.toolbar
{
	/// <summary>
	/// This class encapsulates the information neccesary to inate a rating from the
	/// browser.  The information passed is the location and the little endian int
	/// index of the rating placed in the tool bar.
	/// </summary>
	[System.Serializable()] 
	public class BrowserRating : System.Runtime.Serialization.ISerializable
	{
		/// <summary>
		/// This type of message is the copy data between thread message.
		/// </summary>
		public const int WM_COPYDATA = 0x4A;

		/// <summary>
		/// The destination for the document.
		/// </summary>
		public enum Destination
		{
			/// <summary>
			/// An invalid destination, used to indicated non-deserilized rating.
			/// </summary>
			INVALID = 0,

			/// <summary>
			/// Destined for the current set of rated subjects.
			/// </summary>
			CURRENT = 1,

			/// <summary>
			/// Save to the file queue for late filing.
			/// </summary>
			FILE_LATER = 2
		}

		/// <summary>
		/// The identifier for this type of message.
		/// </summary>
		private const int CDS_ID = 180019117;

		/// <summary>
		/// This is used as a boolean true.
		/// </summary>
		public static readonly IntPtr TRUE = (IntPtr) 1;

		/// <summary>
		/// This is used as a boolean false.
		/// </summary>
		public static readonly IntPtr FALSE = (IntPtr) 0;

		/// <summary>
		/// The location being rated.
		/// </summary>
		private string _location;

		/// <summary>
		/// The page rating being given.
		/// </summary>
		private int _rating;

		/// <summary>
		/// The destination for the rated document.
		/// </summary>
		private Destination _destination;

		/// <summary>
		/// The unique identifier for the subject, if known.
		/// </summary>
		private ulong _uid;

		/// <summary>
		/// This indicates if the UID field has been set.
		/// </summary>
		private bool _isUidValid;

		/// <summary>
		/// This structure stores copy data in an unmanged memory representation.
		/// </summary>
		public struct COPYDATASTRUCT
		{
			/// <summary>
			/// This is the known data associated with this message.
			/// </summary>
			public int    dwData;

			/// <summary>
			/// This is the size of the block of memory to be copied.
			/// </summary>
			public int    cbData;

			/// <summary>
			/// This is the unmanaged pointer to a block of memory.
			/// </summary>
			public IntPtr lpData;
		} 

		/// <summary>
		/// This is a private class that I'm using to avoid the mess
		/// of trying to sign assemblies for remoting.
		/// </summary>
		private class LocalTypeBinder : SerializationBinder 
		{
			/// <summary>
			/// Overridden SerializationBinder method.  Only the rating itself and
			/// simple value types may be bound.
			/// </summary>
			/// <param name="assemblyName">Unused.</param>
			/// <param name="typeName">The name of the type to bind.</param>
			/// <returns>The bound type.</returns>
			public override Type BindToType(string assemblyName, string typeName)
			{
				// assemblyName is ignored, so an unqualified name resolves only against this
				// assembly and mscorlib; that covers the rating, its string and the primitive
				// fields it writes.
				Type type = Type.GetType(typeName);
				if (type != null &&
					(type == typeof(BrowserRating) || type == typeof(string) || type.IsPrimitive))
				{
					return type;
				}
				throw new SerializationException("Unexpected type in rating message.");
			}
		}

		/// <summary>
		/// This determines the size of the given memory pointer, in characters.
		/// </summary>
		/// <param name="hmem">The allocated memory space.</param>
		[DllImport("kernel32")]
		private static extern int GlobalSize (IntPtr hmem);

		/// <summary>
		/// Default constructor used for testing.
		/// </summary>
		public BrowserRating()
		{
			// INVALID and an unset UID mark a rating that was never filled in.
			_location = null;
			_isUidValid = false;
			_rating = DocumentRatingConsts.INVALID_RATING;
			_destination = BrowserRating.Destination.INVALID;
		}

		/// <summary>
		/// This is used for deserializing the objects
		/// passed across the wire.
		/// </summary>
		/// <param name="info">The serialization data.</param>
		/// <param name="context">The context of the serialization.</param>
		protected BrowserRating(SerializationInfo info, StreamingContext context) 
		{
			// These keys must match GetObjectData exactly; renaming either side breaks messages
			// between the toolbar and Aware.
			_location = info.GetString("BrowserRating_location");
			_rating = info.GetInt32("BrowserRating_rating");
			_destination = (Destination) info.GetInt32("BrowserRating_destination");
			_uid = info.GetUInt64("BrowserRating_uid");
			_isUidValid = info.GetBoolean("BrowserRating_isUidValid");
		}

		/// <summary>
		/// Converts this rating instance into an encoded copy data structure 
		/// for sending using windows messages.
		/// </summary>
		/// <returns>This information encoded in a copy data structure.</returns>
		public COPYDATASTRUCT Encode()
		{
			// We serialize the rating into textual memory.
			MemoryStream stream = null;
			try
			{
				stream = new MemoryStream();
				SoapFormatter formatter = new SoapFormatter();
				formatter.Serialize(stream, this);
			}
			finally
			{
				// MemoryStream.ToArray still works after Close, which the conversion below relies
				// on.
				if (stream != null)
				{
					stream.Close();
				}
			}

			// Store that text as the serializer wrote it (UTF-8), byte for byte
			byte[] textual = stream.ToArray();

			// Create a copy-data structure for the sending.
			IntPtr data = Marshal.AllocHGlobal(textual.Length);
			Marshal.Copy(textual, 0, data, textual.Length);

			COPYDATASTRUCT copyData;
			copyData.dwData = CDS_ID;
			// Exactly the text's bytes, with no terminating null or allocation padding.
			copyData.cbData = textual.Length;
			copyData.lpData = data;
			return copyData;
		}

		/// <summary>
		/// Converts the copy-data structure into a rating object.  This should match
		/// what was used to create the copy data.
		/// </summary>
		/// <param name="encoding">The copydata structure containing textual data.</param>
		/// <returns>The unmanged data structure, or null if it was not encoded
		/// with this object.</returns>
		public static BrowserRating Decode(ref COPYDATASTRUCT encoding)
		{
			// Other WM_COPYDATA traffic carries a different dwData and returns null without being
			// parsed.
			if (encoding.dwData != CDS_ID)
			{
				return null;
			}

			SoapFormatter formatter = new SoapFormatter();
			// The binder restricts deserialization to the rating's own types.
			formatter.Binder = new LocalTypeBinder();

			// Transfer the data from unmanaged memory to a memory stream.
			byte[] result = new byte[encoding.cbData];
			Marshal.Copy(encoding.lpData, result, 0, encoding.cbData);
			MemoryStream stream = null;
			try
			{
				stream = new MemoryStream(result);

				// Create and copy the data from the stream into the structure
				return (BrowserRating) formatter.Deserialize(stream);
			}
			finally
			{
				if (stream != null)
				{
					stream.Close();
				}
			}
		}

		/// <summary>
		/// Get/Set accessors for the location.
		/// </summary>
		public string Location
		{
			get
			{
				return _location;
			}

			set
			{
				_location = value;
			}
		}

		/// <summary>
		/// Accessor and Mutator for the rating.
		/// </summary>
		public int PageRating
		{
			get
			{
				return _rating;
			}

			set
			{
				_rating = value;
			}
		}

		/// <summary>
		/// Accessor and Mutator for the destination.
		/// </summary>
		public Destination PageDestination
		{
			get
			{
				return _destination;
			}

			set
			{
				_destination = value;
			}
		}

		/// <summary>
		/// Accessor and Mutator for the UID.  Setting this parameter will
		/// cause the IsUIDValid accessor to return true.
		/// </summary>
		public ulong UID
		{
			get
			{
				return _uid;
			}

			set
			{
				_uid = value;
				// Setting the UID, even to 0, marks it valid, so an explicit 0 is distinguishable
				// from never set.
				_isUidValid = true;
			}
		}

		/// <summary>
		/// True only if the UID field has been set.
		/// </summary>
		public bool IsUIDValid
		{
			get
			{
				return _isUidValid;
			}
		}

		/// <summary>
		/// This function is called before this object is to be serialized in to a
		/// transportable format.
		/// </summary>
		/// <param name="info">The serialization information.</param>
		/// <param name="context">The context being used.</param>
		public void GetObjectData(SerializationInfo info, StreamingContext context) 
		{
			info.AddValue("BrowserRating_location", _location);
			info.AddValue("BrowserRating_rating", _rating);
			// The destination travels as an int and is cast back on decode.
			info.AddValue("BrowserRating_destination", (int) _destination);
			info.AddValue("BrowserRating_uid", _uid);
			info.AddValue("BrowserRating_isUidValid", _isUidValid);
		}
	}
}
