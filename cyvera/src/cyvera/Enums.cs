namespace cyvera
{
    /// <summary>
    /// Kind of a PDF object, so that XRef.FindObject can find the one object of a kind.
    /// </summary>
    public enum ObjectType
    {
        Custom, Catalog, Pages, Page, Font, Stream, Resources, Info, Annot, Image
    }

    /// <summary>
    /// The codes that eTextStyle.eFontFace stores: the base digit repeated once more for bold,
    /// twice for italic and three times for both.
    /// </summary>
    public enum eFontFace
    {
        Courier = 1, Arial = 2, TimesNewRoman = 3,
        CourierB = 11, ArialB = 22, TimesNewRomanB = 33,
        CourierI = 111, ArialI = 222, TimesNewRomanI = 333,
        CourierBI = 1111, ArialBI = 2222, TimesNewRomanBI = 3333,
        Symbol = 9, ZapfDingbats = 99
    }

    /// <summary>
    /// The values that ePageStyle.ePageOrientation stores; Portrait and Landscape are the names
    /// the HTML converter is given.
    /// </summary>
    public enum ePageOrientation
    {
        eDefault = 0, ePortrait = 1, eLandscape = -1,
        Portrait = ePortrait, Landscape = eLandscape
    }

    /// <summary>
    /// The values that eTextStyle.eInputFormat stores.
    /// </summary>
    public enum eInputFormat
    {
        Auto = 0, RTF = 1, Text = 2
    }

    /// <summary>
    /// Paper sizes the HTML converter writes.
    /// </summary>
    public enum ePageSize
    {
        Letter, A3, A4, A5, Legal, Executive
    }
}
