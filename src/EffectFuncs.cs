/*
 * Follows a dotted path of property or field names from o, preferring a property at each step, and
 * returns null as soon as a segment matches neither.
 */
using UnityEngine;
using System.Reflection;

public class EffectFuncs {

	public static object GetValueObj(object o, string valueName){
		System.Type t;
		PropertyInfo pi;
		FieldInfo fi;
		foreach(string nestedValue in valueName.Split((System.Char.Parse(".")))){
			t = o.GetType();
			pi = t.GetProperty(nestedValue);
			fi = t.GetField(nestedValue);

			if(pi != null){
				o = pi.GetValue(o, null);
			}
			else if(fi != null){
				o = fi.GetValue(o);
			}
			else{
				return null;
			}
		}
		return o;
	}
	
	
}
