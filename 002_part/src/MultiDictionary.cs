/*
 * Maps object keys to rows of values whose columns are named at construction. Keys and rows sit in
 * two parallel arrays in insertion order, and mSize counts the live entries. Add appends to both
 * arrays; Remove nulls the matching slot and then rebuilds both arrays compacted. Lookups are
 * linear scans with Equals, so duplicate keys are allowed and the first one wins. Each row keeps a
 * reference to its dictionary so that its string indexer can turn a name into a column index.
 */
using System;
using System.Collections.Generic;
public class MultiDictionary : IEnumerable<MultiDictionary.MultiDictionaryValue>
{
	public class MultiDictionaryValue
	{
		/// <summary>
		/// One slot per name: values[i] is the column named mValueNames[i] of the owning
		/// dictionary.
		/// </summary>
		public object[] values;
		private MultiDictionary mInstance;
		public MultiDictionaryValue(int _valueCount, MultiDictionary _instance)
		{
			this.values = new object[_valueCount];
			this.mInstance = _instance;
		}
		public object this[string valueName]
		{
			get
			{
				// The name is found by a linear scan; an unknown name logs an error and returns
				// null, which looks the same as a stored null.
				for (int i = 0; i != this.mInstance.mValueNames.Length; i++)
				{
					if (this.mInstance.mValueNames[i].Equals(valueName))
					{
						return this.values[i];
					}
				}
				Debuger.LogError("找不到value：" + valueName, null);
				return null;
			}
			set
			{
				// An unknown name logs an error, and the assigned value is dropped.
				for (int i = 0; i != this.mInstance.mValueNames.Length; i++)
				{
					if (this.mInstance.mValueNames[i].Equals(valueName))
					{
						this.values[i] = value;
						return;
					}
				}
				Debuger.LogError("找不到value：" + valueName, null);
			}
		}
	}
	private const int MKEY_INIT_COUNT = 4;
	/// <summary>
	/// Both arrays start with 4 slots. Once full, each Add grows them by exactly one slot and
	/// copies everything, so the 5th Add makes them length 5 and the 6th length 6.
	/// </summary>
	private object[] mKeys = new object[4];
	private MultiDictionary.MultiDictionaryValue[] mValue = new MultiDictionary.MultiDictionaryValue[4];
	/// <summary>
	/// Entries occupy indexes 0 to mSize-1 in both arrays; slots from mSize upward are unused.
	/// </summary>
	private int mSize;

