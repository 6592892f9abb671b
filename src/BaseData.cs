/*
 * Base for the data objects. FillData checks the runtime type of its argument and passes it to the
 * matching protected fillData overload. Subclasses override the overloads for the formats they
 * read, and the base overloads do nothing.
 */
using System;
using System.Reflection;
using Amf;

[Serializable]
public class BaseData
{
	public BaseData ()
	{
	}
	
	public virtual void FillData(object data)
	{
		if (data is Amf3Array)
		{
			fillData((Amf3Array)data);
		}
		else if (data is Amf3Object)
		{
			fillData((Amf3Object)data);
		}
		else if (data is JSONObject)
		{
			fillData((JSONObject)data);
		}
		else
		{
			// Any other type, null included, throws here.
			throw new System.Exception("Wrong data type");
		}
	}
	
	protected virtual void fillData(Amf3Array data) { }
	protected virtual void fillData(Amf3Object data) { }
	protected virtual void fillData(JSONObject data) { }
	
	public void setProperty(string name, object property)
	{
		MemberInfo[] prop = GetType().GetMember(name);
	}
	
	public BaseData Clone()
	{
		// MemberwiseClone is shallow, so lists, dictionaries and other references are shared with
		// the copy.
		return (BaseData)this.MemberwiseClone();
	}
	
	protected T valid<T>(T value)
	{
		if (value == null)
		{
			return default(T);
		}
			
		return value;
	}
}
