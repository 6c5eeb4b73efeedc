namespace ZalsaLor.services
{
    /// <summary>
    /// Values follow declaration order, Bmp = 0 up to Tiff = 23; inserting a member shifts every
    /// later value, so new members go at the end.
    /// </summary>
    public enum FileExtension : int
    {
        Bmp, Doc, Docm, Docx, Dot, Dotm, Dotx, Emf, Epub, FlatOpc, Html, Jpeg, Mhtml, Odt, Ott, Pdf, PdfA1b, Png, Rtf, Text, 
        WordMl, XamlFlow, Xps, Tiff
    }

    /// <summary>
    /// Lower-case names are kept as written, so the names used when serialized match them.
    /// </summary>
    public enum FileNameSuffix {
        none, sequence, timestamp_date, timestamp_time, timestamp_date_time   
    }
}
