using System;
using System.Management;

namespace InstInterface.Requirements
{
    public class WMIRequirement : ProductRequirement
    {
        public override string Name
        {
            get { return "绯荤粺浜у搧鏍囪瘑鏌ヨ鐨勬敮鎸佹棤鏇存柊"; }
        }

        public override void Define()
        {
            isAvailable = CheckWmiAvailable("Win32_Product");
        }

        private bool CheckWmiAvailable(string className)
        {
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM " + className);

            try
            {
                // Forcing the query to run is the test: any exception here means the class cannot
                // be queried.
                ManagementObjectCollection resultCollection = searcher.Get();
                // The first result is read only so the query is evaluated, which is where a class
                // that cannot be queried fails; the contents are never used.
                resultCollection.GetEnumerator().MoveNext();
            }
            catch (Exception exc)
            {
                Logger.Write("鏃犳硶纭鍐呭缁忎笉瀛樺湪" + Name + "寤虹珛浜嗕緷璧栧叧绯伙細" + exc, Logger.MessageStatus.Warning);
                return false;
            }

            return true;
        }
    }
}
