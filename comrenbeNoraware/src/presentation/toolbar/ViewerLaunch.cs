using System;
using System.Runtime.Serialization;

using com.renbeNor.aware.exceptions;

namespace com.renbeNor.aware.presentation.toolbar
{
	/// <summary>
	/// This class encapsualtes a viewer launch message sent from the importer to the
	/// viewer.  This message encapsulates the unique identifier provided by the importer
	/// and the original URL.
	/// </summary>
	[System.Serializable()] 
	public class ViewerLaunch : ISerializable
	{
		/// <summary>
		/// The location where the user started importing.
		/// </summary>
		private Uri _startLocation;

		/// <summary>
		/// The unique identifier for this import, only set for the window to
		/// be started.
		/// </summary>
		private ulong _uid;

		/// <summary>
		/// This type is used to construct the object.
		/// </summary>
		/// <param name="startLocation">The URL which the user started importing.</param>
		public ViewerLaunch(Uri startLocation)
		{
			// A null start location is rejected so that Equals and GetHashCode can dereference it.
			FatalException.CheckNullArgs(startLocation);

			_startLocation = startLocation;
		}

		/// <summary>
		/// This constructor is used in deserialization.
		/// </summary>
		/// <param name="info">The information to deserialize from.</param>
		/// <param name="context">The context being used to deserialize.</param>
		protected ViewerLaunch(SerializationInfo info, StreamingContext context) 
		{
			// These keys must match GetObjectData, or queued launches cannot be read back.
			_startLocation = (Uri) info.GetValue("ViewerLaunch_startLocation", typeof(Uri));
			_uid = info.GetUInt64("ViewerLaunch_uid");
		}

		/// <summary>
		/// This function is called before this object is to be serialized in to a
		/// transportable format.
		/// </summary>
		/// <param name="info">The serialization information.</param>
		/// <param name="context">The context being used.</param>
		public void GetObjectData(SerializationInfo info, StreamingContext context) 
		{
			info.AddValue("ViewerLaunch_startLocation", _startLocation);
			info.AddValue("ViewerLaunch_uid", _uid);
		}

		/// <summary>
		/// Determines if this object equals the given object, currently this only compares
		/// the start location member.
		/// </summary>
		/// <param name="obj">The object to compare to.</param>
		/// <returns>True if they are of the same type and have the same start URL, false
		/// otherwise.</returns>
		public override bool Equals(object obj)
		{
			// Types must match exactly, so a subclass is never equal to a ViewerLaunch.
			if (obj == null || GetType() != obj.GetType())
			{
				return false;
			}

			ViewerLaunch match = (ViewerLaunch) obj;
			// The UID is not compared, so a probe with no UID matches a queued launch; Uri.Equals
			// ignores the fragment, so page#a matches page#b.
			return StartLocation.Equals(match.StartLocation);
		}

		/// <summary>
		/// Gets and indicaes what hash the object should be placed in, currently
		/// we use the hash of the start URL.
		/// </summary>
		/// <returns>The hash code.</returns>
		public override int GetHashCode()
		{
			// Uses the same member as Equals, so equal launches hash alike.
			return StartLocation.GetHashCode();
		}

		/// <summary>
		/// Accesssor so that the start location can be compared to the URL
		/// embedded in the header for this document.
		/// </summary>
		public Uri StartLocation
		{
			get
			{
				return _startLocation;
			}
		}

		/// <summary>
		/// Get and Set methods for the unique identifier.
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
			}
		}
	}
}
