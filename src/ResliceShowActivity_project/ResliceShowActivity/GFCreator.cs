/*
 * Plugin creator that reports one supported class name and builds a ResliceShowActivity when asked
 * for exactly that name.
 */
namespace ResliceShowActivity
{
    using NovelGeneralCreatorNS;

    public class NovelGFCreator : INovelGeneralCreator
    {
        private string[] m_supportedClassNames = { "ResliceShowActivity" };
        public string[] GFClassList
        {
            get { return m_supportedClassNames; }
            // Setter discards assignments; the list stays fixed.
            set { }
        }

        public object CreateObject(string strClassName)
        {
            if ("ResliceShowActivity" == strClassName)
            {
                return new ResliceShowActivity();
            }

            return null;
        }
    }
}
