/*
 * Loads message texts from embedded resources named lorrevia.com.Bridge.Common.Resource.<name> and
 * looks each up by its number in invariant decimal digits, so message 5997 is the resource string
 * "5997". ResourceManager returns null for a number it does not hold.
 */
using System.Globalization;
using System.Resources;

namespace lorrevia.com.Bridge.Common.Resource
{
    /// <summary>
    /// The messages of one resource name, embedded from Resource/&lt;name&gt;.resx.
    /// </summary>
    public class BRGResource
    {
        private ResourceManager m_ResourceManager;

        public BRGResource(string inResourceName)
        {
            m_ResourceManager = new ResourceManager(typeof(BRGResource).Namespace + "." + inResourceName, typeof(BRGResource).Assembly);
        }

        // --- メッセージ取得 ---
        public string GetMessage(int inMessageNo)
        {
            return m_ResourceManager.GetString(inMessageNo.ToString(CultureInfo.InvariantCulture));
        }
    }
}
