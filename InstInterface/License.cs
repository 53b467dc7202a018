/*
 * Holds a license's name, its product description and its raw content bytes as plain settable
 * properties with no checks; the parameterless constructor leaves all three null.
 */
namespace InstInterface
{
    public class License : ILicense
    {
        string m_name;
        ProductDescription m_prod;
        byte[] m_content;

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public ProductDescription Product
        {
            get { return m_prod; }
            set { m_prod = value; }
        }

        public byte[] Content
        {
            get { return m_content; }
            set { m_content = value; }
        }

        public License()
        {
        }
    }
}
