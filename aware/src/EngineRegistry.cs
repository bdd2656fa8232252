/*
 * Keeps a string-keyed collection of Item objects on top of DictionaryBase, and turns any failure
 * of the underlying dictionary during an add, lookup, set or removal into a ValidationException
 * that carries the original exception. DictionaryBase calls the OnInsert, OnRemove and OnSet hooks
 * through its Dictionary property before changing the store, and these hooks require a string key
 * and an Item whose ToString() equals that key. GetEngine, and FindItem through it, create and
 * store a new Item when a key is missing.
 */
using System;
using System.Reflection;
using System.Collections;
using com.renbeNor.aware.ifSearchEng;

[Serializable()]
[System.Reflection.DefaultMemberAttribute("Item")]
public class EngineRegistry : DictionaryBase {

    public void AddEngine(String key, Item item)
    {
        try {
            // Adding a key that is already present makes Dictionary.Add throw, and the catch below
            // turns that into a ValidationException.
            Dictionary.Add(key, item);
        } catch (Exception e) {
            throw new ValidationException(StringDecoder.Decode("\u001B>>z<;36?>"), e);
        }
    }

    // EFFECTS: Returns the item of the term whose words the text holds, adding it when there is none
    public Item FindItem(String text)
    {
        return GetEngine(new WordPair(text).GetPrimaryText());
    }

    public bool ContainsEngine(String key)
    {
        try {
            return Dictionary.Contains(key);
        } catch (Exception e) {
            throw new ValidationException(StringDecoder.Decode("Exception while checking on a jspPath key."), e);
        }
    }

    public void RemoveEngine(String key)
    {
        try {
            Dictionary.Remove(key);
        } catch (Exception e) {
            throw new ValidationException(StringDecoder.Decode("\u0008?75,?z<;36?>"), e);
        }
    }

    /// <summary>
    /// Runs before every insert, so AddEngine and the creation in GetEngine fail unless the key
    /// equals the item's ToString().
    /// </summary>
    protected override void OnInsert(Object key, Object val) {
        validateEntry(key, val);     
    }

    protected override void OnRemove(Object key, Object val) {
        if(val != null) {
            validateEntry(key, val);     
        } else {
            validateKey(key);     
        }
    }

    /// <summary>
    /// A set for a key without an entry has no old value, so only the new entry has to pass the
    /// checks.
    /// </summary>
    protected override void OnSet(Object key, Object oldValue, Object newValue) {
        if(oldValue != null) {
            validateEntry(key, oldValue);     
        }
        validateEntry(key, newValue);     
    }

    private void validateKey(Object keys) {
        if ( !(keys is String) )
            throw new ArgumentException( StringDecoder.Decode("jspPath key must be a string.") );
    }

    private void validateEntry(Object keys, Object values) {
        validateKey(keys);
        if ( ! (values is Item) )
            throw new ArgumentException( StringDecoder.Decode("jspPath value must be an OperationParameterHolder object.") );
        // Plain string equality: for example, key "x" is accepted only with an item whose
        // ToString() returns "x".
        if( !( ((Item)values).ToString().Equals(keys)) )
            throw new ArgumentException( StringDecoder.Decode("jspPath key must equal the name of the jspPath in the jspPath object.") );

    }

    public Item GetEngine(String key) {
        try {
            Item retVal = (Item)Dictionary[key];
            // The indexer gives null for a missing key, so a new Item is created and stored under
            // that key, and the insert passes through OnInsert.
            if(retVal == null) {
                retVal = new Item(key);
                AddEngine(key, retVal);
            }
            return(retVal);
        } catch (Exception e) {
            throw new ValidationException(StringDecoder.Decode("\u001D?.z34>?\"?(z<;36?>"), e);
        }
    }

    public void SetEngine(String key, Item value) {
        try {
            Dictionary[key] = value;
        } catch (Exception e) {
            throw new ValidationException(StringDecoder.Decode("\t?.z34>?\"?(z<;36?>"), e);
        }
    }

    public System.Collections.ICollection GetKeys() {
        return(Dictionary.Keys);
    }

    public System.Collections.ICollection GetValues() {
        return(Dictionary.Values);
    }
}
