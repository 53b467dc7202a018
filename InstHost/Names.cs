namespace InstHost
{
    /// <summary>
    /// Registry names of the sale a product was licensed with. The sales path is formatted with
    /// the locale, product name and version, as the licence page writes it. The product itself is
    /// registered under its manufacturer.
    /// </summary>
    internal static class Names
    {
        internal const string Manufacturer = "CyneRex";
        internal const string RootRegPath = "Software\\";
        internal const string SalesInfoPath = "{0}\\{1}\\{2}";
        internal const string SaleIDKey = "RelatedSaleID";
    }
}
