/*
 * Restores an older serialized form of phrase data. The deserialization constructor reads one
 * object array that alternates document keys and phrase extractors, registers each pair in the
 * shared KeyedValueStore under PhrasesToken, and keeps the array. OnDeserialization then builds a
 * hash table from the same pairs, keyed by each document's UID, and drops the array. It does so
 * only while that table is null, which the constructor ensures.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization.Formatters.Soap;
using System.Security.Permissions;
using System.Runtime.CompilerServices;

[Serializable]
[Obsolete]
public class LegacyPhraseMap : ISerializable, IDeserializationCallback
{
	private Hashtable opinionDistributions;
	private Hashtable opinionScoresToOpinions;
	/// <summary>
	/// Upon de-serialization, contains distributions serialized as an object array. If this
	/// object is null, and equals to zero, it is a flag that de-serialization is complete.
	/// </summary>
	private object[] opinionDistArray = null;

	#region Serialization Constructors
	protected LegacyPhraseMap
		(System.Runtime.Serialization.SerializationInfo info, StreamingContext context)
	{
		opinionDistArray = (object[]) info.GetValue(StringDecoder.Decode("\u001E59\t3=\u0019566?9.354\u0005>59)"), typeof(object[]));
		// Entries come in pairs, key in the even slot and value in the odd one. The ++index in the
		// body plus the loop's index++ advance two slots per pass, so a four-item array yields
		// pairs (0,1) and (2,3).
		for (int index = 0; index < opinionDistArray.Length; index++) 
		{
			Document2 key = (Document2) opinionDistArray[index];
			KeyedValueStore.Instance.Add(opinionDistArray[index],
			                             KeyedValueStore.PhrasesToken,
			                             opinionDistArray[++index]);
		}

		// Left null so that OnDeserialization knows the table still has to be built.
		opinionDistributions = null;

		opinionScoresToOpinions = (Hashtable) info.GetValue(StringDecoder.Decode("\u001E59\t3=\u0019566?9.354\u0005*2(;)?)"), typeof(Hashtable));
	}

	public virtual void OnDeserialization(Object sender)
	{
		if (opinionDistributions == null)
		{
			// The capacity is half the array length because each entry takes two slots.
			opinionDistributions = new Hashtable(opinionDistArray.Length/2);
			for (int index = 0; index < opinionDistArray.Length; index++) 
			{
				opinionDistributions.Add
					(((Document2) opinionDistArray[index]).UID,
					(PhraseExtractor) opinionDistArray[++index]);
			}
			opinionDistArray = null;
		}
	}
	#endregion

	#region Serialization Routines

	public virtual void GetObjectData(System.Runtime.Serialization.SerializationInfo info, StreamingContext context)
	{
	}

	#endregion
}
