/*
 * Defines the activity that hosts the reslice view. It adds one processing step, and once base
 * initialisation succeeds it creates a custom control panel and a ResliceShow display widget
 * linked back to itself.
 */
using System.Windows;
using System.Windows.Controls;

using VTKInterface;

namespace ResliceShowActivity
{
    public class ResliceShowDefine
    {
        public const string StepName1 = "Step_OpenImage";
        public const string UpdateImage = "Update_Image";
    }

    public class ResliceShowActivity : NovelGeneralActivity.NovelGeneralActivity
    {
        public override string ActivityName
        {
            get { return "ResliceShowActivity"; }
        }

        public ResliceShowActivity()
        {
            this.ActivityDisplayName = ActivityName;
            // The activity's added step is named by StepName1.
            this._activityProcessingStep.Add(new NovelGeneralActivity.ActivityProcessingStep(ResliceShowDefine.StepName1));
        }

        public override int Init()
        {
            int ret = base.Init();
            
            if (ret == 0)
            {
                // Runs only when base.Init returned 0; any other code is passed back without
                // creating the panel or widget.
                this._ActivityPanel = new NovelUILib.NovelCustomControlPanel(this, base.CustomPanelCommands);

                this._ActivityDisplayWidget = new ResliceShow();
                this._ActivityDisplayWidget.Activity = this;
            }

            return ret;
        }

        protected override int DataProcessingStep()
        {
            Suspend();
            return base.DataProcessingStep();
        }
    }
}
