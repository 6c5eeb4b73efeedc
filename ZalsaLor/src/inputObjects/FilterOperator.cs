namespace ZalsaLor.inputObjects
{
    /**
    *  Enumerates a set of operators with which to compare Condition objects in a Filter under a specific template
    */
    public enum FilterOperator
    {
        /// <summary>
        /// Combines all Conditions in a Filter; And = 0, Or = 1.
        /// </summary>
        And,
        Or
    }
}
