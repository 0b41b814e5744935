/*
 * Integer condition mapping Argument to a stored number, or to Default (initially -1) when
 * Argument is empty or not a key; adding the key "default" also sets Default.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameCommands
{
	public class StringSwitch : IntGameCondition
	{
		public string Argument;
		public Dictionary<string, int> Values = new Dictionary<string, int>();
		public int Default = -1;

		public StringSwitch()
		{

		}

		public override int Evaluate()
		{
			if (string.IsNullOrEmpty(Argument)) return Default;
			int rval;
			if (Values.TryGetValue(Argument, out rval))
			{
				return rval;
			}
			return Default;
		}

		public virtual void Add(string str, int rval)
		{
			// Dictionary.Add throws on a key that is already present.
			Values.Add(str, rval);
			if (str == "default") Default = rval;
		}

		public virtual string GetValueByIndex(int index)
		{
			foreach (var b in Values)
			{
				// Several keys may share a value; the first one enumerated is returned.
				if (b.Value == index) return b.Key;
			}
			return null;
		}

		public List<string> NonDefaultValues
		{
			get
			{
				List<string> list = new List<string>();
				foreach (var val in Values)
				{
					if (val.Key != "default") list.Add(val.Key);
				}
				return list;
			}
		}
	}
}
