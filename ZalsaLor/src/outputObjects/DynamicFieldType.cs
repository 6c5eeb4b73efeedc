namespace ZalsaLor.outputObjects
{
    /**
    * Enumerates a set of field types under a template
    */
    public enum DynamicFieldType
    {
        /// <summary>
        /// Members take values 0 to 6 in declared order, so insert new types only at the end.
        /// </summary>
        SingleLineText,
        MultiLineText,
        Number,
        Options,
        Date,
        Timestamp,
        DateAndTimestamp
    }
}
