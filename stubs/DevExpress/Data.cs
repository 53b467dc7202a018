// Windows Forms stand-in for the DevExpress controls: DevExpress.Data (unbound column types and summary kinds).
namespace DevExpress.Data
{
    public enum UnboundColumnType { Bound, Integer, Decimal, DateTime, String, Boolean, Object }

    public enum SummaryItemType { Sum, Min, Max, Count, Average, Custom, None }
}
