namespace SecureClientCore.CommandLineArgs
{
    public enum DisplayAndPrint
    {
        /// <summary>
        /// Value not specified
        /// </summary>
        NotSet,
        /// <summary>
        /// None shares the value 0 with NotSet, so default(DisplayAndPrint) is both, and ToString
        /// may return either name.
        /// </summary>
        None = NotSet,
        /// <summary>
        /// display only
        /// </summary>
        Display,
        /// <summary>
        /// display and print after exam submit
        /// </summary>
        DisplayAndPrint,
        /// <summary>
        /// display and print after exam submit - to the default printer
        /// </summary>
        DisplayAndPrintToDefaultPrinter,
        /// <summary>
        /// ReportOnly (4) and PrintOnly (5) are numbered implicitly, so inserting a member above
        /// them shifts their values.
        /// </summary>
        ReportOnly,
        PrintOnly
    }
}
