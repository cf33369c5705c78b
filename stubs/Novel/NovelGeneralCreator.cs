// Stand-in for the Novel host: the interface through which the host creates a plug-in's classes.
namespace NovelGeneralCreatorNS
{
    public interface INovelGeneralCreator
    {
        string[] GFClassList { get; set; }

        object CreateObject(string strClassName);
    }
}
