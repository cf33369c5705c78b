// Stand-in for the Novel host: the interfaces between the host and an activity.
namespace NovelProtocolInterface
{
    public interface INovelActivity
    {
        string ActivityDisplayName { get; set; }
    }

    public interface INovelActivityDisplayWidget
    {
        void UpdatePanel(string updateContent);

        void Show(bool bShow);

        INovelActivity Activity { get; set; }

        string Title { get; set; }
    }
}
