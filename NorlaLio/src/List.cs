/*
 * Wraps a List<object> so that reading or removing at an index at or past the end returns null or
 * does nothing instead of throwing. SearchAllValue copies every element equal to a value into a
 * new wrapper, leaving this one unchanged.
 */
namespace NorlaLio {
	// OBJECT List
    using System;
    using System.Collections.Generic;
    
    public class List
    {
        public List<object> Value = new List<object>();

        // Add a value
        public void AddValue(object poValue) {
            Value.Add(poValue);
        }

        // Searche the value
        public object GetValue(Int32 piIndex) {
            if (piIndex < Value.Count)
            {
                return Value[piIndex];
            }
            else
                return null;
        }

        // Remove the Value
        public void RemoveValueAt(Int32 piIndex)
        {
            if (piIndex < Value.Count)
                Value.RemoveAt(piIndex);
        }

        // Remove the Value
        public void RemoveValue(object poValue)
        {
            // Removes only the first element equal to the value. A value that is not present is
            // ignored.
            Value.Remove(poValue);
        }

        // Get List's Size
        public Int32 Size() {
            return Value.Count;
        }

        public List SearchAllValue(object poValue)
        {
            // Equals(object, object) treats two nulls as equal, so searching for null collects
            // every null element.
            return new List { Value = Value.FindAll(oVal => Equals(oVal, poValue)) };
        }
    }
}