	private string[] mValueNames;
	public MultiDictionary(params string[] _valueNames)
	{
		this.mValueNames = _valueNames;
	}
	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
	{
		return null;
	}
	public MultiDictionary.MultiDictionaryValue this[object key]
	{
		get
		{
			int tmpIndex = this.GetKeyIndex(key);
			if (tmpIndex == -1)
			{
				Debuger.LogError("找不到key：" + key.ToString(), null);
				return null;
			}
			return this.mValue[tmpIndex];
		}
	}
	public int Count
	{
		get
		{
			return this.mSize;
		}
	}
	/// <summary>
	/// Rejects a null key or more values than names; fewer are kept, and later names read null until
	/// set. Duplicate keys are stored, and lookups find the first.
	/// </summary>
	public bool Add(object _key, params object[] _values)
	{
		if (_key == null)
		{
			return false;
		}
		int tmpLen = _values.Length;
		if (tmpLen > this.mValueNames.Length)
		{
			return false;
		}
		// AddKey and AddValue both write at index mSize, so both must run before the increment
		// below to keep keys and rows aligned.
		this.AddKey(_key);
		MultiDictionary.MultiDictionaryValue tmpValue;
		// The row is always sized to the full name count; columns past the supplied values stay
		// null.
		tmpValue = new MultiDictionary.MultiDictionaryValue(this.mValueNames.Length, this);
		for (int i = 0; i != _values.Length; i++)
		{
			tmpValue.values[i] = _values[i];
		}
		this.AddValue(tmpValue);
		this.mSize++;
		return true;
	}
	private void AddKey(object _key)
	{
		if (this.mSize == this.mKeys.Length)
		{
			object[] tmpArr = new object[this.mSize + 1];
			Array.Copy(this.mKeys, 0, tmpArr, 0, this.mSize);
			tmpArr[this.mSize] = _key;
			this.mKeys = tmpArr;
		}
		else
		{
			this.mKeys[this.mSize] = _key;
		}
	}
	private void AddValue(MultiDictionary.MultiDictionaryValue _value)
	{
		if (this.mSize == this.mValue.Length)
		{
			MultiDictionary.MultiDictionaryValue[] tmpArr = new MultiDictionary.MultiDictionaryValue[this.mSize + 1];
			Array.Copy(this.mValue, 0, tmpArr, 0, this.mSize);
			tmpArr[this.mSize] = _value;
			this.mValue = tmpArr;
		}
		else
		{
			this.mValue[this.mSize] = _value;
		}
	}
	public bool Remove(object _key)
	{
		if (_key == null)
		{
			return false;
		}
		if (this.mSize == 0)
		{
			return false;
		}
		// Only the first matching slot is nulled, so a duplicate key needs one Remove per copy.
		bool tmpNoFind = true;
		for (int i = 0; i != this.mSize; i++)
		{
			if (this.mKeys[i].Equals(_key))
			{
				this.mKeys[i] = null;
				this.mValue[i] = null;
				tmpNoFind = false;
				break;
			}
		}
		if (tmpNoFind)
		{
			return !tmpNoFind;
		}
		// At 4 or fewer entries, the survivors are copied in order into fresh 4-slot arrays. For
		// keys [a,b,c], removing b leaves [a,c,null,null] with mSize 2. The arrays never get
		// shorter than 4, so the loop over 4 slots stays in range.
		if (this.mSize <= 4)
		{
			object[] tmpKeys = new object[4];
			MultiDictionary.MultiDictionaryValue[] tmpVal = new MultiDictionary.MultiDictionaryValue[4];
			int num = 0;
			for (int j = 0; j != 4; j++)
			{
				if (this.mKeys[j] != null)
				{
					tmpKeys[num] = this.mKeys[j];
					tmpVal[num] = this.mValue[j];
					num++;
				}
			}
			this.mKeys = tmpKeys;
			this.mValue = tmpVal;
		}
		else
		{
			// Above 4 entries, the arrays shrink to exactly mSize-1, so the next Add has to grow
			// them again. For example, 6 entries become arrays of length 5.
			object[] tmpKeys2 = new object[this.mSize - 1];
			MultiDictionary.MultiDictionaryValue[] tmpVal2 = new MultiDictionary.MultiDictionaryValue[this.mSize - 1];

			int num2 = 0;
			for (int k = 0; k != this.mSize; k++)
			{
				if (this.mKeys[k] != null)
				{
					tmpKeys2[num2] = this.mKeys[k];
					tmpVal2[num2] = this.mValue[k];
					num2++;
				}
			}
			this.mKeys = tmpKeys2;
			this.mValue = tmpVal2;
		}
		this.mSize--;
		return true;
	}
	public void Clear()
	{
		// This restores the initial 4-slot arrays. Rows already handed out still refer to this
		// instance for their names.
		this.mKeys = new object[4];
		this.mValue=new MultiDictionaryValue[4];
		this.mSize=0;
	}
	public bool ContainsKey(object _key)
	{
		if (_key == null)
		{
			return false;
		}
		return this.GetKeyIndex(_key) != -1;
	}
	/// <summary>
	/// Each comparison calls Equals on the stored key. Add rejects null keys and Remove compacts
	/// out null slots, so every index below mSize holds a key.
	/// </summary>
	private int GetKeyIndex(object _key)
	{
		for (int i = 0; i != this.mSize; i++)
		{
			if (this.mKeys[i].Equals(_key))
			{
				return i;
			}
		}
		return -1;
	}
	/// <summary>
	/// Every column of every row is compared with object.Equals, so null matches any unset column.
	/// A row added with 1 value out of 2 names makes ContainsValue(null) true.
	/// </summary>
	public bool ContainsValue(object _value)
	{
		MultiDictionary.MultiDictionaryValue[] array = this.mValue;
		for (int i = 0; i < this.mSize; i++)
		{
			MultiDictionary.MultiDictionaryValue v = array[i];
			object[] values = v.values;
			for (int j = 0; j < values.Length; j++)
			{
				object tmpObj = values[j];
				if (object.Equals(tmpObj, _value))
				{
					return true;
				}
			}
		}
		return false;
	}
	/// <summary>
	/// Exactly one value per name is required, and rows are compared element by element. Columns
	/// left unset by Add are null, so the caller must pass null in those positions.
	/// </summary>
	public object GetKeyFromValue(params object[] _values)
	{
		if (_values.Length != this.mValueNames.Length)
		{
				return null;
		}
		for (int i = 0; i != this.mSize; i++)
		{
		    if (((System.Collections.IStructuralEquatable)this.mValue[i].values).Equals(_values, System.Collections.StructuralComparisons.StructuralEqualityComparer))
			{
				return this.mKeys[i];
			}
		}
		return null;
	}
	public void Dispose()
	{
	}

	/// <summary>
	/// Yields rows in insertion order and reads mSize and mValue on each step, so any change made
	/// during iteration changes what is yielded.
	/// </summary>
	public IEnumerator<MultiDictionary.MultiDictionaryValue> GetEnumerator()
	{
		int _index = 0;
		while (_index != this.mSize)
		{
			yield return this.mValue[_index];
			_index++;
		}
		yield break;
	}
}
