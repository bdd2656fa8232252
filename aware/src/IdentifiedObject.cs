using System;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Soap;

/// <summary>
///  Base class for objects that carry a unique id, through which the object can be
///  looked up again. Objects read back through serialization keep their stored id,
///  unless a project import is in progress.
/// </summary>
[Serializable]
public abstract class IdentifiedObject : ISerializable, IDeserializationCallback
{
	public IdentifiedObject()
	{
		if (!uidMapInitialized) {
			InitializeUidMap();
		}
		this.AssignUid();
	}


	/// <summary>To satisfy the ISerializable interface</summary>
	protected IdentifiedObject(System.Runtime.Serialization.SerializationInfo info, 
		System.Runtime.Serialization.StreamingContext context)
	{
		this.uidString = "";
		if (!uidMapInitialized)
		{
			InitializeUidMap();
		}

		this.uid = info.GetUInt64(StringDecoder.Decode("\u001E57;34\u001580?9.\u0005/3>"));
		this.uidString = info.GetString(StringDecoder.Decode("\u001E57;34\u001580?9.\u00054;7?"));

		if (ProjectImporter.Instance.IsImporting)
		{
			this.uid = currUID++;
		}
	}

	
	/// <remarks>  
	/// Given the value you get from the UID property, return the object.
	/// </remarks>
	public static IdentifiedObject GetByUid(ulong unid)
	{
		return FindByUid(unid, true);
	}

	public static IdentifiedObject FindByUid(ulong unid, bool requireObject)
	{
		if (!uidMapInitialized)
		{
			InitializeUidMap();
		}

		IdentifiedObject retval = (IdentifiedObject)uidmap.Get(unid);

		if (retval == null)
		{
			if (requireObject)
			{
				throw new ValidationException("UID doesn't exist in uidmap.");
			}
		}

		return retval;
	}


	public virtual void OnDeserialization(Object sender) 
	{
		// the object read last is the one its id stands for, also when a workspace is read again
		uidmap.Insert(uid, this);
		if (uid >= currUID)
		{
			currUID = uid + 1;
		}
	}

	/// <summary>To satisfy the ISerializable interface</summary>
	public virtual void GetObjectData(System.Runtime.Serialization.SerializationInfo info,
		System.Runtime.Serialization.StreamingContext context)
	{
		info.AddValue(StringDecoder.Decode("\u001E57;34\u001580?9.\u0005/3>"), uid);
		info.AddValue(StringDecoder.Decode("\u001E57;34\u001580?9.\u00054;7?"), this.uidString);
	}

	
	/// <summary>
	/// Gives this object the next free id and registers it.
	///</summary>
	protected void AssignUid()
	{
		this.uid = currUID;
		currUID++;

		if (uidmap.IsKey(this.uid))
		{
			throw new ValidationException("Two UID objects were instantiated with the same value. " + uid);
		}
		uidmap.Insert(uid, this);
	}

	/// <summary>
	/// Gives up the id of an object whose construction failed.
	/// </summary>
	protected internal void ReleaseUid()
	{
		uidmap.Remove(this.uid);
	}

	protected void SetLabel(String uIDString)
	{
		ValidationException.RequireNonNull(new object[] { uIDString });
		this.uidString = uIDString.Trim();
	}


	private static void InitializeUidMap()
	{
		uidmap = new NodeMap();
		uidMapInitialized = true;
	}


	public virtual ulong UID
	{
		get
		{
			return this.uid;
		}
	}

	
	[System.Runtime.CompilerServices.SpecialName]
	public String GetLabel()
	{
		return uidString;
	}

	private static NodeMap uidmap;
	private static ulong currUID = 1;
	private static bool uidMapInitialized = false;
	private ulong uid;
	private String uidString = "";


	/// <summary>Commands that edit a field of an identified object.</summary>
	public abstract class FieldEditCommand : UndoableCommand
	{
		protected IdentifiedObject target;
		protected Object newValue;
		private Object oldValue;

		/// <summary>The value of the edited field.</summary>
		protected abstract Object FieldValue
		{
			get;
			set;
		}

		/// <summary>The name of the edited field, for messages.</summary>
		protected abstract String FieldDisplayName
		{
			get;
		}
		
		public FieldEditCommand(IdentifiedObject receiver, Object newValue, UndoableCommand.LogBlock logInfo) : base(logInfo)
		{
			ValidationException.RequireNonNull(new object[] { receiver });
			this.target = receiver;
			this.newValue = newValue;
			this.oldValue = FieldValue;
		}

		protected override void InternalExecute()
		{
			UpdateField(newValue);
		}

		protected override void InternalUndo()
		{
			UpdateField(oldValue);
		}

		protected override void InternalRedo()
		{
			UpdateField(newValue);
		}

		protected override String GetLoggingInfo()
		{
			return String.Format("The UID field {0} for field UID: {1} was set to field value: {2}", FieldDisplayName, this.target.GetLabel(), this.newValue);
		}

		protected override void Validate(CommandState cmdState) { }
		

		private void UpdateField(Object ov)
		{
			Object oldV = FieldValue;
			try
			{
				FieldValue = ov;
			}
			catch (System.Exception e)
			{
				try
				{
					FieldValue = oldV;
				}
				catch (System.Exception)
				{
					throw new ValidationException("Couldn't reset field.", e);
				}

				if (e is CategorizedException)
				{
					throw new CategorizedException("The command could not be executed because the anchor \"" + FieldDisplayName + "\" has a problem.", e);
				}
				else
				{
					if (e is CriticalException)
					{
						throw e;
					}
					else
					{
						throw new ValidationException("Internal error: Couldn't execute anchor command named \"" + FieldDisplayName + StringDecoder.Decode("t"), e);
					}
				}
			}
		}
	}
}
