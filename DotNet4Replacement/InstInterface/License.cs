/*
 * Holds a license's name, the product it belongs to and its raw byte content, all through plain
 * get/set properties.
 */
namespace InstInterface
{
	public class License : ILicense
	{
		string name;
		ProductDescription product;
		byte[] contents = null;

		public string Name
		{
			get { return name; }
			set { name = value; }
		}
		
		public ProductDescription Product
		{
			get { return product; }
			set { product = value; }
		}
		
		public byte[] Content
		{
			get { return contents; }
			set { contents = value; }
		}
	}
}
