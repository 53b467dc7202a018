/*
 * An operation on a User's sale: Do returns success, and ErrorCode holds an ErrCode.
 */
namespace SupportLib.SaleOperations
{
	public interface ISaleOperation
	{
		User User { get; set; }

		SaleDescription Sale { get; set; }

		int Cost { get; }

		ErrCode ErrorCode { get; }

		bool Do();
	}
}
