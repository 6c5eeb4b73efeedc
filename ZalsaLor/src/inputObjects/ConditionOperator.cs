namespace ZalsaLor.inputObjects
{
    /**
    *  Enumerates a set of operators with which to compare field and value in a Condition under a specific template
    */
    public enum ConditionOperator
    {
        /// <summary>
        /// Order sets the underlying values, Equal = 0 through GreaterEqual = 5; reordering changes
        /// persisted numbers.
        /// </summary>
        Equal,
        NotEqual,
        LessThan,
        LessEqual,
        GreaterThan,
        GreaterEqual
    }
}
