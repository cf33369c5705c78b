// Stand-in for the Novel host: the base of every activity, and the steps that the host runs.
using System.Collections.Generic;
using NovelProtocolInterface;

namespace NovelGeneralActivity
{
    public class ActivityProcessingStep
    {
        public string Name { get; private set; }

        public ActivityProcessingStep(string name)
        {
            Name = name;
        }
    }

    public class NovelGeneralActivity : INovelActivity
    {
        protected List<ActivityProcessingStep> _activityProcessingStep = new List<ActivityProcessingStep>();
        // object, not UserControl: the activity is created and run where WPF is missing (Mono)
        protected object _ActivityPanel = null;
        protected INovelActivityDisplayWidget _ActivityDisplayWidget = null;

        public virtual string ActivityName
        {
            get { return string.Empty; }
        }

        public virtual string ActivityDisplayName { get; set; }

        public List<string> CustomPanelCommands { get; } = new List<string>();

        public IReadOnlyList<ActivityProcessingStep> ProcessingSteps
        {
            get { return _activityProcessingStep; }
        }

        public object ActivityPanel
        {
            get { return _ActivityPanel; }
        }

        public INovelActivityDisplayWidget ActivityDisplayWidget
        {
            get { return _ActivityDisplayWidget; }
        }

        // set by Suspend(): the activity waits for its user
        public bool IsSuspended { get; private set; }

        public virtual int Init()
        {
            return 0;
        }

        // the host's call: runs the processing steps until one fails or the activity is suspended
        public int RunProcessingSteps()
        {
            foreach (ActivityProcessingStep step in _activityProcessingStep)
            {
                int ret = DataProcessingStep();
                if (ret != 0 || IsSuspended)
                {
                    return ret;
                }
            }
            return 0;
        }

        protected virtual int DataProcessingStep()
        {
            return 0;
        }

        public void Suspend()
        {
            IsSuspended = true;
        }
    }
}
