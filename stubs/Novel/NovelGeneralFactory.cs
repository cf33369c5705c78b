// Stand-in for the Novel host: the factory of the host's own classes (its image window and controller).
namespace NovelGeneralFactoryNS
{
    using NovelImageInterface;

    public class NovelGeneralFactory
    {
        private static NovelGeneralFactory m_instance = new NovelGeneralFactory();

        public static NovelGeneralFactory Instance()
        {
            return m_instance;
        }

        public object CreateObject(string strClassName)
        {
            switch (strClassName)
            {
                case "NovelImageWindow":
                    return new NovelImageWindow();
                case "NovelImageController":
                    return new NovelImageController();
                default:
                    return null;
            }
        }
    }
}
